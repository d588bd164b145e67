/*
 * Runs the Prepare step of a single-hub AppSession through its failure and update paths. The cases
 * are a server down on a first start, a missing media file, an offline start with the start scene
 * cached, and a changed hub document on a later start. Downloaded performs a first start that
 * answers the download dialog and waits for the start scene. This leaves the cache filled for a
 * later Start in the same session. Dialog texts are compared with LocalizeReader strings, and
 * app.Reports is read as JSON with an errorCode field.
 */
using System;
using System.IO;
using System.Linq;
using GalvaRio;
using GalvaRio.Network;
using Newtonsoft.Json.Linq;
using PanoramaVideoDemo;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests.App
{
    /// <summary>A5, A6: the Prepare scene's errors, offline start and content update.</summary>
    public class PrepareTests
    {
        /// <summary>
        /// Null when no object of that name exists.
        /// </summary>
        static string TextOf(string name) => AppSession.Find(name)?.GetComponent<Text>().text;

        static bool StartSceneOpen => MediaSceneScriptBase.currentScene != null && MediaSceneScriptBase.currentScene.isOpen;

        /// <summary>
        /// Waits for the named dialog button, then clicks it.
        /// </summary>
        static void AnswerDialog(AppSession app, string button)
        {
            app.RunUntil(() => AppSession.Find(button) != null, "the download dialog");
            app.Command("click " + button);
        }

        /// <summary>A first start that downloads the start scene and opens it.</summary>
        static AppSession Downloaded(AppSession app)
        {
            app.Start();
            AnswerDialog(app, "buttonDownload");
            app.RunUntil(() => StartSceneOpen, "the start scene open");
            return app;
        }

        [Fact]
        public void ServerDownOnAFirstStartShowsTheErrorDialogReportsItAndRestartReloadsPrepare()
        {
            using var app = new AppSession();
            // No server and no cache make Prepare fail on a first start.
            app.StopServer();
            app.Start();
            app.RunUntil(() => AppSession.Find("SimpleDialog") != null, "the error dialog");
            app.StartServer(); // the report is tried again until the server answers

            // The dialog shows the missing-content message, and its cancel button is labelled
            // Restart.
            Assert.Equal(LocalizeReader.GetString("Error_Internet_NotAvailable_MissingContent"), TextOf("Message"));
            Assert.Equal(LocalizeReader.GetString("Restart"), AppSession.Find("ButtonCancel").GetComponentInChildren<Text>().text);
            app.RunUntil(() => app.Reports.Length > 0, "the error report on the server");
            // The first report delivered carries error 103.
            Assert.Equal(103, (int)JObject.Parse(app.Reports[0])["errorCode"]);

            // Clicking Restart reloads Prepare, so a different PrepareSceneScript instance is
            // found once its dialog shows again.
            var prepare = AppSession.FindComponent<PanoramaVideoDemo.ScenePrepare.PrepareSceneScript>();
            app.Command("click ButtonCancel");
            app.RunUntil(() => AppSession.Find("buttonDownload") != null, "Prepare reloaded, its data loaded");
            Assert.NotSame(prepare, AppSession.FindComponent<PanoramaVideoDemo.ScenePrepare.PrepareSceneScript>());
        }

        [Fact]
        public void AMissingMediaFileGivesError203OnceAndCloseQuits()
        {
            // The hub loses ambience.mp3 before the session starts, so downloading the start scene
            // fails.
            using var app = new AppSession(editHub: s => File.Delete(Path.Combine(s.hubDir, "media", "ambience.mp3")));
            app.Start();
            AnswerDialog(app, "buttonDownload");
            app.RunUntil(() => AppSession.Find("SimpleDialog") != null, "the error dialog");
            // 120 more frames show that the error is handled once, with one log line and one
            // report.
            app.RunFrames(120);

            Assert.Single(app.log, l => l.Contains("OnPrepareErrorAction(): error occured. errorId=203"));
            Assert.Equal(LocalizeReader.GetString("Error_Internet_FileDownload_Fail"), TextOf("Message"));
            Assert.Equal(203, (int)JObject.Parse(Assert.Single(app.Reports))["errorCode"]);
            app.Command("click ButtonOK");
            // OK on this dialog quits the app.
            Assert.True(Host.quitRequested);
        }

        [Fact]
        public void WithTheStartSceneCachedAStartWithoutServerGoesOfflineAndOpensIt()
        {
            // The first start caches the start scene; then the server is stopped and the app
            // started again.
            using var app = Downloaded(new AppSession());
            app.StopServer();
            app.Start();
            app.RunUntil(() => StartSceneOpen, "the cached start scene open offline");

            // Without a server, the cached start scene opens in offline mode with the offline user
            // message.
            Assert.True(DataContainer.instance.offlineMode);
            Assert.Contains(LocalizeReader.GetString("UserMessage_OfflineMode"), DataContainer.instance.appToUserMessage);
            Assert.DoesNotContain(app.log, l => l.Contains("load failed"));   // the hotspot icons come from the cache
            // a scene downloaded later in this run (no server data was set in it)
            app.StartServer();
            var scenes = DataContainer.instance.sceneDataManager;
            bool done = false;
            scenes.DownloadScene(3, () => done = true);
            app.RunUntil(() => done, "scene 3 downloaded");
            Assert.True(scenes.IsScenePlayable(scenes.GetSceneData(3)));
        }

        [Fact]
        public void ANewerSceneVersionIsUsedOnceDownloadedFreeChangesApplyAtOnceAndARemovedSceneIsDeletedWithItsOwnFiles()
        {
            using var app = Downloaded(new AppSession());
            // The cache path of a server media file.
            string Cached(string file) => CacheManager.GetCachedFilePath(app.server.BaseUrl + "/media/" + file);
            // These files belong to scene 2 alone, so removing scene 2 must delete them, while
            // video_mono.mp4 stays.
            var removedFiles = new[] { Cached("video_3dlr.mp4"), Cached("click.mp3") };
            Assert.All(removedFiles, f => Assert.True(File.Exists(f)));
            var root = app.RootDocument;
            // A newer lastUpdate for the start scene is taken over on this start.
            root["scenes"].First(s => (int)s["sceneId"] == 1)["lastUpdate"] = "2024-03-01 12:00:00";
            root["scenes"].First(s => (int)s["sceneId"] == 2).Remove();
            // A new media id and a later lastUpdate give scene 4 an update that needs a download.
            root["scenes"].First(s => (int)s["sceneId"] == 4)["contentMedia"] = 105;   // needs a new download
            root["scenes"].First(s => (int)s["sceneId"] == 4)["lastUpdate"] = "2030-01-01 00:00:00";
            // Only a new title, which applies without any download.
            root["scenes"].First(s => (int)s["sceneId"] == 5)["title"] = "renamed";   // needs none
            app.RootDocument = root;

            app.Start();
            app.RunUntil(() => StartSceneOpen, "the start scene open");

            var scenes = DataContainer.instance.sceneDataManager;
            // The scene version is the new lastUpdate in DateTime.ToBinary form, and no update
            // remains pending for it.
            Assert.Equal(DateTime.Parse("2024-03-01 12:00:00").ToBinary(), scenes.GetStartSceneData().version);
            Assert.False(scenes.HasSceneUpdate(1));
            // Scene 2 is gone in both the current and the pending data, from SceneList.json and
            // from its cached scene file.
            Assert.False(scenes.SceneExist(2) || scenes.SceneExist(2, true));
            Assert.DoesNotContain(2, JObject.Parse(File.ReadAllText(Path.Combine(app.dataDir, "SceneData", "SceneList.json")))["sceneList"].Values<int>());
            Assert.False(File.Exists(Path.Combine(app.dataDir, "SceneData", "Scene_2_True.json")));
            Assert.All(removedFiles, f => Assert.False(File.Exists(f)));
            Assert.True(File.Exists(Cached("video_mono.mp4")));

            Assert.Equal("renamed", scenes.GetSceneData(5).name);
            Assert.True(scenes.HasSceneUpdate(4));
            // The current data still uses media 104 while the pending data (second argument true)
            // holds 105.
            Assert.Equal((104, 105), (scenes.GetSceneData(4).mediaSourceId, scenes.GetSceneData(4, true).mediaSourceId));
            bool done = false;
            // The error callback fails the test with the technical message.
            scenes.DownloadScene(4, () => done = true, (code, user, tech, stack) => Assert.Fail(tech));
            app.RunUntil(() => done, "the download");
            // After the download the pending data becomes current: media 105, no update left, and
            // the scene playable.
            Assert.False(scenes.HasSceneUpdate(4));
            Assert.Equal(105, scenes.GetSceneData(4).mediaSourceId);
            Assert.True(scenes.IsScenePlayable(scenes.GetSceneData(4)));
        }
    }
}
