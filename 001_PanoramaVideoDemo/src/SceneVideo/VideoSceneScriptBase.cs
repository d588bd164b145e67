/*
 * Drives a scene whose main media is a video: it loads the file or stream into the serialized
 * player, fits the main mesh's texture scale and offset to the source's view angles, then seeks to
 * the saved start position and plays if auto play is set. Loading runs as coroutines that keep
 * loadingCount raised while they wait for the player to become ready or fail. IsLoadFinished also
 * holds until the player is ready or has failed. When a scene names its own audio source, a
 * spatial audio follower is created once, reused for later scenes, and the video's own sound is
 * muted. The player is the time reference for a timer-based interaction processor, and its end
 * event ends the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PanoramaVideoDemo.Playback;
using RenderHeads.Media.AVProVideo;


namespace PanoramaVideoDemo.SceneVideo
{
    /// <summary>
    /// Handling actual media file in scene, play/stop/seek etc.
    /// Contain mesh changing since different type of video has different mesh (plane or sphere)
    /// </summary>
    public abstract class VideoSceneScriptBase : MediaSceneScriptBase
    {
        /// <summary>
        /// Returns the player of the static current scene only when that scene is a video scene;
        /// any other scene type, or no scene, gives null.
        /// </summary>
        public static PlaybackControllerBase GetCurrentPlayer()
        {
            if (currentScene != null && currentScene is VideoSceneScriptBase)
            {
                VideoSceneScriptBase scene = currentScene as VideoSceneScriptBase;
                return scene.player;
            }
            return null;
        }

        [Header("VideoSceneScriptBase")]
        [SerializeField]
        protected PlaybackControllerBase player;

        [SerializeField]
        protected ApplyToMesh meshApplier;

        //--------------------------------------------------------

        /// <summary>
        /// seek value from scene data
        /// </summary>
        protected int startPos = 0;
        /// <summary>
        /// auto play which from scene's data
        /// </summary>
        protected bool autoPlay;

        /// <summary>
        /// Created for the first locally played scene that has its own audio source and kept for
        /// later scenes; when a scene has none, it is hidden rather than destroyed.
        /// </summary>
        protected FBSpatialAudioFollowController fbAudioFollower;

        protected override bool shouldFilePathWithPrefix { get { return false; } }

        /// <summary>
        /// Streaming scenes play from the media URL; all others play from the local file path.
        /// </summary>
        protected string videoPath { get { return isMediaStreaming ? mediaFileUrl.url : mediaFileLocalPath; } }

        /// <summary>
        /// The player is the time source handed to the interaction processor in
        /// LoadMediaInteraction_InitManager.
        /// </summary>
        protected override TimeRef timeRef { get { return player; } }

        protected override void Awake()
        {
            base.Awake();

            // Reaching the end of the video ends the scene through OnSceneEnd.
            player.onEndEvent += VideoPlaysToEnd;
        }

        #region [LoadMedia, plane/sphere setting]

        protected override void LoadMediaMesh()
        {
            base.LoadMediaMesh();

            // After the base setup has run, the texture applier is pointed at the main renderer
            // reported by the mesh controller.
            meshApplier.MeshRenderer = meshController.GetMainRenderer();

            if (usedMediaSource.viewParameter != null && usedMediaSource.viewParameter.Count > 0)
            {
                string xAngleStr = Model.MediaViewTypeParameter.xAngle.ToString();
                string yAngleStr = Model.MediaViewTypeParameter.yAngle.ToString();

                // A missing key keeps the full 360 by 180 degree default, which gives a scale of 1
                // and no offset on that axis.
                float xAngle = 360.0f;
                if (usedMediaSource.viewParameter.ContainsKey(xAngleStr))
                {
                    if (!float.TryParse(usedMediaSource.viewParameter[xAngleStr], out xAngle))
                        xAngle = 360.0f;
                }

                float yAngle = 180.0f;
                if (usedMediaSource.viewParameter.ContainsKey(yAngleStr))
                {
                    if (!float.TryParse(usedMediaSource.viewParameter[yAngleStr], out yAngle))
                        yAngle = 180.0f;
                }

                // Scale and offset stretch a partial-angle video over the mesh. Example: xAngle
                // 180 gives scaleX 360/180 = 2 and offsetX (2-1)/2 = 0.5, so Offset.x is -0.5; the
                // default yAngle 180 gives scaleY 1 and offsetY 0.
                float scaleX = 360.0f / xAngle;
                float scaleY = 180.0f / yAngle;
                float offsetX = (scaleX - 1.0f) / 2.0f;
                float offsetY = (scaleY - 1.0f) / 2.0f;

                meshApplier.Scale = new Vector2(scaleX, scaleY);
                meshApplier.Offset = new Vector2(-offsetX, offsetY);
            }
        }

        /// <summary>
        /// Load media info and basic setting from scene data.
        /// media file url, start time (last saved pos), auto play from scene data...
        /// </summary>
        protected override void RefreshMediaInfo()
        {
            base.RefreshMediaInfo();

            // attributes
            if (!singleSceneDebug)
            {
                startPos = DataContainer.instance.selectedSceneStartPosition;
                autoPlay = DataContainer.instance.selectedSceneAutoPlay;
            }

            if (usedScene != null)
            {
                Debug.LogFormat("VideoSceneScriptBase RefreshMediaInfo, video={0}\r\nSeekPos={1} loop={2} autoPlay={3}"
                    , videoPath, startPos, usedScene.loop, autoPlay);
            }
            else
            {
                Debug.LogError("VideoSceneScriptBase usedmedia is null?! Nothing will be loaded");
            }

            // An empty path reports error 521 but does not stop the method; when the scene is
            // missing, the message uses id -1.
            if (string.IsNullOrEmpty(videoPath))
            {
                ErrorCallback(
                    521,
                    GalvaRio.LocalizeReader.GetString("Error_Video_NotPlayable"),
                    string.Format("VideoSceneScriptBase media file format wrong! sceneid={0} path={1} \r\n url={2}"
                        , usedScene != null ? usedScene.id : -1
                        , videoPath
                        , mediaFileUrl
                    )
                );
            }
        }

        protected override void CreateTestEnvironment()
        {
            // Without test data the base test setup is skipped as well, so startPos and autoPlay
            // keep their current values.
            if (sceneTestData == null)
            {
                return;
            }

            base.CreateTestEnvironment();

            startPos = sceneTestData.startPosMS;
            autoPlay = sceneTestData.autoPlay;
        }

        #endregion [LoadMedia, plane/sphere setting]

        /// <summary>
        /// Call media.play, this method get called on when ready play event fire, but media don't have to play immediately.
        /// see RefreshMediaInfo() where scene ctrl panel setting.
        /// </summary>
        protected override void RefreshCurrentMedia()
        {
            base.RefreshCurrentMedia();

            // Plays from the saved start position only when auto play is set; otherwise the video
            // stays loaded and paused.
            if (autoPlay)
            {
                player.Play(startPos);
            }
        }

        protected override void LoadSceneMedia()
        {
            if (usedScene != null)
            {
                player.Load(videoPath, false, usedScene.loop);  // no auto play, play this after ready
                // The loaded video is not played here; the coroutine waits for readiness, seeks
                // and reports errors.
                StartCoroutine(LoadMainMedia_Async());
            }

            // Runs for every scene, even when usedScene is null, so the spatial audio is set up or
            // hidden and the mute state is set.
            StartCoroutine(CreateTBEAudioObject());
        }
        protected IEnumerator LoadMainMedia_Async()
        {
            // Kept raised until the player is ready or has failed and any error has been reported.
            loadingCount++;

            yield return new UnityEngine.WaitUntil(() => player.isPlayReady || player.hasError);

            if (!player.hasError)
            {
                // Start positions of 5 or less play from the beginning without a seek; after a
                // seek, the coroutine waits again for the same ready-or-error state.
                if (startPos > 5)
                {
                    player.SeekTo(startPos);
                }

                yield return new UnityEngine.WaitUntil(() => player.isPlayReady || player.hasError);
            }

            yield return null;

            // Failures from either the load or the seek are reported here as error 522, together
            // with the player's message.
            if (player.hasError)
            {
                ErrorCallback(
                    522,
                    GalvaRio.LocalizeReader.GetString("Error_Video_NotPlayable"),
                    "VideoSceneScriptBase Error on player! sceneid=" + usedScene.id
                        + " media file path=" + videoPath
                        + "\r\n error=" + player.errorMessage
                );
            }

            yield return null;

            loadingCount--;
        }

        protected override void LoadMediaInteraction_InitManager()
        {
            mediaInteractiveManager.CreateProcessor(MediaInteractive.MIProcessorType.simpleTimer, timeRef);
        }

        protected IEnumerator CreateTBEAudioObject()
        {
            // Only a locally played scene with its own audio source gets the follower, which is
            // given the raw-quality file path of that source and the player to follow.
            if (usedScene != null && usedScene.mediaAudioSourceId != 0 && !isMediaStreaming)
            {
                // create audio when first time media find media is tbe
                if (fbAudioFollower == null)
                {
                    fbAudioFollower = AppFeatureAsset.CreateObjectInstance<FBSpatialAudioFollowController>("SceneAudioFBPlayer");
                }
                else
                {
                    fbAudioFollower.gameObject.SetActive(true);
                }

                fbAudioFollower.Initialize(
                    DataContainer.instance.sceneDataManager.GetMediaSourceMainFilePath(
                        usedScene.mediaAudioSourceId,
                        Model.MediaQualityType.raw,
                        false
                    ),
                    player
                );

                // The video's own track is muted once the player is ready, so only the follower's
                // audio is heard.
                yield return new WaitUntil(() => player.isPlayReady);

                player.SetMute(true);
            }
            else
            {
                // A scene without separate audio hides any follower kept from an earlier scene and
                // unmutes the video once it is ready.
                if (fbAudioFollower != null)
                {
                    fbAudioFollower.gameObject.SetActive(false);
                }
                yield return new WaitUntil(() => player.isPlayReady);

                player.SetMute(false);

            }
        }

        /// <summary>
        /// Inheritance, not allow pass in this function if video haven't get ready or error.
        /// </summary>
        /// <returns></returns>
        protected override bool IsLoadFinished()
        {
            // An error counts as finished so that loading never waits forever on a failed video;
            // LoadSceneFinish_Extra then handles the error case.
            return
                base.IsLoadFinished()
                && (
                    player.isPlayReady
                    || player.hasError    // allow error
                );
        }

        protected void VideoPlaysToEnd()
        {
            OnSceneEnd();
        }

        protected override void LoadSceneFinish_Extra()
        {
            // On error the media mesh is closed and the interaction elements are cleared instead
            // of playing.
            if (!player.hasError)
            {
                Debug.LogFormat("VideoSceneScriptBase.LoadSceneFinish_Extra(): Ready to play video! sceneid={0} duration={1}\r\n filepath={2}"
                    , usedScene.id
                    , player.totalDuration
                    , videoPath
                );

                if (autoPlay)
                {
                    player.Play(-1);
                }

                // Sizing the mesh needs a playing player that has a texture, so it waits in a
                // coroutine.
                StartCoroutine(LoadSceneFinish_ExtraCoroutine());
            }
            else
            {
                meshController.SetMediaOpen(false);
                if (mediaInteractiveManager != null)
                    mediaInteractiveManager.ClearMIElements();
            }
        }

        protected IEnumerator LoadSceneFinish_ExtraCoroutine()
        {
            yield return null;
            yield return new WaitUntil(() => player.isPlaying);
            yield return null;
            while (player.GetCurrentTexture() == null)
            {
                yield return null;
            }
            // Hands the width and height of the first available frame to the mesh controller, with
            // z left at 0.
            meshController.SetMediaMeshParameter(new Vector3(player.GetCurrentTexture().width, player.GetCurrentTexture().height));
        }
    }
}
