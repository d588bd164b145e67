/*
 * Drives a multi-hub AppSession through the hub library scene, checking what the app writes to its
 * data directory and to the test server's device file. StartToLibrary and PickSecondHub are the
 * shared steps. The first waits until the library lists the hubs and Registry.json holds a code.
 * The second clicks a hub, answers the download dialog if asked, and waits for its start scene.
 * SavedCode and Devices reread their files on each call, so each assertion sees the state at that
 * moment. Each test builds and disposes its own session.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PanoramaVideoDemo;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests.App
{
    /// <summary>A2: the hub library (05ProjectLibrary) of a multi-hub app: registration, hub list, hub choice, return.</summary>
    public class HubLibraryTests
    {
        static void StartToLibrary(AppSession app)
        {
            app.Start();
            app.RunUntil(() => app.sceneName == AppConstant.SCENE_NAME_PROJECT_LIBRARY && AppSession.Find("Second hub") != null, "the library listing the hubs");
            // The library can show before the code is written, so a second wait runs until
            // registrationCode is a non-empty string.
            app.RunUntil(() => !string.IsNullOrEmpty(SavedCode(app)), "the code saved in Registry.json (a few frames later)");
        }

        static void PickSecondHub(AppSession app, bool download)
        {
            app.Command("click Second hub");
            app.RunUntil(() => app.sceneName == AppConstant.SCENE_NAME_PREPARE, "Prepare of the second hub");
            // Pass false when Prepare is not expected to ask, as on a second pick of the same hub
            // in one session.
            if (download)
            {
                app.RunUntil(() => AppSession.Find("buttonDownload") != null, "the download dialog");
                app.Command("click buttonDownload");
            }
            // The second hub's start scene is 201, which opens in the image scene.
            app.RunUntil(() => app.sceneName == AppConstant.SCENE_NAME_IMAGE && MediaSceneScriptBase.currentScene != null && MediaSceneScriptBase.currentScene.isOpen, "scene 201 open");
        }

        /// <summary>
        /// The cast of a missing registrationCode token gives null, which StartToLibrary's wait
        /// treats as not yet saved.
        /// </summary>
        static string SavedCode(AppSession app) => (string)JObject.Parse(File.ReadAllText(Path.Combine(app.dataDir, "Registry.json")))["registrationCode"];

        /// <summary>
        /// The server's device file is an object keyed by registration code, as the assertions on
        /// SavedCode show.
        /// </summary>
        static JObject Devices(AppSession app) => JObject.Parse(File.ReadAllText(app.server.DevicesFile));

        [Fact]
        public void RegisteringListsTheHubsAndPickingTheSecondLoadsItsScenesAndOpensItsStartScene()
        {
            using var app = new AppSession(multiHub: true);
            StartToLibrary(app);

            // The saved code is a key on the server, so the registration reached it.
            Assert.NotNull(Devices(app)[SavedCode(app)]);
            Assert.Equal(new[] { "Sample hub", "Second hub" }, DataContainer.instance.hubLibraryData.hubList.Select(h => h.hubName));
            // HubList.json on disk holds the same two hubs as the in-memory list.
            Assert.Equal(2, ((JArray)JObject.Parse(File.ReadAllText(Path.Combine(app.dataDir, "HubList.json")))["hubList"]).Count);
            // The hub icon arrives asynchronously, so its texture is awaited, not asserted.
            app.RunUntil(() => AppSession.Find("Second hub").GetComponentInChildren<RawImage>().texture != null, "the hub icon through the image streamer");

            PickSecondHub(app, download: true);
            // The index is zero-based: "Second hub" is entry 1 after "Sample hub".
            Assert.Equal(1, DataContainer.instance.selectedHubIndex);
            Assert.Equal(201, DataContainer.instance.selectedSceneId);
            // A multi-hub app names the scene list after the hub, with the space in "Second hub"
            // turned into an underscore, and writes no plain SceneList.json.
            var sceneList = JObject.Parse(File.ReadAllText(Path.Combine(app.dataDir, "SceneData", "SceneList_Second_hub.json")));
            Assert.Equal(201, (int)sceneList["startScene"]);
            Assert.Equal(new[] { 201, 202 }, sceneList["sceneList"].Select(id => (int)id));
            Assert.False(File.Exists(Path.Combine(app.dataDir, "SceneData", "SceneList.json")), "no single-hub scene list");
        }

        [Fact]
        public void RestartReusesTheSavedCodeAndAFailedRegistrationListsTheSavedHubs()
        {
            using var app = new AppSession(multiHub: true);
            // With no server and no saved hub list, the first start ends in a dialog and lists no
            // hub.
            app.StopServer();
            app.Start();
            app.RunUntil(() => AppSession.Find("SimpleDialog") != null, "the no-content dialog without a saved hub list");
            Assert.Null(AppSession.Find("Second hub"));

            app.StartServer();
            StartToLibrary(app);
            string code = SavedCode(app);
            // A second start must reuse the saved code, leaving exactly one device registered on
            // the server.
            StartToLibrary(app);
            Assert.Equal(code, SavedCode(app));
            Assert.Equal(new[] { code }, Devices(app).Properties().Select(p => p.Name));

            app.StopServer();
            // Clearing the log leaves only the third start's lines, so the failure found below
            // belongs to it.
            app.log.Clear();
            // Registration fails with the server down, yet the library still shows the hubs saved
            // earlier.
            StartToLibrary(app);
            Assert.Contains(app.log, l => l.Contains("RegisterDevice_Fail"));
        }

        [Fact]
        public void TheReturnButtonAndBackComeBackToTheLibraryWithTheBackStackCleared()
        {
            using var app = new AppSession(multiHub: true);
            StartToLibrary(app);
            PickSecondHub(app, download: true);

            // Forward goes from scene 201 to scene 202, which plays in the video scene.
            app.Command("click Button_forward");
            app.RunUntil(() => app.sceneName == AppConstant.SCENE_NAME_VIDEO && MediaSceneScriptBase.currentScene.isOpen, "scene 202 open");
            app.Command("click Button_backToHubSelector");
            app.RunUntil(() => app.sceneName == AppConstant.SCENE_NAME_PROJECT_LIBRARY && AppSession.Find("Second hub") != null, "the library after the return button");

            // The hub's scenes are already downloaded, so no download dialog is expected this
            // time.
            PickSecondHub(app, download: false);
            Host.PressKey(KeyCode.Escape);
            // Reaching the library with no SimpleDialog shows that Escape found nothing of the
            // earlier visit on the back stack.
            app.RunUntil(() => app.sceneName == AppConstant.SCENE_NAME_PROJECT_LIBRARY && AppSession.Find("Second hub") != null, "the library after Back");
            Assert.Null(AppSession.Find("SimpleDialog"));
        }
    }
}
