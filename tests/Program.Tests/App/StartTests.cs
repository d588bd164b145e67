using System.IO;
using System.Linq;
using GalvaRio.Network;
using Newtonsoft.Json.Linq;
using PanoramaVideoDemo;
using Xunit;

namespace Program.Tests.App
{
    /// <summary>A1, A3, A4: splash → Prepare → hub data stored → start scene downloaded → start scene open and playing.</summary>
    public class StartTests
    {
        [Fact]
        public void StartPathStoresTheHubCachesTheStartMediaAndOpensTheStartScene()
        {
            using var app = new AppSession();
            app.Start();
            app.RunUntil(() => app.sceneName == AppConstant.SCENE_NAME_PREPARE, "Prepare after the splash");
            app.RunUntil(() => AppSession.Find("buttonDownload") != null, "the download dialog");
            app.Command("click buttonDownload");
            app.RunUntil(() => MediaSceneScriptBase.currentScene != null && MediaSceneScriptBase.currentScene.isOpen, "the start scene open");

            Assert.Equal(AppConstant.SCENE_NAME_VIDEO, app.sceneName);
            var sceneList = JObject.Parse(File.ReadAllText(Path.Combine(app.dataDir, "SceneData", "SceneList.json")));
            Assert.Equal(1, (int)sceneList["startScene"]);
            var cached = CacheManager.GetCachedFilePath(app.server.BaseUrl + "/media/video_mono.mp4");
            Assert.True(File.Exists(cached), "the start scene's video is in the cache");
            var player = PanoramaVideoDemo.SceneVideo.VideoSceneScriptBase.GetCurrentPlayer();
            app.RunUntil(() => player.isPlaying, "the video playing");
        }
    }
}
