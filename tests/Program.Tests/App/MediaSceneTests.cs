/*
 * Exercises the sample hub's media scenes through AppSession: mono and stereo video, image, native
 * asset-bundle scenes, streaming and the scene control buttons. Most tests call Open. It edits the
 * hub's root document before the session starts, runs through the download dialog and waits until
 * Opened holds. Opened needs both the selected scene id and the last "Load Scene finished." log
 * line to name the scene. That way the previous scene, still open, is not taken for the new one.
 * MeshMaterial, LoadingCircle and Video look up the current objects on every read, because
 * changing scenes replaces them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GalvaRio.Network;
using Newtonsoft.Json.Linq;
using PanoramaVideoDemo;
using PanoramaVideoDemo.MediaMesh;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.Playback;
using PanoramaVideoDemo.SceneUnity;
using PanoramaVideoDemo.SceneVideo;
using PanoramaVideoDemo.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Program.Tests.App
{
    /// <summary>A7–A13: video, image and native scenes, streaming and the scene control buttons, on the sample hub; D2: a video scene started alone.</summary>
    public class MediaSceneTests
    {
        /// <summary>Runs the app (hub copy edited by edit) through the download dialog until the start scene is open.</summary>
        static AppSession Open(int startScene, Action<AppSession, JObject> edit = null, bool multiHub = false)
        {
            // startScene is written before edit runs, so edit sees and may change it; the edited
            // document is then assigned back to RootDocument.
            var app = new AppSession(multiHub, s => { var r = s.RootDocument; r["settings"]["startScene"] = startScene; edit?.Invoke(s, r); s.RootDocument = r; }).StartToFirstScene();
            app.RunUntil(() => Opened(app, startScene), "the start scene open");
            return app;
        }

        /// <summary>The scene of that id loaded and open (the last scene that finished loading was it).</summary>
        static bool Opened(AppSession app, int sceneId) => DataContainer.instance.selectedSceneId == sceneId && MediaSceneScriptBase.currentScene != null
            && MediaSceneScriptBase.currentScene.isOpen && app.log.LastOrDefault(l => l.Contains("Load Scene finished."))?.EndsWith("scene id=" + sceneId) == true;

        /// <summary>Scene 1 without its hotspots (its video box would pause the video).</summary>
        static void NoHotspots(AppSession s, JObject r) => r["scenes"][0]["hotspots"] = new JArray();

        /// <summary>
        /// Reads the shared material of the current media mesh, whose name and shader keywords tell
        /// which mesh shader was chosen.
        /// </summary>
        static Material MeshMaterial => AppSession.FindComponent<MediaMeshController>().GetMainRenderer().sharedMaterial;

        /// <summary>
        /// Null until the scene UI exists and holds a LoadingCircle child, which lets the streaming
        /// test wait on it.
        /// </summary>
        static GameObject LoadingCircle => AppSession.FindComponent<DynamicSceneUIManager>()?.transform.Find("LoadingCircle")?.gameObject;

        /// <summary>
        /// The Unity VideoPlayer behind the current scene player; its time and length are in
        /// seconds, unlike the player's currentTime in milliseconds.
        /// </summary>
        static VideoPlayer Video => VideoSceneScriptBase.GetCurrentPlayer().GetComponent<VideoPlayer>();

        [Fact]
        public void VideoPlaysTheCachedFileUnderItsOwnAudioAndItsEndOpensTheEndSceneThenGoesBack()
        {
            using var app = Open(1, NoHotspots);
            var player = VideoSceneScriptBase.GetCurrentPlayer();
            // The player's URL is the local cache path of the server's video, so the cached copy
            // plays rather than a stream.
            Assert.Equal(CacheManager.GetCachedFilePath(app.server.BaseUrl + "/media/video_mono.mp4", false), Video.url);
            var follower = AppSession.FindComponent<FBSpatialAudioFollowController>().GetComponent<AudioSource>();
            Assert.NotNull(follower.clip);
            // The video's own sound is muted on direct-output track 0 and on its AudioSource,
            // leaving the spatial audio follower as the only sound.
            Assert.True(Video.GetDirectAudioMute(0) && player.GetComponent<AudioSource>().mute, "the video's own sound muted");
            app.RunUntil(() => player.currentTime > 1000 && follower.isPlaying, "time advancing, the spatial audio playing");
            player.SeekTo(3000);
            app.RunUntil(() => player.currentTime >= 3000, "seeked");
            app.RunFrames(2);
            // follower.time is in seconds and currentTime in milliseconds: at 3000 ms the audio
            // must be between 2.7 and 3.3 s.
            Assert.InRange(follower.time, player.currentTime / 1000f - 0.3f, player.currentTime / 1000f + 0.3f);   // the audio follows

            // Scene 1's end action is 2, so letting the video run out opens scene 2.
            app.RunUntil(() => Opened(app, 2), "end action 2 opens scene 2");
            Assert.Equal(AppConstant.SCENE_NAME_VIDEO_3D, app.sceneName);
            // Finishing scene 1 once wrote watchCount 1 into its cached scene file.
            Assert.Equal(1, (int)JObject.Parse(File.ReadAllText(Path.Combine(app.dataDir, "SceneData", "Scene_1_True.json")))["watchCount"]);
            Assert.Equal(MediaStereoType.leftRight, VideoSceneScriptBase.GetCurrentPlayer().stereoType);
            // The mesh texture stays null until the first decoded frame, so it is awaited before
            // the material is checked.
            app.RunUntil(() => MeshMaterial.mainTexture != null, "the first frame on the mesh");
            Assert.Equal("MediaStereo", MeshMaterial.name);
            Assert.Contains("STEREO_LEFT_RIGHT", MeshMaterial.shaderKeywords);
            // End action -1 in scene 2 returns to the previous scene.
            app.RunUntil(() => Opened(app, 1), "end action -1 goes back to scene 1");
        }

        [Fact]
        public void AVideoThatCannotBePlayedIsReportedAs522WithThePlayersMessage()
        {
            // scene 2 without interactions: no hotspots, no watermark
            using var app = Open(1, (s, r) => { NoHotspots(s, r); r["scenes"][1]["hotspots"] = new JArray(); r["settings"]["enableWatermark"] = false; });
            // Starting the load first and then deleting the cached file makes the player fail to
            // read it while the scene itself still opens.
            NavigationManager.StartLoadScene(2);
            File.Delete(CacheManager.GetCachedFilePath(app.server.BaseUrl + "/media/video_3dlr.mp4", false));
            app.RunUntil(() => Opened(app, 2), "scene 2 open with its error");
            // The report must carry code 522 and the player's own message in techMsg.
            app.RunUntil(() => app.Reports.Any(r => (int)JObject.Parse(r)["errorCode"] == 522 && ((string)JObject.Parse(r)["techMsg"]).Contains("error=Cannot read file")), "the 522 report");
            // Extra frames let any late exception reach the log before it is checked.
            app.RunFrames(10);
            Assert.DoesNotContain(app.log, l => l.StartsWith("Exception"));
        }

        [Theory]
        [InlineData("3", true)]   // its own id: the video loops
        [InlineData("0", false)]  // nothing: the scene stays at the video's end
        public void EndActionOfItsOwnIdLoopsAndZeroStays(string endAction, bool loops)
        {
            // The edit sets scene 3's end action to the theory's value.
            using var app = Open(3, (s, r) => r["scenes"][2]["meta"]["endAction"] = endAction);
            var scene = MediaSceneScriptBase.currentScene;
            app.RunUntil(() => MeshMaterial.mainTexture != null, "the first frame on the mesh");
            Assert.Contains("STEREO_TOP_BOTTOM", MeshMaterial.shaderKeywords);
            // Video.time is in seconds; 2.9 is just before the end of the 3 s video, and the 30
            // frames below run past it.
            app.RunUntil(() => Video.time > 2.9, "near the end of the 3 s video");
            app.RunFrames(30);
            // The same scene object is current in both cases, so neither end action loaded another
            // scene.
            Assert.Same(scene, MediaSceneScriptBase.currentScene);
            Assert.Equal(loops, Video.isPlaying);
            // Looping restarts playback, so time falls under 1 s; staying leaves time at the
            // video's length.
            Assert.True(loops ? Video.time < 1 : Video.time == Video.length);
        }

        [Fact]
        public void AStartPositionPastTheVideosEndStillOpensTheScene()
        {
            // scene 2 (3 s) without interactions, staying at its end
            using var app = Open(1, (s, r) => { NoHotspots(s, r); r["scenes"][1]["hotspots"] = new JArray(); r["scenes"][1]["meta"]["endAction"] = "0"; });
            // Starting at 5000 ms is past the 3 s video's end; end action 0 keeps the scene from
            // moving on.
            NavigationManager.StartLoadScene(2, startTime: 5000);
            app.RunUntil(() => Opened(app, 2), "scene 2 open");
            Assert.True(VideoSceneScriptBase.GetCurrentPlayer().isPlayReady);
        }

        [Theory]
        [InlineData("360")]
        [InlineData("2D")]   // a flat media source has no view parameters
        public void EquiRect180StereoOpensTheStereoSceneWithTheHalfSphereView(string vrType)
        {
            // Only media 108's vrType changes; scene 7 is expected to pick the same stereo scene
            // and 180-degree material either way.
            using var app = Open(7, (s, r) => r["media"].First(m => (int)m["mediaId"] == 108)["vrType"] = vrType);
            Assert.Equal(AppConstant.SCENE_NAME_VIDEO_3D, app.sceneName);
            app.RunUntil(() => MeshMaterial.mainTexture != null, "the first frame on the mesh");
            Assert.Equal("MediaStereo180", MeshMaterial.name);
            Assert.Contains("STEREO_LEFT_RIGHT", MeshMaterial.shaderKeywords);
            // For both vrType values the material shows the frame at scale (2, 1) with offset
            // (-0.5, 0).
            Assert.Equal(new Vector2(2, 1), MeshMaterial.mainTextureScale);
            Assert.Equal(new Vector2(-0.5f, 0), MeshMaterial.mainTextureOffset);
        }

        [Fact]
        public void ImageSceneGetsTheCachedImageAndAnImageOverTheMaxTextureSizeEndsIn510()
        {
            using var app = Open(4, (s, r) =>
            {
                // the stereo image's JPEG says it is 9000 px wide
                var jpeg = File.ReadAllBytes(Path.Combine(s.hubDir, "media", "image_3dlr.jpg"));
                // Index 2 skips the two-byte start-of-image marker, so the scan begins at the
                // first segment.
                int sof = 2;
                while (jpeg[sof + 1] != 0xC0) sof += 2 + (jpeg[sof + 2] << 8 | jpeg[sof + 3]);   // to the frame header
                // The width sits after the length (2 bytes), precision (1) and height (2); 9000 is
                // written big-endian as 35 then 40, since 35 × 256 + 40 = 9000.
                jpeg[sof + 7] = 9000 >> 8; jpeg[sof + 8] = 9000 & 0xFF;
                File.WriteAllBytes(Path.Combine(s.hubDir, "media", "image_big.jpg"), jpeg);
                // Media 105 now points at the enlarged copy, so scene 5 meets the oversized image
                // while scene 4 keeps the original.
                r["media"].First(m => (int)m["mediaId"] == 105)["files"] = new JObject { ["raw"] = "image_big.jpg" };
            });
            Assert.Equal(AppConstant.SCENE_NAME_IMAGE, app.sceneName);
            // Scene 4's image loads as a 512 × 256 texture.
            Assert.Equal((512, 256), (MeshMaterial.mainTexture.width, MeshMaterial.mainTexture.height));

            bool done = false;
            // Scene 5 is not part of the first download, so it is fetched and awaited before it is
            // loaded.
            DataContainer.instance.sceneDataManager.DownloadScene(5, () => done = true);
            app.RunUntil(() => done, "scene 5 downloaded");
            NavigationManager.StartLoadScene(5);
            app.RunUntil(() => Opened(app, 5), "scene 5 open");
            Assert.Equal(AppConstant.SCENE_NAME_IMAGE_3D, app.sceneName);
            // An image wider than the maximum texture size leaves the mesh without a texture,
            // sends report 510 and shows the user message.
            Assert.Null(MeshMaterial.mainTexture);
            Assert.Contains(app.Reports, r => (int)JObject.Parse(r)["errorCode"] == 510);
            Assert.Equal("This image can't be shown.", AppSession.Find("Message").GetComponent<Text>().text);
        }

        [Fact]
        public void LoadingTheSceneAgainReplacesItsMesh()
        {
            using var app = Open(4);
            // Loading the open scene again must replace its mesh, so after two frames only one
            // MediaMeshController exists.
            MediaSceneScriptBase.currentScene.LoadNewScene();
            app.RunFrames(2);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<MediaMeshController>());
        }

        [Fact]
        public void NativeSceneInstantiatesItsObjectUnloadsItsBundleOnCloseAndOpensEvenWhenTheBundleFails()
        {
            using var app = Open(4);
            bool done = false;
            DataContainer.instance.sceneDataManager.DownloadScene(6, () => done = true);
            app.RunUntil(() => done, "scene 6 downloaded");
            NavigationManager.StartLoadScene(6);
            app.RunUntil(() => Opened(app, 6), "scene 6 open");
            Assert.Equal(AppConstant.SCENE_NAME_NATIVE, app.sceneName);
            Assert.Equal(new Vector3(0, 1, 2), AppSession.Find("NativeContent(Clone)").transform.position);
            // The loaded bundle is kept in a private field of UnitySceneScriptBase, so it is read
            // by reflection.
            var bundleField = typeof(UnitySceneScriptBase).GetField("myLoadedAssetBundle", BindingFlags.Instance | BindingFlags.NonPublic);
            var bundle = (AssetBundle)bundleField.GetValue(MediaSceneScriptBase.currentScene);
            // Unity's overloaded == treats an unloaded or destroyed object as null, which is why
            // the check compares with null instead of using Assert.NotNull.
            Assert.True(bundle != null);

            NavigationManager.StartLoadScene(4);
            app.RunUntil(() => Opened(app, 4), "back in scene 4");
            // The same reference now compares equal to null, so closing scene 6 unloaded its
            // bundle.
            Assert.True(bundle == null, "the bundle unloaded");

            // an asset the bundle does not name is null
            DataContainer.instance.sceneDataManager.GetSceneData(6).customData["MainObjName"] = "Ghost";
            NavigationManager.StartLoadScene(6);
            app.RunUntil(() => Opened(app, 6), "scene 6 open without its object");
            Assert.Null(AppSession.Find("Ghost(Clone)"));

            NavigationManager.StartLoadScene(4);
            app.RunUntil(() => Opened(app, 4), "back in scene 4");
            NavigationManager.StartLoadScene(6);
            // The cached bundle is overwritten with text after the load starts, so loading it
            // fails while the scene still opens without content.
            File.WriteAllText(CacheManager.GetCachedFilePath(app.server.BaseUrl + "/media/native_scene.unity3d", false), "no bundle");
            app.RunUntil(() => Opened(app, 6), "scene 6 open without its bundle");
            Assert.Contains(app.log, l => l.EndsWith("Failed to load AssetBundle!"));
            Assert.Null(AppSession.Find("NativeContent(Clone)"));
        }

        [Fact]
        public void StreamedVideoPlaysFromItsUrlAtTheStreamingQualityWithTheLoadingCircleWhileItLoads()
        {
            // A single-hub session started by hand, since the dialog is answered with buttonStream
            // instead of buttonDownload.
            using var app = new AppSession();
            app.Start();
            app.RunUntil(() => AppSession.Find("buttonStream") != null, "the download dialog");
            app.Command("click buttonStream");
            app.RunUntil(() => LoadingCircle != null, "the scene UI");
            // The player takes a couple of frames before it starts preparing, so the circle is
            // checked only after them.
            app.RunFrames(2);   // the player takes frames before it even prepares
            Assert.True(LoadingCircle.activeSelf, "the loading circle while the video loads");
            app.RunUntil(() => Opened(app, 1), "scene 1 open");
            app.RunUntil(() => !LoadingCircle.activeSelf, "the loading circle hidden");
            // Streaming plays the small variant straight from the server URL.
            Assert.Equal(app.server.BaseUrl + "/media/video_mono_small.mp4", Video.url);
            Assert.True(DataContainer.instance.selectedSceneStreaming);
            // The full-quality video was not put in the cache.
            Assert.Equal("", CacheManager.GetCachedFilePath(app.server.BaseUrl + "/media/video_mono.mp4"));
            // No spatial audio follower exists when streaming, so the video keeps its own sound.
            Assert.Null(AppSession.FindComponent<FBSpatialAudioFollowController>());
            Assert.False(Video.GetDirectAudioMute(0));
        }

        /// <summary>D2: a video scene started alone, with no app and no server, plays the local file of its test data from its start.</summary>
        [Fact]
        public void AVideoSceneStartedAlonePlaysTheLocalFileOfItsTestDataFromItsStart()
        {
            using var app = new AppSession();
            // All files go under the session root, outside any hub.
            string video = Path.Combine(app.root, "alone.mp4"), sceneFile = Path.Combine(app.root, "scene.json"), testDataFile = Path.Combine(app.root, "testData.json");
            File.Copy(Path.Combine(app.hubDir, "media", "video_mono.mp4"), video);
            // A minimal scene document: id 1 with empty custom data, commands and interactions.
            File.WriteAllText(sceneFile, "{ \"id\": 1, \"customData\": {}, \"commandWithUI\": [], \"mediaInteractions\": [] }");
            // startPosMS 1500 with autoPlay should start playback at 1.5 s; customDataKey and
            // customDataValue pair up by index, xAngle 360 and yAngle 180.
            File.WriteAllText(testDataFile, new JObject
            {
                ["sceneDataPath"] = sceneFile, ["startPosMS"] = 1500, ["autoPlay"] = true,
                ["mainSourceData"] = new JObject { ["id"] = 1, ["sourceType"] = "video", ["viewType"] = "sphere", ["uri"] = video,
                    ["customDataKey"] = new JArray("xAngle", "yAngle"), ["customDataValue"] = new JArray("360", "180") },
            }.ToString());
            // The video scene starts directly with the test data file instead of going through the
            // splash and Prepare.
            app.Start(AppConstant.SCENE_NAME_VIDEO, testDataFile);
            app.RunUntil(() => app.log.Any(l => l.EndsWith("Load Scene finished. scene id=1")), "the scene loaded from its test data");
            Assert.Equal("file://" + video, Video.url);
            app.RunUntil(() => Video.isPlaying, "playing");
            // 1500 ms from the test data is 1.5 s; the range allows for a little playback before
            // the check.
            Assert.InRange(Video.time, 1.5, 1.6);
            app.RunUntil(() => Video.time > 2, "the video's time advancing");
        }

        [Fact]
        public void ControlButtonsShowWithTheSceneAndRunTheirCommands()
        {
            using var app = Open(1, NoHotspots, multiHub: true);
            var buttons = GameObject.Find("SceneUIElements").GetComponentsInChildren<Button>();
            // Ordinal sorting makes the comparison independent of the order in which the scene UI
            // creates the buttons.
            Assert.Equal(new[] { "Button_backToHubSelector", "Button_forward", "Button_home", "Button_pause", "Button_play", "Button_playPause" },
                buttons.Select(b => b.name).OrderBy(n => n, StringComparer.Ordinal));
            Assert.All(buttons, b => Assert.NotNull(b.GetComponent<Image>().sprite));

            var player = VideoSceneScriptBase.GetCurrentPlayer();
            app.RunUntil(() => player.isPlaying, "playing");
            // Each playPause click toggles the state, and five frames let the player apply it.
            app.Command("click Button_playPause");
            app.RunFrames(5);
            Assert.False(player.isPlaying, "paused by playPause");
            app.Command("click Button_playPause");
            app.RunFrames(5);
            Assert.True(player.isPlaying, "playing again by playPause");

            app.Command("click Button_forward");
            // The buttons belong to the open scene and close with it before scene 2 opens.
            app.RunUntil(() => AppSession.Find("SceneUIElements") == null, "the buttons closed with the scene");
            app.RunUntil(() => Opened(app, 2), "forward opens scene 2");
        }
    }
}
