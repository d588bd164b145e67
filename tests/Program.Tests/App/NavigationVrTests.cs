/*
 * Covers back navigation, the VR camera rig, gaze confirmation and stereo view switching in a
 * running AppSession. Input is driven through Player commands ("key Escape", "click NAME", "gaze
 * NAME") and Host calls. The class registers itself with VRSystemManager as a stereo mode
 * listener, so stereoCalls records each isStereo value in the order it arrives. SceneOpen checks
 * both the selected scene id and the active Unity scene, which differs between scene 1 and scene
 * 2. DialogText is null when no SimpleDialog exists, which gives tests a single read for "no
 * dialog".
 */
using System.Collections.Generic;
using GalvaRio.CustomInput;
using Player;
using PanoramaVideoDemo;
using PanoramaVideoDemo.Service;
using PanoramaVideoDemo.UserRig.VRCamera;
using PanoramaVideoDemo.VRSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

namespace Program.Tests.App
{
    /// <summary>A17 back navigation, A18 VR view, camera rig and gaze, as the Player drives them (key Escape, gaze NAME).</summary>
    public class NavigationVrTests : IStereoModeChangedListener
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test starts with an empty
        /// list.
        /// </summary>
        readonly List<bool> stereoCalls = new List<bool>();
        void IStereoModeChangedListener.OnStereoModeChanged(bool isStereo) { stereoCalls.Add(isStereo); }

        static int sceneId => DataContainer.instance.selectedSceneId;
        /// <summary>Scene 1 plays in 30VideoScene, scene 2 in 31VideoStereoScene.</summary>
        static bool SceneOpen(int id) => sceneId == id && MediaSceneScriptBase.currentScene != null && MediaSceneScriptBase.currentScene.isOpen
            && SceneManager.GetActiveScene().name == (id == 1 ? AppConstant.SCENE_NAME_VIDEO : AppConstant.SCENE_NAME_VIDEO_3D);
        /// <summary>
        /// Null when no SimpleDialog is open, otherwise the text of its Message child.
        /// </summary>
        static string DialogText => AppSession.Find("SimpleDialog")?.transform.Find("Message").GetComponent<Text>().text;

        static AppSession StartToScene1(bool multiHub = false)
        {
            // The default session runs to the start scene, which is scene 1.
            var app = new AppSession(multiHub).StartToFirstScene();
            app.RunUntil(() => SceneOpen(1), "scene 1 open");
            return app;
        }

        [Fact]
        public void MediaLinkOpensItsSceneAtItsStartTimeAndEscapeThenOpensThePreviousScene()
        {
            using var app = StartToScene1();
            var cursor = AppSession.FindComponent<EyeGazeRayCursor>().gameObject;
            app.Command("click Marker_1_mediaLink");
            // Escape while scene 2 is loading must not be queued: five frames after it opens,
            // scene 2 is still current.
            app.Command("key Escape");                      // while scene 2 loads: ignored
            // The rig's cursor is hidden during the change and shown again once the scene is open.
            app.RunUntil(() => !cursor.activeSelf, "the rig's cursor hidden while the scene changes");
            app.RunUntil(() => SceneOpen(2), "scene 2 open after the jump");
            // The media link opens scene 2 at its start time, so currentTime, in milliseconds,
            // lies between 1500 and 1700.
            Assert.InRange(PanoramaVideoDemo.SceneVideo.VideoSceneScriptBase.GetCurrentPlayer().currentTime, 1500, 1700);
            // Scene 2 shows its own interactions, and scene 1's are gone.
            Assert.NotNull(AppSession.Find("MI_1_externalLink"));
            Assert.Null(AppSession.Find("MI_1_mediaLink"));
            Assert.True(cursor.activeSelf);
            app.RunFrames(5);
            Assert.Equal(2, sceneId);

            app.Command("key Escape");
            // Escape takes scene 1 off the back stack, so no exit dialog appears.
            app.RunUntil(() => SceneOpen(1), "scene 1 again from the back stack");
            Assert.Null(DialogText);
        }

        [Fact]
        public void EscapeInTheSplashQuits()
        {
            using var splash = new AppSession();
            splash.Start();
            splash.Command("key Escape");
            // In the splash, Escape requests quit without loading another scene.
            splash.RunUntil(() => Host.quitRequested, "quit from the splash");
            Assert.Equal(AppConstant.SCENE_NAME_SPLASH, splash.sceneName);
        }

