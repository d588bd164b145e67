/*
 * Holds the headset state for the whole app as static state, set up once when the class is first
 * used: the static constructor creates the Google VR backend, hooks Unity's node tracking events
 * and picks the starting stereo flag. Node add, track and removal events keep xrNodeList at one
 * entry per node type and raise the node events, and IsControllerAvailable reads that list.
 * RefreshVRView and SwitchVRView set the stereo flag from user settings or a toggle, then tell the
 * backend and every registered listener, one frame later when AppManager.instance exists. The
 * runtime-info properties all read from the backend, so they rely on the constructor having run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;
using PanoramaVideoDemo.Service;
using GalvaRio;

namespace PanoramaVideoDemo.VRSystem
{
    public static class VRSystemManager
    {
        /// <summary>
        /// Used only in the editor when the view is togglable; since it is const false, editor
        /// sessions start in mono view.
        /// </summary>
        private const bool debugIsStereoOn = false;

        /// <summary>
        /// Backend for the headset; assigned once in InitRuntimeInfo and read by every property and
        /// method below.
        /// </summary>
        private static VRSystemBase vrSystem;

        /// <summary>
        /// Receivers of stereo changes; StereoModeChange removes entries that are null, compare
        /// equal to null, or throw.
        /// </summary>
        private static List<IStereoModeChangedListener> stereoChangedListenerList;

        #region VRSetting Properties

        public static bool isVRTogglable
        {
            get { return vrSystem.vrRuntimeInfo.xrTogglable; }
        }

        public static bool isHighQuality
        {
            get { return vrSystem.vrRuntimeInfo.xrHighQuality; }
        }

        public static int suggestQualityLevel
        {
            get { return vrSystem.vrRuntimeInfo.graphicQualityLevel; }
        }

        public static bool useExternalScreen
        {
            get { return vrSystem.vrRuntimeInfo.extraScreen; }
        }

        public static XRSystemType xrSystem
        {
            get { return vrSystem.vrRuntimeInfo.xrSystem; }
        }

        public static XRHeadDeviceType xrHeadDevice
        {
            get { return vrSystem.vrRuntimeInfo.xrHeadDevice; }
        }

        public static XRControllerDeviceType xrControllerDevice
        {
            get { return vrSystem.vrRuntimeInfo.xrController; }
        }

        /// <summary>
        /// Last known state per node type, with at most one entry per type because SetXRNodeList
        /// replaces older entries. Only types in the backend's detectNodeChange set reach it, and
        /// it starts empty and changes only through the node events.
        /// </summary>
        public static List<XRNodeState> xrNodeList { get; private set; }
        #endregion

        #region VR Event
        /// <summary>
        /// Forwarded from the backend's reOrientationEvent, which is subscribed in InitRuntimeInfo.
        /// </summary>
        public static event Action onVRReorientationTriggerEvent; // being called when VR reoriented

        /// <summary>
        /// Carries the node type and whether it now counts as present: the tracked flag on add,
        /// true on tracking acquired, and false on removal or tracking loss.
        /// </summary>
        public static event Action<XRNode, bool> onVRNodeExistChangedEvent;
        /// <summary>
        /// Raised after every accepted node change and after every SwitchVRView call, each time
        /// after the node log has been printed again.
        /// </summary>
        public static event Action onNodeChangedEvent;
        #endregion


        /// <summary>
        /// Stays false until InitSetStereoView or a switch sets it. When the view is not togglable,
        /// only InitSetStereoView writes it, so later switches keep that value.
        /// </summary>
        public static bool stereoViewEnabled { get; private set; }

        /// <summary>
        /// Order matters: the lists are created first because the handlers hooked in
        /// InitRuntimeInfo write to xrNodeList, and InitSetStereoView reads the runtime info of the
        /// backend that InitRuntimeInfo creates.
        /// </summary>
        static VRSystemManager()
        {
            Debug.Log("VRSystemManager static ctor called. VRSystemManager will be initialized");
            xrNodeList = new List<XRNodeState>();
            stereoChangedListenerList = new List<IStereoModeChangedListener>();

            InitRuntimeInfo();
            InitSetStereoView();
            PrintBasicStatus();
            PrintCurrentNodeStatus();
        }

        private static void InitRuntimeInfo()
        {
            // Only the Google VR backend is created, so every runtime-info property reflects it.
            vrSystem = new VRSystemGoogleVR();            

            XRDevice.SetTrackingSpaceType(TrackingSpaceType.Stationary);
            InputTracking.disablePositionalTracking = false;

            // XRNodeState relative events
            InputTracking.nodeAdded += OnXRNodeAdded;
            // These subscriptions are never removed here. trackingLost goes to the removal
            // handler, so losing tracking drops the node from xrNodeList instead of keeping it as
            // untracked.
            InputTracking.nodeRemoved += OnXRNodeRemoved;
            InputTracking.trackingAcquired += OnXRNodeTracked;
            InputTracking.trackingLost += OnXRNodeRemoved;

            // send Initialize call to vr device
            vrSystem.Initialize();

            // receive VR event and dispatch it to global event
            vrSystem.reOrientationEvent += () =>
            {
                Debug.Log("VRSystemManager onVRReorientationTriggerEvent triggered.");
                if (onVRReorientationTriggerEvent != null)
                {
                    onVRReorientationTriggerEvent();
                }
            };
            // Focus changes reach the app only when AppManager.instance exists; any that arrive
            // before it exists are dropped.
            vrSystem.vrFocusChangedEvent += (isFocused) =>
            {
                if(AppManager.instance != null)
                {
                    AppManager.instance.FireAppFocusChangeEvent(isFocused);
                }
            };
            // Backend node changes take the same path as Unity's events: the node log is printed
            // and onNodeChangedEvent is raised.
            vrSystem.nodeChangedEvent += OnNodeChanged;
        }

        /// <summary>
        /// Non-togglable runtimes take the backend's default and keep it. Togglable ones start in
        /// mono: outside the editor the flag keeps its default false, and in the editor it takes
        /// debugIsStereoOn. RefreshVRView applies the user's setting later.
        /// </summary>
        private static void InitSetStereoView()
        {
            if (isVRTogglable == false)
            {
                stereoViewEnabled = vrSystem.vrRuntimeInfo.xrDefaultEnable;
            } else
            {
                // this is a workaround, to make sure stereo is disable in the first WebView screen
                // so that the inside web page will not mislead
                if (Application.isEditor)
                {
                    stereoViewEnabled = debugIsStereoOn;
                }
            }
        }

        private static void PrintBasicStatus()
        {
            //------------------------------
            // Print current VR Runtim info
            //------------------------------
            var logDict = new Dictionary<string, string> {
                { "XRSettings.enabled", XRSettings.enabled.ToString() },
                { "XRDevice.model", XRDevice.model.ToString() }        
            };
            LogService.PrintDictLog("VRSystemManager.PrintBasicStatus(): Here are the infos", logDict);
        }

        /// <summary>
        /// Logs the joystick names and one entry per cached node. For example, a tracked head node
        /// at index 0 becomes key "Node0" with value "Head tracked" followed by its id.
        /// </summary>
        private static void PrintCurrentNodeStatus()
        {
            //------------------------------
            // Print Current Node Status
            //------------------------------
            var logDict = new Dictionary<string, string>()
            {
                { "Input.GetJoystickNames()", Input.GetJoystickNames().EnumerableToString(true) },
                { "InputTracking.GetNodeStates() Count", xrNodeList.Count.ToString() }
            };

            int nodeIndex = 0;
            foreach (var nodeState in xrNodeList)
            {
                logDict.Add(
                    string.Format("Node{0}", nodeIndex),
                    string.Format("{0} {1} {2}", nodeState.nodeType, nodeState.tracked ? "tracked" : "untracked", nodeState.uniqueID));
                nodeIndex++;
            }

            LogService.PrintDictLog("VRSystemManager.PrintCurrentNodeStatus(): Node Updated, here are the nodes:", logDict);
        }

        /// <summary>
        /// For a backend that is not Unity-XR-based, only the backend's answer counts. Otherwise
        /// the node must also be cached in xrNodeList and marked tracked, so a connected controller
        /// whose tracking event never arrived reports false.
        /// </summary>
        public static bool IsControllerAvailable(XRNode nodeType)
        {
            if(vrSystem.vrRuntimeInfo.unityVRSystem == false)
            {
                return vrSystem.IsControllerConnected(nodeType);
            } else
            {
                // xrNodeList will be populated via event, so unless Event system or XRNode system not available
                // unknown node UniID might not be detected
                return vrSystem.IsControllerConnected(nodeType)
                       && xrNodeList.Exists(x => x.nodeType == nodeType)
                       && (xrNodeList.Find(x => x.nodeType == nodeType).tracked);
            }

        }

        /// <summary>
        /// Returns a name only on Windows with a Rift or Vive headset; every other platform or
        /// headset gets an empty string.
        /// </summary>
        public static string GetAudioOutputDevice()
        {
            if (PlatformSpec.IsWindows())
            {
                if (xrHeadDevice == XRHeadDeviceType.OculusRift)
                {
                    return "Rift Audio";
                }
                else if (xrHeadDevice == XRHeadDeviceType.HTCVive)
                {
                    return "HTC VIVE USB Audio";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Only prints the cached list again; it does not query InputTracking.
        /// </summary>
        public static void RefreshNodes()
        {
            PrintCurrentNodeStatus();
        }

        #region XRNodeState Event

        /// <summary>
        /// Ignores node types the backend does not watch. It stores the state first, then logs and
        /// raises onNodeChangedEvent, and only after that raises onVRNodeExistChangedEvent.
        /// </summary>
        private static void OnXRNodeAdded(XRNodeState newNodeState)
        {
            if (!vrSystem.detectNodeChange.Contains(newNodeState.nodeType))
            {
                return;
            }

            Debug.LogFormat("VRSystemManager.OnXRNodeAdded() New node added, type={0}", newNodeState.nodeType);
            SetXRNodeList(newNodeState, true);
            OnNodeChanged();

            if (onVRNodeExistChangedEvent != null)
            {
                onVRNodeExistChangedEvent(newNodeState.nodeType, newNodeState.tracked);
            }
        }

        /// <summary>
        /// Serves both nodeRemoved and trackingLost: drops every cached entry of the type and
        /// reports the node as absent.
        /// </summary>
        private static void OnXRNodeRemoved(XRNodeState oldNodeState)
        {
            if (!vrSystem.detectNodeChange.Contains(oldNodeState.nodeType))
            {
                return;
            }

            Debug.LogFormat("VRSystemManager.OnXRNodeRemoved() node removed, type={0}", oldNodeState.nodeType);
            SetXRNodeList(oldNodeState, false);
            OnNodeChanged();

            if (onVRNodeExistChangedEvent != null)
            {
                onVRNodeExistChangedEvent(oldNodeState.nodeType, false);
            }
        }

        /// <summary>
        /// Replaces any cached entry of this type with the new state and reports the node as
        /// present, whatever its tracked flag says.
        /// </summary>
        private static void OnXRNodeTracked(XRNodeState newNodeState)
        {
            if (!vrSystem.detectNodeChange.Contains(newNodeState.nodeType))
            {
                return;
            }

            Debug.LogFormat("VRSystemManager.OnXRNodeTracked() node tracked, type={0}", newNodeState.nodeType);
            SetXRNodeList(newNodeState, true);
            OnNodeChanged();

            if (onVRNodeExistChangedEvent != null)
            {
                onVRNodeExistChangedEvent(newNodeState.nodeType, true);
            }

        }

        private static void OnXRNodeLost(XRNodeState nodeState)
        {
            if (!vrSystem.detectNodeChange.Contains(nodeState.nodeType))
            {
                return;
            }

            Debug.LogFormat("VRSystemManager.OnXRNodeLost() node track lost, type={0}", nodeState.nodeType);
            SetXRNodeList(nodeState, true);
            OnNodeChanged();

            if (onVRNodeExistChangedEvent != null)
            {
                onVRNodeExistChangedEvent(nodeState.nodeType, false);
            }
        }

        private static void OnNodeChanged()
        {
            Debug.Log("VRSystemManager.OnNodeChanged() node change called");
            RefreshNodes();

            if (onNodeChangedEvent != null)
            {
                onNodeChangedEvent();
            }

        }
        #endregion



        /// <summary>
        /// With exist true, the old entry of the type is removed and the new state appended. For
        /// example, [Head, LeftHand] becomes [Head, LeftHand with the new state] when LeftHand is
        /// tracked again. With exist false, all entries of the type are removed.
        /// </summary>
        private static void SetXRNodeList(XRNodeState newState, bool exist)
        {
            if(exist)
            {
                if(xrNodeList.Exists(state => state.nodeType == newState.nodeType))
                {
                    xrNodeList.RemoveAll(state => state.nodeType == newState.nodeType);
                }
                xrNodeList.Add(newState);
            }
            else
            {
                xrNodeList.RemoveAll(state => state.nodeType == newState.nodeType);
            }
        }

        /// <summary>
        /// The listener is told the current state at once, so it needs no separate query. Adding
        /// the same listener twice stores it twice, and it is then notified twice.
        /// </summary>
        public static void AddStereoModeChangeListener(IStereoModeChangedListener listener)
        {
            stereoChangedListenerList.Add(listener);
            listener.OnStereoModeChanged(stereoViewEnabled);
        }

        /// <summary>
        /// On togglable runtimes this takes the user's start setting once it is loaded. If the
        /// setting is not loaded yet, it subscribes WaitForSettingChange and still switches now
        /// with the current flag, so a second switch follows when settings load.
        /// </summary>
        public static void RefreshVRView()
        {
            if(isVRTogglable)
            {
                // want to make sure DataContainer.instance.userSettingData.vrModeEnableAtStart is correct
                if(DataContainer.instance.userSettingData.hubValueInited)
                {
                    stereoViewEnabled = DataContainer.instance.userSettingData.vrModeEnableAtStart;
                } else
                {
                    DataContainer.instance.OnSettingChangedEvent += WaitForSettingChange;
                }
            }

            SwitchVRView(stereoViewEnabled);
        }

        /// <summary>
        /// Runs on each setting change until hubValueInited is true, then unsubscribes itself
        /// before switching, so it acts only once.
        /// </summary>
        static void WaitForSettingChange()
        {
            if(DataContainer.instance.userSettingData.hubValueInited == false)
            {
                return;
            }

            DataContainer.instance.OnSettingChangedEvent -= WaitForSettingChange;
            bool newVR = DataContainer.instance.userSettingData.vrModeEnableAtStart;
            SwitchVRView(newVR);
        }

        /// <summary>
        /// Toggles the view; on non-togglable runtimes the flag stays as it is and only the
        /// notifications run again.
        /// </summary>
        public static void SwitchVRView()
        {
            SwitchVRView(!stereoViewEnabled);
        }

        /// <summary>
        /// Handed to NavigationManager as the override back action while stereo is on, and removed
        /// again when switching to mono.
        /// </summary>
        private static void DisableStereoView()
        {
            SwitchVRView(false);
        }

        /// <summary>
        ///  Switch stereo/mono View, will tigger other related component,
        ///  like canvas camera and child UI component's state.
        ///  DO not call it when stereoViewEnabled is false from the startup of app. 
        /// </summary>
        /// <param name="enableVR">if set to <c>true</c> [enable stereo]. Set it to false to switch to mono view.
        /// Set it to true for stereo view. </param>
        private static void SwitchVRView(bool enableVR)
        {
            Debug.LogFormat("VRSystemManager try SwitchVRView to {0}", enableVR);

            // Non-togglable runtimes keep their flag, so the backend and the listeners receive
            // stereoViewEnabled, which need not equal enableVR.
            if(isVRTogglable)
            {
                stereoViewEnabled = enableVR;
            }
            else
            {
                Debug.LogFormat("VRSystemManager isVRTogglable is false, so SwitchVRView is {0}", stereoViewEnabled);
            }

            // With AppManager present, the backend switch and the listener calls wait one frame in
            // a coroutine. Without it, the listeners are called at once and the backend's
            // SwitchStereoView is not called.
            if (AppManager.instance != null)
            {
                AppManager.instance.StartCoroutine(StereoModeChangeDelay(stereoViewEnabled));
            }
            else
            {
                StereoModeChange(stereoViewEnabled);
            }

            if(isVRTogglable)
            {
                if (enableVR)
                {
                    NavigationManager.SetOverrideBackAction(DisableStereoView);
                }
                else
                {
                    NavigationManager.UnsetOverrideBackAction(DisableStereoView);
                }
            }

            // Runs on every switch, even when the flag did not change.
            OnNodeChanged();
        }
        
       
        /// <summary>
        /// Only delegates to the backend's Update.
        /// </summary>
        public static void Update()
        {
            vrSystem.Update();
        }

        /// <summary>
        /// Waits one frame, then switches the backend before notifying the listeners, so listeners
        /// see the backend already switched.
        /// </summary>
        static IEnumerator StereoModeChangeDelay(bool enable)
        {
            yield return null;

            vrSystem.SwitchStereoView(enable);

            StereoModeChange(enable);
        }

        /// <summary>
        /// Dead listeners are collected first and removed after the loop, because removing them
        /// inside the foreach would throw. A listener counts as dead when it is null, equals null
        /// as destroyed Unity objects do, or throws from its callback; the exception is swallowed,
        /// and that listener is not called again.
        /// </summary>
        static void StereoModeChange(bool enable)
        {
            var deadList = new List<IStereoModeChangedListener>();
            foreach (var listener in stereoChangedListenerList)
            {
                if (listener != null && !listener.Equals(null))
                {
                    try
                    {
                        listener.OnStereoModeChanged(enable);
                    }
                    catch
                    {
                        deadList.Add(listener);
                    }
                }
                else
                {
                    deadList.Add(listener);
                }
            }

            foreach (var deadListener in deadList)
            {
                stereoChangedListenerList.Remove(deadListener);
            }

            deadList.Clear();
        }
    }
}
