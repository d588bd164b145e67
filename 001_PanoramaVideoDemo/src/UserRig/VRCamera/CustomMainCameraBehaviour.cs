/*
 * Abstract base for the main camera component, which needs a Camera on the same GameObject. Awake
 * caches that Camera, calls InitCamera with no setter, and subscribes ToggleVRFocus to the app
 * focus event and Reorientation to the VR reorientation event. OnDestroy removes both
 * subscriptions again. Start destroys the external screen camera when
 * VRSystemManager.useExternalScreen is off. Subclasses must implement focus toggling, eye-property
 * copying and stereo mode switching, and may override the empty virtual hooks. A subclass that
 * overrides Awake, Start or OnDestroy must call the base version, or the subscriptions will not be
 * added and removed in pairs.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera
{
    using System;
    using PanoramaVideoDemo.VRSystem;
    using UnityEngine;
    using UnityEngine.XR;

    [RequireComponent(typeof(Camera))]
    public abstract class CustomMainCameraBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Backing field for mainCam. It is filled in Awake, and also lazily by the getter, so
        /// reads made before Awake still find the Camera.
        /// </summary>
        private Camera m_MainCam;
        [SerializeField]
        protected Camera leftCam;
        [SerializeField]
        protected Camera rightCam;
        [SerializeField]
        protected Camera externalScreenCam;
        [Header("Debug CustomMainCameraBehaviour")]
        [SerializeField]
        protected bool showDebugLine;
        [SerializeField]
        protected LineRenderer mainCamDebugLine;

        /// <summary>
        /// Returns the Camera on this GameObject. RequireComponent ensures there is one to find.
        /// </summary>
        protected Camera mainCam
        {
            get
            {
                if (this.m_MainCam == null)
                {
                    this.m_MainCam = base.GetComponent<Camera>();
                }
                return this.m_MainCam;
            }
        }

        /// <summary>
        /// Raised only through OnStereoPropertyChanged, so subclasses fire it after changing stereo
        /// settings.
        /// </summary>
        public event Action stereoPropertyChanged;

        /// <summary>
        /// 切换VR视角
        /// </summary>
        /// <param name="enable"></param>
        protected abstract void ToggleVRFocus(bool enable);
        /// <summary>
        /// 设定某相机（通常为场景相机），按本相机作为Base的情况来同步位置和角度
        /// </summary>
        /// <param name="targetCam"></param>
        /// <param name="node">须分辨使用哪个眼部输入作为目标</param>
        public abstract void SetEyePropertyToTargetCam(Camera targetCam, XRNode node);
        /// <summary>
        /// 切换2D/3D相机模式
        /// </summary>
        /// <param name="isStereoContent"></param>
        public abstract void SwitchStereoContentMode(bool isStereoContent);

        protected virtual void Awake()
        {
            this.m_MainCam = base.GetComponent<Camera>();
            // 初始化相机
            InitCamera();

            // Both handlers go onto static events, so they outlive this instance unless OnDestroy
            // removes them. Reorientation is virtual, so the event calls the subclass override.
            AppManager.onAppFocusEvent += this.ToggleVRFocus;
            VRSystemManager.onVRReorientationTriggerEvent += Reorientation;

            // 相机Debug线
            if (this.mainCamDebugLine != null)
            {
                // The debug line's visibility follows the serialized flag once, at Awake. Changing
                // showDebugLine later has no effect.
                this.mainCamDebugLine.enabled = this.showDebugLine;
            }
        }

        protected virtual void Start()
        {
            // 若没有启用额外屏幕渲染模式，将外部相机销毁
            if (!VRSystemManager.useExternalScreen
                && this.externalScreenCam != null)
            {
                // Destroy takes effect at the end of the frame. Clearing the field right away
                // makes later null checks treat the camera as gone.
                UnityEngine.Object.Destroy(this.externalScreenCam.gameObject);
                this.externalScreenCam = null;
            }
        }

        protected virtual void OnDestroy()
        {
            AppManager.onAppFocusEvent -= this.ToggleVRFocus;
            VRSystemManager.onVRReorientationTriggerEvent -= Reorientation;
        }

        /// <summary>
        /// 初始化相机
        /// </summary>
        /// <param name="mainCamParamSetter">设置主相机参数的委托</param>
        public virtual void InitCamera(Action<Camera> mainCamParamSetter = null)
        {
            // Awake passes no setter, so in the base class this call changes nothing. Overrides,
            // or callers that pass a setter, configure the camera.
            if (mainCamParamSetter != null)
            {
                mainCamParamSetter(this.mainCam);
            }
        }

        /// <summary>
        /// 瞬间切换看向动画内容正面方向
        /// </summary>
        public virtual void LookAtCenterForward()
        {
        }

        /// <summary>
        /// 重置视野正前方
        /// </summary>
        public virtual void Reorientation()
        {
        }

        /// <summary>
        /// 设定相机内可见物体是否可见
        /// </summary>
        /// <param name="shouldVisible"></param>
        public virtual void SetVisualElementVisible(bool shouldVisible)
        {
        }

        protected void OnStereoPropertyChanged()
        {
            // The null check covers the case with no subscribers, where invoking the event would
            // throw.
            if (this.stereoPropertyChanged != null)
            {
                this.stereoPropertyChanged();
            }
        }

        /// <summary>
        /// 设定相机的FOV
        /// </summary>
        /// <param name="targetFOV"></param>
        public virtual void SetCameraFOV(int targetFOV)
        {
            // The int is widened to float. Camera.fieldOfView is the vertical angle in degrees.
            this.mainCam.fieldOfView = targetFOV;
        }


    }
}