        [Fact]
        public void GazeConfirmsAfterTheHubGazeTimeAndLookingAwayCancels()
        {
            using var app = StartToScene1();
            // The delay is turned into frames at 60 per second: 1500 ms × 60 / 1000 = 90 frames.
            int delayFrames = DataContainer.instance.gazeClickDelayMS * 60 / 1000;
            Assert.Equal(1500, DataContainer.instance.gazeClickDelayMS);   // the hub's gazeTime
            var confirms = new List<string>();
            int confirmFrame = 0;
            // Every gaze reaction records its name and the frame of its confirm, so both what was
            // confirmed and when can be checked.
            foreach (var reaction in Object.FindObjectsOfType<RayInputReaction>())
                reaction.onConfirmEvent.AddListener(() => { confirms.Add(reaction.name); confirmFrame = Time.frameCount; });

            // looking at one marker, then another before the delay: neither is confirmed early
            app.Command("gaze Marker_1_mediaLink");
            // 60 frames on the first marker, short of the 90 needed.
            app.RunFrames(delayFrames * 2 / 3);
            // Switching to another marker restarts the count, so the confirm is timed from
            // gazeFrame and not from the first gaze.
            app.Command("gaze Marker_3_markerImage");
            int gazeFrame = Time.frameCount;
            // 45 more frames is still short of the delay for the second marker.
            app.RunFrames(delayFrames / 2);
            Assert.Empty(confirms);
            app.RunUntil(() => confirms.Count > 0, "the gaze confirm");
            // The confirm comes 90 to 93 frames after the switch; the first marker is never
            // confirmed.
            Assert.InRange(confirmFrame - gazeFrame, delayFrames, delayFrames + 3);
            Assert.Equal(new[] { "Marker_3_markerImage" }, confirms);

            // without app focus the gaze input is off (camera behaviour's ToggleVRFocus)
            var gaze = AppSession.FindComponent<RayInputDevice>();
            // Losing application focus disables the gaze device, and regaining it enables the
            // device again.
            Host.SendApplicationFocus(false);
            app.RunFrames(2);
            Assert.False(gaze.enabled);
            Host.SendApplicationFocus(true);
            app.RunFrames(2);
            Assert.True(gaze.enabled);
        }

        [Fact]
        public void RigIsBuiltForTheHeadAndStereoViewFollowsTheSettingOnceHubValuesAreSetAndBackLeavesStereoFirstThenAsksToQuit()
        {
            using var app = StartToScene1();
            var rig = UserRigManager.instance.GetComponentInChildren<CameraContainer>();
            var define = (CameraDefineAsset)AppHost.Asset(typeof(CameraDefineAsset));
            // The rig is the Cardboard head device's camera container prefab from the camera
            // define asset.
            Assert.Equal(define.GetCameraContainerPrefab(XRHeadDeviceType.Cardboard).name + "(Clone)", rig.name);
            Assert.Same(UserRigManager.GetActiveCamera(), Camera.main);
            Assert.NotNull(rig.GetHeadTrackerTransform().Find("cameraAttachmentPrefab(Clone)"));
            Assert.NotNull(UnityEngine.EventSystems.EventSystem.current);

            VRSystemManager.AddStereoModeChangeListener(this);
            var user = DataContainer.instance.userSettingData;
            // vrModeEnableAtStart alone does not turn stereo on; 10 frames later it is still off.
            user.vrModeEnableAtStart = true;
            app.RunFrames(10);
            Assert.False(VRSystemManager.stereoViewEnabled);   // hub values not set yet

            // Once hub values are marked as set, the setting applies and XR is enabled with the
            // cardboard device.
            user.hubValueInited = true;
            app.RunUntil(() => XRSettings.enabled, "XR enabled");
            Assert.True(VRSystemManager.stereoViewEnabled);
            Assert.Equal("cardboard", XRSettings.loadedDeviceName);
            // The listener saw a false before the true once the view went stereo.
            Assert.Equal(new[] { false, true }, stereoCalls);

            // In stereo, Escape leaves stereo instead of going back, and no dialog opens.
            app.Command("key Escape");                      // the override: leave stereo, no exit dialog
            app.RunUntil(() => !XRSettings.enabled, "XR disabled");
            Assert.False(VRSystemManager.stereoViewEnabled);
            Assert.Equal(new[] { false, true, false }, stereoCalls);
            Assert.Null(DialogText);

            // Scene 1 has nothing on the back stack, so the next Escape asks to quit while scene 1
            // stays open.
            app.Command("key Escape");                      // runs once: now the usual back, on an empty stack the exit dialog
            app.RunUntil(() => DialogText != null, "the exit dialog");
            Assert.True(SceneOpen(1));
            Assert.Equal(PublisherPlatformService.publishApi.GetExitAppString(), DialogText);
            Assert.False(Host.quitRequested);
            // Quit is requested as soon as OK is clicked, with no frames run in between.
            app.Command("click ButtonOK");
            Assert.True(Host.quitRequested);
        }
    }
}
