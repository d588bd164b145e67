/*
 * Follows the first start of the app from the splash through Prepare and the download dialog to an
 * open, playing start scene. The hub's first loading-story text is changed to placeholders so the
 * rolling text can be checked at 100 %. Afterwards the test checks the stored scene list, the
 * cached start-scene video, the non-streaming start mode, the saved maximum video type and the
 * player's playing state.
 */
using System.IO;
using System.Linq;
using GalvaRio.Network;
using Newtonsoft.Json.Linq;
using PanoramaVideoDemo;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests.App
{
    /// <summary>A1, A3, A4, A19: splash → Prepare → hub data stored → start scene downloaded with progress → start scene open and playing.</summary>
    public class StartTests
    {
        /// <summary>
        /// The null-conditional gives null while the object is absent, so RunUntil predicates stay
        /// false instead of throwing.
        /// </summary>
        static string TextOf(string name) => AppSession.Find(name)?.GetComponent<Text>().text;

        [Fact]
        public void StartPathStoresTheHubDownloadsWithProgressAndRollingTextAndOpensTheStartScene()
        {
            using var app = new AppSession(editHub: s =>
            {
                var root = s.RootDocument;
                // Each placeholder is filled by the loading screen; at the end the assertion below
                // expects 100, 0 and 1, giving "100% 0 MB of 1 MB".
                root["loadingStory"][0]["text"] = "[percent]% [mb] of [targetmb]";
                s.RootDocument = root;
            });
            app.Start();
            app.RunUntil(() => app.sceneName == AppConstant.SCENE_NAME_PREPARE, "Prepare after the splash");
            app.RunUntil(() => AppSession.Find("buttonDownload") != null, "the download dialog");
            app.Command("click buttonDownload");
            app.RunUntil(() => TextOf("progressText") == "100%" && TextOf("targetText") == "100% 0 MB of 1 MB", "progress and rolling text at 100");
            app.RunUntil(() => MediaSceneScriptBase.currentScene != null && MediaSceneScriptBase.currentScene.isOpen, "the start scene open");

            Assert.Equal(AppConstant.SCENE_NAME_VIDEO, app.sceneName);
            var sceneList = JObject.Parse(File.ReadAllText(Path.Combine(app.dataDir, "SceneData", "SceneList.json")));
            // The stored scene list names scene 1 as the start scene.
            Assert.Equal(1, (int)sceneList["startScene"]);
            var cached = CacheManager.GetCachedFilePath(app.server.BaseUrl + "/media/video_mono.mp4");
            Assert.True(File.Exists(cached), "the start scene's video is in the cache");
            // The start was not a streaming start, because download was chosen in the dialog.
            Assert.False(DataContainer.instance.startAsStreaming);
            // A19: the first start decided the max video quality and saved it
            Assert.Equal("raw", (string)JObject.Parse(File.ReadAllText(Path.Combine(app.dataDir, "UserSetting.json")))["maxVideoType"]);
            // The player is taken once the scene is open, and the test waits until it plays.
            var player = PanoramaVideoDemo.SceneVideo.VideoSceneScriptBase.GetCurrentPlayer();
            app.RunUntil(() => player.isPlaying, "the video playing");
        }
    }
}
