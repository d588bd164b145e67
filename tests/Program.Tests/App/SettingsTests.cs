/*
 * Drives the user settings panel through clicks on named objects and checks what is written to
 * UserSetting.json and read back. The panel is reached in two ways: through the start scene's
 * settings hotspot after choosing download and pausing, or through the hub library's setting
 * element. Click asserts that the object exists, clicks it and runs two frames. Saved waits before
 * it reads the file, because the save happens a few frames after the change. The tests cover the
 * quality dropdown and its overlay, toggles that survive a restart, an unreadable settings file
 * kept as .bak, a reset to the hub's defaults with the imprint text box, and the library panel,
 * which turns on download-all without a dialog.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PanoramaVideoDemo;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.UserSetting;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests.App
{
    /// <summary>A16: the settings panel from the start scene's settings hotspot and from the hub library's setting element.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// Asserts on GameObject.Find before clicking, so a missing object fails here with a clear
        /// message instead of as a silent no-op command.
        /// </summary>
        static void Click(AppSession app, string name)
        {
            Assert.NotNull(UnityEngine.GameObject.Find(name)); // as the Player finds it (a path may lead there)
            app.Command("click " + name);
            // Two frames let the click's handlers and any show or hide they start take effect
            // before the caller asserts.
            app.RunFrames(2);
        }

        /// <summary>The start scene open (download chosen) and paused, its settings hotspot confirmed: the panel shown.</summary>
        static void OpenHotspotPanel(AppSession app)
        {
            app.Start();
            app.RunUntil(() => AppSession.Find("buttonDownload") != null, "the download dialog");
            app.Command("click buttonDownload");
            app.RunUntil(() => AppSession.Find("Marker_4_settings") != null && AppSession.Find("Button_pause") != null, "the settings hotspot of the start scene");
            Click(app, "Button_pause"); // the hotspot is shown for the first 4 s only
            Click(app, "Marker_4_settings");
            Assert.NotNull(AppSession.FindComponent<UserSettingPanel>());
        }

        /// <summary>UserSetting.json once the app's save (a few frames later) is done.</summary>
        static JObject Saved(AppSession app)
        {
            app.RunFrames(10);
            // Read from the session's data directory, the same place the app reads settings from
            // on its next start.
            return JObject.Parse(File.ReadAllText(Path.Combine(app.dataDir, "UserSetting.json")));
        }

        [Fact]
        public void HotspotPanelSavesTogglesAndQualityAndTheyAreReadBackAfterARestart()
        {
            using var app = new AppSession();
            OpenHotspotPanel(app);

            // Opening the quality dropdown shows both the list and a blocking overlay; choosing an
            // item must remove both.
            Click(app, "streamQualityRayReaction");
            Assert.NotNull(AppSession.Find("blockOverlayGO"));
            Assert.NotNull(AppSession.Find("Dropdown List"));
            Click(app, "Item 3: 720P (HD)");
            Assert.Null(AppSession.Find("blockOverlayGO"));
            Assert.Null(AppSession.Find("Dropdown List"));
            // The list is reopened twice more to test two other ways of closing it: clicking the
            // overlay, and clicking the dropdown's own Blocker.
            Click(app, "streamQualityRayReaction");
            Click(app, "blockPanelReaction"); // the overlay closes the list
            Assert.Null(AppSession.Find("Dropdown List"));
            Click(app, "streamQualityRayReaction");
            Click(app, "Blocker"); // the list closed by the dropdown itself hides the overlay
            Assert.Null(AppSession.Find("blockOverlayGO"));

            Click(app, "googleAnalyticToggle");
            Click(app, "streamingToggle");
            // With streaming off, the quality group is removed from the panel.
            Assert.Null(AppSession.Find("streamQualityGroup"));
            var saved = Saved(app);
            // The quality is saved by its enum name; resHD is the value of the "720P (HD)" item
            // chosen above.
            Assert.Equal("resHD", (string)saved["streamingQuality"]);
            Assert.True((bool)saved["enableGoogleAnalytic"]);
            Assert.False((bool)saved["enableStreaming"]);

            // download-all outside the library: asked, confirmed → the hub starts again from Prepare
            Click(app, "downloadAllToggle");
            // The flag is already saved when the toggle is clicked, before the confirmation dialog
            // is answered.
            Assert.True((bool)Saved(app)["enableDownloadAllMediaAtStart"]);
            Click(app, "ButtonOK");
            app.RunUntil(() => app.sceneName == AppConstant.SCENE_NAME_PREPARE, "the hub restarted");

            // The second Start reuses the same dataDir, so the values checked below come from the
            // file saved in the first run.
            app.Start();
            app.RunUntil(() => app.sceneName == AppConstant.SCENE_NAME_PREPARE, "Prepare after the restart");
            var setting = DataContainer.instance.userSettingData;
            Assert.Equal(MediaQualityType.resHD, setting.streamingQuality);
            Assert.True(setting.enableGoogleAnalytic);
            Assert.False(setting.enableStreaming);
            Assert.True(setting.enableDownloadAllMediaAtStart);
        }

        [Fact]
        public void AUserSettingThisVersionCannotReadIsKeptBesideTheDefaultOne()
        {
            using var app = new AppSession();
            var file = Path.Combine(app.dataDir, "UserSetting.json");
            // The file holds a streaming quality value that the test expects this version to fail
            // to read.
            const string unreadable = "{\"enableStreaming\": false, \"streamingQuality\": \"res8k\"}";
            File.WriteAllText(file, unreadable);
            app.Start();
            app.RunUntil(() => app.sceneName == AppConstant.SCENE_NAME_PREPARE, "Prepare");
            // The original text is expected byte for byte in the .bak file, so the user's setting
            // survives while the app starts with the default.
            Assert.Equal(unreadable, File.ReadAllText(file + ".bak"));
        }

        [Fact]
        public void HotspotPanelResetsToTheHubDefaultShowsTheHubTextsAndHidesWhatItsDataHides()
        {
            // Edits the hub before the app starts: analytics is turned on in the hub's settings,
            // and the first hotspot of type settings in any scene gets showCookieNotice false.
            using var app = new AppSession(editHub: a =>
            {
                var root = a.RootDocument;
                root["settings"]["enableAnalytics"] = true;
                root["scenes"].SelectMany(s => s["hotspots"]).First(h => (string)h["type"] == "settings")["attributes"]["showCookieNotice"] = false;
                a.RootDocument = root;
            });
            OpenHotspotPanel(app);
            // Hidden because the hotspot's data set showCookieNotice to false.
            Assert.Null(AppSession.Find("cookieNoticeButton"));

            Click(app, "streamQualityRayReaction");
            Click(app, "Item 0: 4K (UHD)");
            Click(app, "streamingToggle");
            // Before the reset, analytics is still off, although the hub enables it; only the
            // reset applies the hub's value.
            Assert.False(DataContainer.instance.userSettingData.enableGoogleAnalytic);
            Click(app, "resetSettingButton");
            var saved = Saved(app);
            Assert.True((bool)saved["enableGoogleAnalytic"]); // the hub's default, not the program's
            Assert.True((bool)saved["enableStreaming"]);
            // Reset returns the quality to resFullHD, although 4K was chosen, and turns streaming
            // back on.
            Assert.Equal("resFullHD", (string)saved["streamingQuality"]);
            Assert.True(AppSession.Find("googleAnalyticToggle").GetComponent<Toggle>().isOn);
            // Streaming is on again after the reset, so the quality group is shown again.
            Assert.NotNull(AppSession.Find("streamQualityGroup"));

            Click(app, "imprintButton");
            var box = AppSession.Find("textUIPrefab(Clone)");
            Assert.Equal("Imprint of the sample hub.", AppSession.Find("contentTextInitInstance").GetComponent<Text>().text);
            // The text box lists both hub texts in this order, and the first one is also the
            // initial content text.
            Assert.Equal(new[] { "Imprint of the sample hub.", "Replacement content server." },
                AppSession.Find("contentParent").GetComponentsInChildren<Text>().Select(t => t.text));
            // A verticalNormalizedPosition of 1 puts the box scrolled to its top.
            Assert.Equal(1f, box.GetComponentInChildren<ScrollRect>().verticalNormalizedPosition);
            // The close button is clicked by its full path under the settings hotspot's content;
            // closing the box must leave the settings panel open.
            Click(app, "SceneMediaInteractive(Clone)/MI_4_settings/Content/MediaInteractive_settings(Clone)/textUIPrefab(Clone)/closeButton");
            Assert.Null(AppSession.Find("textUIPrefab(Clone)"));
            Assert.NotNull(AppSession.FindComponent<UserSettingPanel>());
        }

        [Fact]
        public void LibrarySettingElementOpensAndClosesThePanelAndTurnsDownloadAllOnWithoutAsking()
        {
            // The multi-hub session starts in the hub library, where the settings come from the
            // setting element instead of a scene hotspot.
            using var app = new AppSession(multiHub: true);
            app.Start();
            app.RunUntil(() => AppSession.Find("Sample hub") != null, "the hub library");
            Assert.Null(AppSession.FindComponent<UserSettingPanel>());
            Click(app, "openSettingButton");
            app.RunFrames(30);
            Assert.NotNull(AppSession.FindComponent<UserSettingPanel>());
            // The library panel shows neither the analytics toggle nor the imprint button.
            Assert.Null(AppSession.Find("googleAnalyticToggle"));
            Assert.Null(AppSession.Find("imprintButton"));

            Click(app, "downloadAllToggle");
            Assert.True((bool)Saved(app)["enableDownloadAllMediaAtStart"]);
            // Unlike the hotspot path, turning on download-all here opens no confirmation dialog.
            Assert.Null(AppSession.Find("SimpleDialog"));
            Click(app, "closeButton");
            app.RunFrames(30);
            Assert.Null(AppSession.FindComponent<UserSettingPanel>());
            // Closing the panel leaves the app in the library; no restart to Prepare follows.
            Assert.Equal(AppConstant.SCENE_NAME_PROJECT_LIBRARY, app.sceneName);
        }
    }
}
