/*
 * Drives the app end to end through its hotspots and scene menu. Most tests start an AppSession on
 * the sample hub, with root.json edited for the start scene and any attribute changes, and run it
 * to the first open scene. They then click, gaze and step frames while asserting on active
 * objects, player time, log lines and menu card states. Two tests skip the app and build a single
 * component on a reset host, stepping frames to check mesh reuse; they reset the host again in
 * finally so later tests start clean.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PanoramaVideoDemo;
using PanoramaVideoDemo.Menu;
using PanoramaVideoDemo.SceneVideo;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests.App
{
    /// <summary>A14 hotspots and A15 scene menu, on the sample hub's scenes.</summary>
    public class HotspotTests
    {
        /// <summary>Starts the app at the hub's scene startScene (the hub copy edited by edit) until it is open.</summary>
        static AppSession Open(int startScene = 1, Action<JObject> edit = null)
        {
            // The edit runs inside editHub, before the server starts, so the start scene and any
            // extra changes are already in root.json when the app first fetches it.
            var app = new AppSession(editHub: s => { var r = s.RootDocument; r["settings"]["startScene"] = startScene; edit?.Invoke(r); s.RootDocument = r; });
            return app.StartToFirstScene();
        }

        static bool Shown(string name) => AppSession.Find(name) != null;
        /// <summary>
        /// Time reads the current video player's time on each call; the InRange checks treat it as
        /// milliseconds.
        /// </summary>
        static int Time => VideoSceneScriptBase.GetCurrentPlayer().currentTime;

        [Fact]
        public void TimedHotspotAppearsInsideItsWindowOnlyPausesTheVideoWhileOpenAndFacesTheUser()
        {
            using var app = Open();
            var player = VideoSceneScriptBase.GetCurrentPlayer();
            var link = AppSession.Find("MI_1_mediaLink").transform;   // lon 30 → -30°, lat 90 → 0°, 5 m
            // At -30° around the vertical axis and 5 m out, the position is (5·sin(-30°), 0,
            // 5·cos(-30°)) = (-2.5, 0, 4.330127). The next check requires its forward to point
            // along the line from the origin through the hotspot.
            Assert.True(Vector3.Distance(new Vector3(-2.5f, 0, 4.330127f), link.position) < 0.01f);
            Assert.True(Vector3.Distance(link.position.normalized, link.forward) < 0.01f);
            Assert.True(Shown("MI_5_markerImage"), "watermark");
            // The scene data's rotation for the first hotspot is still identity, so orienting the
            // hotspot does not write back into the scene data.
            Assert.Equal(Quaternion.identity, DataContainer.instance.sceneDataManager.GetSceneData(1).mediaInteractions[0].miPhysicData.rotation);

            app.RunUntil(() => Shown("MI_2_videoBox"), "the video box hotspot (0.5–3.5 s)");
            // The box's window opens at 0.5 s, so on the first frame it is shown the time is
            // between 500 and 600 ms, allowing for a few frame steps.
            Assert.InRange(Time, 500, 600);
            // autoplay opens it, pauseVideo holds the scene video, the box plays its own
            Assert.True(Shown("MediaInteractive_videoBox(Clone)"));
            app.RunUntil(() => AppSession.Find("MediaInteractive_videoBox(Clone)").GetComponentInChildren<RenderHeads.Media.AVProVideo.MediaPlayer>().Control.IsPlaying(), "the box video playing");
            Assert.False(player.isPlaying);
            // Closing through the button removes the clone within the command itself, before any
            // frame is stepped.
            app.Command("click closeButton");
            Assert.False(Shown("MediaInteractive_videoBox(Clone)"));
            app.RunUntil(() => player.isPlaying, "the scene video resumed");
            app.RunUntil(() => !Shown("MI_2_videoBox"), "the hotspot gone after its end");
            // The hotspot goes at its 3.5 s end, within the same frame allowance, while the media
            // link hotspot stays shown past it.
            Assert.InRange(Time, 3500, 3600);
            Assert.True(Shown("MI_1_mediaLink"));
        }

        [Fact]
        public void AVideoBoxWhoseVideoCannotBeOpenedShowsItsCloseButton()
        {
            using var app = Open();
            // Deleting the cached box video before it opens makes AVProVideo log an error, after
            // which the close button's graphic must be enabled.
            File.Delete(global::GalvaRio.Network.CacheManager.GetCachedFilePath(app.server.BaseUrl + "/media/video_mono_small.mp4"));
            app.RunUntil(() => app.log.Any(l => l.Contains("[AVProVideo] Error")), "the box video failing");
            Assert.True(AppSession.Find("closeButton").GetComponent<Button>().targetGraphic.enabled);
        }

        [Fact]
        public void InstantTriggerOpensAtGazeAndTheWebLinkButtonOpensItsUrl_TheImageBoxFitsItsPictureAndPlaysItsAudio()
        {
            // Scene 2's second hotspot, index 1, is the external link. Its trigger is changed to
            // instant so that gazing at it alone opens it within two frames.
            using var app = Open(2, r => r["scenes"][1]["hotspots"][1]["marker"]["trigger"] = "instant");
            app.Command("gaze Marker_1_externalLink");
            app.RunFrames(2);
            Assert.True(Shown("MediaInteractive_externalLink(Clone)"));
            app.Command("gaze");
            app.Command("click openLinkButton");
            // OpenURL is observed only through its log line, recorded by the session's log handler
            // with the LogType prefix.
            Assert.Contains("Log: OpenURL: https://example.com/", app.log);
            Assert.False(Shown("MediaInteractive_externalLink(Clone)"));

            app.RunUntil(() => Shown("Marker_0_imageBox"), "the image box hotspot");
            var audio = AppSession.Find("spotAudioSource").GetComponent<AudioSource>();
            Assert.True(audio.clip != null && !audio.isPlaying, "the audio point silent until its hotspot opens");
            app.Command("click Marker_0_imageBox");
            // The picture's 2:1 aspect sets the box height: 40 × 256 / 512 = 20.
            Assert.True(Shown("MediaInteractive_imageBox(Clone)"));
            // sizeValue 2 → 40 wide, as high as the 512×256 picture
            Assert.Equal(new Vector2(40, 20), ((RectTransform)AppSession.Find("MediaInteractive_imageBox(Clone)").transform.Find("boxRectTransform")).rect.size);
            // Fifteen frames after opening, the clip must be playing, with a length over 0.5 s and
            // volume 0.8.
            app.RunFrames(15);
            Assert.True(audio.isPlaying && audio.clip.length > 0.5f, "the hotspot's mp3 playing");
            Assert.Equal(0.8f, audio.volume);
        }

        [Fact]
        public void CurvedLabelTurnsWithTheSlopeOfItsCurveAndIsNotRebuiltWhileUnchanged()
        {
            // The label is built on a fresh host with no app session; finally resets the host so
            // these objects do not leak into the next test.
            Host.Reset();
            try
            {
                var label = new GameObject("label").AddComponent<TMPro.TextMeshPro>();
                label.text = "ABCDEFGHIJ";                  // character i centred at t = (i + 0.5) / 10
                label.gameObject.AddComponent<TMPVertexCurveZ>();
                Host.Step();
                var vertices = label.mesh.vertices;
                // Each character has four vertices, and indices 1 and 2 are its left and right
                // edges. Character 1 sits at t = 0.15 and character 4 at t = 0.45, on either side
                // of the curve's turn, so their z differences have opposite signs.
                float RightMinusLeftZ(int character) => vertices[character * 4 + 2].z - vertices[character * 4 + 1].z;
                Assert.True(RightMinusLeftZ(1) > 0, "rising part: the right edge further away");
                Assert.True(RightMinusLeftZ(4) < 0, "falling part: the right edge nearer");

                var generated = label.textInfo.meshInfo[0].vertices;
                for (int i = 0; i < 10; i++) Host.Step();
                // Same compares references: ten further steps with unchanged text must leave the
                // very same vertex array, which shows the mesh was not regenerated.
                Assert.Same(generated, label.textInfo.meshInfo[0].vertices);
            }
            finally { Host.Reset(); }
        }

        [Fact]
        public void AutoUpdatedRoundCornerQuadKeepsOneMeshAndResizesIt()
        {
            Host.Reset();
            try
            {
                var quad = new GameObject("bottomPanel").AddComponent<PanoramaVideoDemo.MediaInteractive.RoundCornerQuad>();
                // With AutoUpdate on, a change to quadSize takes effect on the next step, without
                // any explicit rebuild call.
                quad.AutoUpdate = true;
                Host.Step();
                var mesh = quad.GetComponent<MeshFilter>().sharedMesh;
                quad.quadSize = new Vector2(4, 2);
                Host.Step();
                Assert.Same(mesh, quad.GetComponent<MeshFilter>().sharedMesh);
                // A 4×2 quad has extents of half its size, (2, 1, 0), so the resize reached the
                // mesh that was kept.
                Assert.Equal(new Vector3(2, 1, 0), mesh.bounds.extents);
            }
            finally { Host.Reset(); }
        }

        [Fact]
        public void QuizAnswerIsJudgedRightOrWrongAfterTheResolveTimeAndTheResultShownForItsTime()
        {
            using var app = Open(3);
            // Two passes on the same quiz, first the wrong answer and then the right one. Each
            // pass expects its own verdict text and button color, and the quiz must reopen from
            // its marker on the second pass.
            foreach (var (answer, text, verdict, color) in new[] { ("Answer_1", "Mono image", "wrong", "#C03030"), ("Answer_0", "Stereo video", "right", "#20A040") })
            {
                app.Command("click Marker_0_quiz");
                var button = AppSession.Find(answer).GetComponent<Button>();
                Assert.Equal(text, button.GetComponentInChildren<Text>().text);
                app.Command("click " + answer);
                // The verdict is absent after 115 frames and present after 125, which brackets the
                // 2 s resolve time.
                app.RunFrames(115);   // resolve time 2 s
                Assert.DoesNotContain(app.log, l => l.Contains("is " + verdict));
                app.RunFrames(10);
                // answer[^1] is the last character of the button name, its index 0 or 1, which is
                // matched against the log's "answer n" text.
                Assert.Contains(app.log, l => l.Contains("ResolveAnswer(): answer " + answer[^1] + " ") && l.EndsWith("is " + verdict));
                Assert.Equal(color, "#" + ColorUtility.ToHtmlStringRGB(button.targetGraphic.color));
                // The quiz is still shown after 170 more frames and gone after 185, which brackets
                // the 3 s result time.
                app.RunFrames(170);   // result shown 3 s
                Assert.True(Shown("MediaInteractive_quiz(Clone)"));
                app.RunFrames(15);
                Assert.False(Shown("MediaInteractive_quiz(Clone)"));
            }
        }

        [Fact]
        public void MenuHidesWatchedScenesKeepsMaxItemsAndACardDownloadsItsSceneAndPlaysIt()
        {
            using var app = Open(1, r => r["scenes"][0]["hotspots"][0]["attributes"]["maxItems"] = 3);
            // Pausing the scene video keeps timed hotspots and scene 1's end action, a forward to
            // scene 2, from changing the scene during the test.
            VideoSceneScriptBase.GetCurrentPlayer().Pause();
            // Scene 2, marked as watched, is left out of the menu, and maxItems keeps three of the
            // rest, cards 3, 4 and 5. Streaming off leaves only the download button on a card that
            // is not downloaded.
            DataContainer.instance.sceneDataManager.GetSceneData(2).watchCount = 1;
            DataContainer.instance.userSettingData.enableStreaming = false;
            app.Command("click Marker_0_menu");
            var cards = UnityEngine.Object.FindObjectsOfType<MenuMediaItem>();
            Assert.Equal(new[] { 3, 4, 5 }, cards.Select(c => c.sceneObj.id).OrderBy(i => i));
            Assert.All(cards, c => Assert.True(c.transform.localPosition.magnitude < 0.001f, "the card at its parent's zero"));
            var card = cards.Single(c => c.sceneObj.id == 3);
            // The card only reaches NotDownloaded once its size is known, so the test waits for
            // that before checking buttons.
            app.RunUntil(() => card.currentStatus == MenuMediaItem.MenuMediaItemStatus.NotDownloaded, "card 3 not downloaded, size known");
            Assert.False(card.IsScenePlayable());
            // each state shows only its own group's buttons
            string[] ShownButtons() => card.GetComponentsInChildren<Button>(false).Select(b => b.name).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "Card3_downloadButton" }, ShownButtons());   // streaming is off

            app.Command("click Card3_downloadButton");
            // The status turns to Downloading within the click, before any frame runs.
            Assert.Equal(MenuMediaItem.MenuMediaItemStatus.Downloading, card.currentStatus);
            Assert.Equal(new[] { "Card3_cancalLoadButton" }, ShownButtons());
            app.RunUntil(() => card.currentStatus == MenuMediaItem.MenuMediaItemStatus.Downloaded, "card 3 downloaded");
            Assert.Equal(new[] { "Card3_deleteButton", "Card3_playButton" }, ShownButtons());
            // Once the download is done, no active percentText remains.
            Assert.Null(AppSession.Find("percentText"));
            Assert.True(card.IsScenePlayable());

            app.Command("click Card3_playButton");
            app.RunUntil(() => app.sceneName == AppConstant.SCENE_NAME_VIDEO_3D && MediaSceneScriptBase.currentScene.isOpen, "scene 3 open");
            Assert.Equal(3, DataContainer.instance.selectedSceneId);
            // The played scene must open the cached copy of its video, as the log line naming that
            // path shows.
            var cached = global::GalvaRio.Network.CacheManager.GetCachedFilePath(app.server.BaseUrl + "/media/video_3dtb.mp4");
            Assert.Contains(app.log, l => l.Contains("RefreshMediaInfo, video=" + cached));
        }

        [Fact]
        public void AHubThatHidesDeleteShowsNoDeleteButtonOnADownloadedCard()
        {
            using var app = Open(1, r => r["settings"]["optionShowDelete"] = false);
            VideoSceneScriptBase.GetCurrentPlayer().Pause();
            bool done = false;
            // Scene 3 is downloaded through the scene data manager before the menu opens, so its
            // card comes up already downloaded.
            DataContainer.instance.sceneDataManager.DownloadScene(3, () => done = true);
            app.RunUntil(() => done, "scene 3 downloaded");
            app.Command("click Marker_0_menu");
            var card = UnityEngine.Object.FindObjectsOfType<MenuMediaItem>().Single(c => c.sceneObj.id == 3);
            app.RunUntil(() => card.currentStatus == MenuMediaItem.MenuMediaItemStatus.Downloaded, "card 3 downloaded");
            Assert.Equal(new[] { "Card3_playButton" }, card.GetComponentsInChildren<Button>(false).Select(b => b.name));
        }

        [Fact]
        public void ACardCancelledInTheFrameItsDownloadStartedGoesBackToNotDownloaded()
        {
            using var app = Open();
            VideoSceneScriptBase.GetCurrentPlayer().Pause();
            app.Command("click Marker_0_menu");
            var card = UnityEngine.Object.FindObjectsOfType<MenuMediaItem>().Single(c => c.sceneObj.id == 3);
            app.RunUntil(() => card.currentStatus == MenuMediaItem.MenuMediaItemStatus.NotDownloaded, "card 3 not downloaded");
            // Download and cancel are clicked with no frame in between, so the cancel lands in the
            // same frame the download started.
            app.Command("click Card3_downloadButton");
            app.Command("click Card3_cancalLoadButton");
            Assert.Equal(MenuMediaItem.MenuMediaItemStatus.NotDownloaded, card.currentStatus);
            Assert.False(DataContainer.instance.sceneDataManager.IsSceneDownloading(3));
            // A second cancel with nothing downloading must return without throwing; the test
            // relies on that alone.
            DataContainer.instance.sceneDataManager.CancelDownloadScene(3);   // not downloading: nothing to cancel
        }
    }
}
