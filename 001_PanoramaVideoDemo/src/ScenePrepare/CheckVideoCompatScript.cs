/*
 * Decides the highest video quality this device should use and stores it as maxVideoType in the
 * shared user settings. Start keeps a value that is already stored; otherwise it asks PreDecideCap
 * for a fixed answer, and only an unset answer starts VideoTestIEnum. That coroutine plays test
 * clips one at a time on the shared VideoPlayer, and the player's error and frame-drop events set
 * videoPlayErrorMark to fail the clip that is playing. The first clip that plays cleanly goes
 * through VideoTestSuccess and PostDecideCap. The static errorCode and errorMsg, and the
 * videoTestFinished flag, tell other code how the test ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using GalvaRio;
using PanoramaVideoDemo.Model;

namespace PanoramaVideoDemo.ScenePrepare
{
    /// <summary>
    /// Needs player and at least four testClips assigned before Awake, because Awake indexes
    /// testClips[0] to testClips[3].
    /// </summary>
    public class CheckVideoCompatScript : MonoBehaviour
    {
        [SerializeField]
        VideoPlayer player;

        [SerializeField]
        private VideoClip[] testClips;

        [Header("Debug")]

        [SerializeField]
        bool forceTestCompat;

        [SerializeField]
        bool forceTestFail;

        /// <summary>
        /// Maps each tested quality to its clip, filled in Awake from res4k down to resHD;
        /// VideoTestIEnum walks it and stops at the first clip that passes.
        /// </summary>
        private Dictionary<MediaQualityType, VideoClip> testVideoFileDict;

        /// <summary>
        /// Set by the player event handlers, the frame-step check and forceTestFail; cleared after
        /// each failed clip so the next clip starts with a clean state.
        /// </summary>
        private bool videoPlayErrorMark;

        public bool videoTestFinished { get; private set; }
        /// <summary>
        /// Static, so it keeps the last failure across instances until the next Awake resets it:
        /// 403 player error, 402 dropped frames or too large a frame step, 401 no clip passed with
        /// no earlier code.
        /// </summary>
        public static int errorCode { get; private set; }

        /// <summary>
        /// Not reset in Awake, so it can still hold a message from an earlier run.
        /// </summary>
        public static string errorMsg { get; private set; }

        private bool debugForceQuality = false;

        private MediaQualityType forceQualityType = MediaQualityType.resFullHD;

        // do Editor work around
        bool forceEditorQuality = true;
        MediaQualityType forceEditorQualityType = MediaQualityType.resFullHD;

        void Awake()
        {
            errorCode = 0;
            videoTestFinished = false;

            testVideoFileDict = new Dictionary<MediaQualityType, VideoClip>();
            testVideoFileDict.Add(MediaQualityType.res4k, testClips[0]);
            testVideoFileDict.Add(MediaQualityType.res3k, testClips[1]);
            testVideoFileDict.Add(MediaQualityType.resFullHD, testClips[2]);
            testVideoFileDict.Add(MediaQualityType.resHD, testClips[3]);

            videoPlayErrorMark = false;
            player.errorReceived += Player_ErrorReceived;
            player.loopPointReached += (VideoPlayer source) => { };
            player.frameDropped += Player_FrameDropped;
        }

        /// <summary>
        /// forceTestCompat clears the stored value first, so the branch below always runs the clip
        /// test instead of keeping an old result.
        /// </summary>
        void Start()
        {
            if (forceTestCompat)
            {
                SetMaxVideoType(MediaQualityType.unset);
            }

            MediaQualityType current = DataContainer.instance.userSettingData.maxVideoType;
            if (current == MediaQualityType.unset)
            {
                Debug.Log("UserSettingData.data.maxVideoType is not set. Try to decide media source type.");
                // Each branch of PreDecideCap returns a fixed member other than unset, so with the
                // field values as initialized the coroutine is reached only when forceTestCompat
                // bypasses PreDecideCap.
                MediaQualityType testResult = forceTestCompat ? MediaQualityType.unset : PreDecideCap();

                if (testResult == MediaQualityType.unset)
                {
                    StartCoroutine(VideoTestIEnum());
                }
                else
                {
                    // preDecide get a result.
                    SetMaxVideoType(testResult);
                    videoTestFinished = true;
                }
            }
            else
            {
                // using user's decide.
                videoTestFinished = true;
            }

        }

        /// <summary>
        /// Checks, in this order, the debug override, the editor override, the high-quality VR
        /// flag, then the platform; the mobile and desktop branches return the same value.
        /// </summary>
        private MediaQualityType PreDecideCap()
        {
            // Debug option
            if (debugForceQuality)
            {
                return forceQualityType;
            }

            // editor side
            if (PlatformSpec.IsEditor() && forceEditorQuality)
            {
                return forceEditorQualityType;
            }

            if (VRSystem.VRSystemManager.isHighQuality)
            {
                return MediaQualityType.res4k;
            }

            // decide by device type.
            if (PlatformSpec.IsMobilePlatform())
            {
                // mobile pre decide
                return MediaQualityType.raw;
            } else
            {
                // PC/Mac/Linux
                return MediaQualityType.raw;
            }   
        }

        /// <summary>
        /// Only on a mobile screen smaller than 1300 pixels in both width and height does it change
        /// the result: any quality that compares below resFullHD is replaced by resFullHD. For
        /// example, a 720x1280 phone that passed res4k ends with resFullHD, while a 1440x2560 phone
        /// keeps res4k.
        /// </summary>
        private MediaQualityType PostDecideCap(MediaQualityType decideResult)
        {
            // Check Mobile Screen
            if ( PlatformSpec.IsMobilePlatform() && Screen.width < 1300 && Screen.height < 1300)
            {
                if (decideResult < MediaQualityType.resFullHD)
                {
                    Debug.Log("CheckVideoCompatScript.PostDecideCap() Screen Resolution is around 720p, max video cap will set to 1080p.");
                    return MediaQualityType.resFullHD;
                }
                else
                {
                    // pass
                    return decideResult;
                }
            } else
            {
                return decideResult;
            }
        }

        /// <summary>
        /// Besides storing the cap, it raises streamingQuality so it never compares below
        /// maxVideoType; a streamingQuality that already compares at or above the new cap is left
        /// as it is.
        /// </summary>
        private void SetMaxVideoType(MediaQualityType sourceType)
        {
            DataContainer.instance.userSettingData.maxVideoType = sourceType;

            if ( DataContainer.instance.userSettingData.streamingQuality < DataContainer.instance.userSettingData.maxVideoType )
            {
                DataContainer.instance.userSettingData.streamingQuality = DataContainer.instance.userSettingData.maxVideoType;
            }
        }

        private void Player_ErrorReceived(VideoPlayer vp, string msg)
        {
            errorCode = 403;
            videoPlayErrorMark = true;
            Debug.LogError("CheckVideoCompatScript test error received, " + "\r\nerror: " + msg);
            errorMsg = msg;
        }

        private void Player_FrameDropped(VideoPlayer vp)
        {
            errorCode = 402;
            videoPlayErrorMark = true;
            Debug.LogError("CheckVideoCompatScript test Frame Dropped");
        }

        /// <summary>
        /// Sleep prevention is switched on under this type's name at the start and off under the
        /// same name at the end, so both calls must stay paired on every path out of the loop.
        /// </summary>
        IEnumerator VideoTestIEnum()
        {
            // Prevent System Sleep
            AppManager.SetPreventSleep(true, typeof(CheckVideoCompatScript).Name);

            yield return new WaitForSeconds(0.5f);
            Debug.Log("CheckVideoCompatScript Test video compability starts! time=" + System.DateTime.Now.ToString("HH.mm.ss.fff") );

            foreach (var kvp in testVideoFileDict)
            {
                Debug.LogFormat("CheckVideoCompatScript Check {0} compatibility, time={1}", kvp.Key, System.DateTime.Now.ToString("HH.mm.ss.fff"));

                // Clips whose key compares below the device cap are skipped; for example, an
                // iPhone with 600 MB or less has cap resFullHD, so the clips for keys below
                // resFullHD are never played.
                if (GetMaxAvailableQuality() > kvp.Key)
                {
                    Debug.LogError("CheckVideoCompatScript video max GetMaxAvailableQuality doesn't meet. Continue to next.");
                    continue;
                }

                // A missing clip is only logged; the steps below still run with a null clip.
                if (kvp.Value == null)
                {
                    Debug.LogError("CheckVideoCompatScript video clip is null!!!!!");
                }


                player.source = VideoSource.VideoClip;

                yield return new WaitForSeconds(0.1f);
                Debug.Log("CheckVideoCompatScript Set Clip null");
                // Clearing the clip and waiting between steps gives the player time to release the
                // previous clip before the next one is assigned.
                player.clip = null;

                yield return new WaitForSeconds(0.1f);
                Debug.Log("CheckVideoCompatScript Set Clip");
                player.clip = kvp.Value;
                yield return null;
                yield return new WaitForSeconds(0.5f);

                bool finished = false;
                bool stopped = false;
                Debug.Log("CheckVideoCompatScript ready to prepare");
                player.Prepare();
                // Waits until the player is prepared or an error event arrives; if neither ever
                // happens, this loop never ends.
                while (!player.isPrepared && !videoPlayErrorMark)
                {
                    yield return null;
                }
                yield return null;

                Debug.Log("CheckVideoCompatScript ready to play");
                player.Play();
                yield return null;

                int lastFrame = 0;

                // A failure during preparation skips the playback loop, although Play has already
                // been called.
                if (videoPlayErrorMark)
                {
                    finished = true;
                }

                while (!finished)
                {
                    // The frame may advance by 0 to 7 frames per step. With lastFrame 10, frame 14
                    // passes and frame 19 fails; a frame lower than lastFrame also fails, and
                    // because lastFrame starts at 0, the first check fails if the player is
                    // already at frame 8 or later.
                    if ((player.frame - lastFrame >= 0) && (player.frame - lastFrame < 8))
                    {
                    }
                    else
                    {
                        Debug.LogError("CheckVideoCompatScript test Performance issue detected.");
                        errorCode = 402;
                        videoPlayErrorMark = true;
                    }

                    // This is checked before stopped is set below, so the loop runs once more
                    // after the end is reached.
                    if (stopped)
                    {
                        // should wait 1 loop let video player give out Frame Lagging error.
                        finished = true;
                    }

                    // When fewer than 8 frames remain, for example frame 292 of 300, the clip
                    // counts as played to the end.
                    if ((long)player.frameCount - player.frame < 8)
                    {
                        stopped = true;
                    }

                    lastFrame = (int)player.frame;

                    if (videoPlayErrorMark)
                    {
                        finished = true;
                    }

                    if (forceTestFail)
                    {
                        // set to fail at here.
                        videoPlayErrorMark = true;
                    }

                    yield return null;
                }
                yield return null;

                // A failed clip is stopped and its mark cleared so the next clip is judged on its
                // own; a passing clip is stored and ends the loop.
                if (videoPlayErrorMark)
                {
                    videoPlayErrorMark = false;
                    yield return null;
                    player.Stop();
                    yield return null;
                    yield return null;
                }
                else
                {
                    VideoTestSuccess(kvp.Key);
                    break;
                }
            }

            MediaQualityType currentType = DataContainer.instance.userSettingData.maxVideoType;
            // When no clip passed, resHD is used and errorCode is set to 401 only if no error code
            // was set earlier. With forceTestCompat nothing is stored, so this branch also runs
            // after a clip has passed.
            if (currentType == MediaQualityType.unset)
            {
                if (errorCode == 0)
                    errorCode = 401;
                Debug.LogError("CheckVideoCompatScript check video format error! can't decide which format is this. Will be using HD version.");
                VideoTestSuccess(MediaQualityType.resHD);
            }
            videoTestFinished = true;

            AppManager.SetPreventSleep(false, typeof(CheckVideoCompatScript).Name);
        }

        /// <summary>
        /// The tested result goes through PostDecideCap before it is stored. The player's clip is
        /// then cleared and its GameObject turned off whether or not anything was stored.
        /// </summary>
        private void VideoTestSuccess(MediaQualityType result)
        {
            Debug.LogFormat("CheckVideoCompatScript.VideoTestSuccess() {0} compatibility test success, time={1}", result, System.DateTime.Now.ToString("HH.mm.ss.fff"));

            result = PostDecideCap(result);
            Debug.LogFormat("CheckVideoCompatScript.VideoTestSuccess() Final Result: {0}, will use this.", result);

            // do not write down result if user is testing
            if (!forceTestCompat)
                SetMaxVideoType(result);
            player.clip = null;
            player.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only the iPhone player gets a memory-based cap: 600 MB or less gives resFullHD, 601 to
        /// 1200 MB gives res3k, and more gives raw. Every other platform gets raw.
        /// </summary>
        private MediaQualityType GetMaxAvailableQuality()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (SystemInfo.systemMemorySize <= 600) // this is in Mb
                {
                    return MediaQualityType.resFullHD;
                }
                else if (SystemInfo.systemMemorySize <= 1200)
                {
                    return MediaQualityType.res3k;
                }
                else
                {
                    return MediaQualityType.raw;
                }
            }
            return MediaQualityType.raw;
        }
    }
}
