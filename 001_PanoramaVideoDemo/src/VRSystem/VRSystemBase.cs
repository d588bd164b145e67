/*
 * Defines the shared behaviour of every VR backend. Initialize calls the subclass's
 * Initialize_RuntimeInfo to build vrRuntimeInfo, which the rest of the class reads. Update must be
 * called repeatedly by the owner; it polls focus and raises vrFocusChangedEvent only when focus
 * changes. Subclasses raise reorientation and node-change events through the protected trigger
 * methods. They tailor controller detection by overriding GetControllerNameKeyword.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.XR;

namespace PanoramaVideoDemo.VRSystem
{
    public abstract class VRSystemBase
    {
        /// <summary>
        /// XR nodes whose changes matter to listeners. VRSystemSimpleGyro empties it.
        /// </summary>
        protected HashSet<XRNode> m_DetectNodeChange;

        /// <summary>
        /// Starts false, so the first Update on a focused app raises vrFocusChangedEvent(true).
        /// </summary>
        protected bool appInputFocus;

        protected VRSystemBase()
        {
            m_DetectNodeChange = new HashSet<XRNode>()
            {
                XRNode.Head, XRNode.RightHand, XRNode.LeftHand, XRNode.CenterEye
            };
        }

        public virtual HashSet<XRNode> detectNodeChange
        {
            get { return m_DetectNodeChange; }
        }

        public AppVRRuntimeInfo vrRuntimeInfo { get; protected set; }

        public event Action reOrientationEvent;
        public event Action<bool> vrFocusChangedEvent;
        public event Action nodeChangedEvent;

        public virtual void Initialize()
        {
            // The override must assign vrRuntimeInfo, since the log line below dereferences it.
            Initialize_RuntimeInfo();

            Debug.LogFormat("VRSystemBase.Initialize(): RuntimeInfo: {0}", vrRuntimeInfo.ToString());
        }

        protected abstract void Initialize_RuntimeInfo();

        /// <summary>
        /// Is VR device plugged and used or not
        /// </summary>
        /// <param name="nodeType"> UnityEngine.XR.XRNode</param>
        public virtual bool IsControllerConnected(XRNode nodeType)
        {
            // If the controller type is None, the device cannot use controllers at all, so no
            // joystick lookup is done.
            if (vrRuntimeInfo.xrController == XRControllerDeviceType.None)
            {
                //VR设备根本不支持使用手柄
                return false;
            }

            var joystickNames = Input.GetJoystickNames();
            string[] controllerKeywords = GetControllerNameKeyword(nodeType);

            //Linq search all model element satisfy the condition
            if (joystickNames.Any((x) =>
            {
                // A joystick name counts only if it contains every keyword. For example, the
                // Oculus Touch left hand needs both "Oculus Touch" and "Left" in the name.
                foreach (var controllerKeyword in controllerKeywords)
                {
                    if (!x.Contains(controllerKeyword))
                    {
                        return false;
                    }
                }

                return true;
            }))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// controller string to verify
        /// </summary>
        protected virtual string[] GetControllerNameKeyword(XRNode nodeType)
        {
            return new string[] { string.Empty };
        }

        public virtual void Update()
        {
            Update_AppFocusState();
        }

        protected void Update_AppFocusState()
        {
            // HasVRFocus is read a second time for the stored value, so an override should return
            // the same answer within one call.
            if (HasVRFocus() != appInputFocus)
            {
                appInputFocus = HasVRFocus();
                TriggerFocusChanged(appInputFocus);
            }
        }

        protected virtual bool HasVRFocus()
        {
            return Application.isFocused;
        }

        protected void TriggerReOrientation()
        {
            // The null check skips raising the event when nobody has subscribed.
            if (reOrientationEvent != null)
            {
                reOrientationEvent();
            }
        }

        protected void TriggerFocusChanged(bool isFocus)
        {
            if (vrFocusChangedEvent != null)
            {
                vrFocusChangedEvent(isFocus);
            }
        }

        protected void TriggerNodeChangedEvent()
        {
            if (nodeChangedEvent != null)
            {
                nodeChangedEvent();
            }
        }

        /// <summary>
        /// Only the Google VR backend overrides this. Every other backend leaves the stereo state
        /// alone.
        /// </summary>
        public virtual void SwitchStereoView(bool enableStereo)
        {
            //other VR device no need to change
        }
    }
}
