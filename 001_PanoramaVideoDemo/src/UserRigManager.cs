/*
 * Builds the user rig as one persistent singleton. Awake spawns the camera container chosen for
 * the head device, then an event system, then one controller prefab per hand. It then picks the
 * node that drives input: right hand, left hand, or head gaze. That choice is recomputed whenever
 * the VR system reports a node change or the user settings change. Only the matching controller is
 * left active, and gaze on a Unity camera behaviour is turned on only when no controller is in
 * use. Static accessors return the active camera, its behaviour, the rig position and the head
 * rotation, with neutral fallbacks when no rig exists.
 */
using GalvaRio.CustomInput;
using PanoramaVideoDemo.UserRig.VRCamera;
using PanoramaVideoDemo.UserRig.VRInput;
using PanoramaVideoDemo.VRSystem;
using UnityEngine;
using UnityEngine.XR;

namespace PanoramaVideoDemo
{
    public class UserRigManager : MonoBehaviour
    {
        /// <summary>
        /// Tag given to the spawned camera so that Unity treats it as Camera.main.
        /// </summary>
        public const string MAIN_CAMERA_TAG = "MainCamera";
        public const string NO_TAG = "Untagged";

        /// <summary>
        /// Set by the first rig to wake. Later copies destroy themselves, so this keeps referring
        /// to the surviving rig.
        /// </summary>
        public static UserRigManager instance { get; private set; }

        [SerializeField]
        private CameraDefineAsset cameraDefine;
        [SerializeField]
        private GameObject stubCamera;

        [SerializeField]
        private GameObject cameraAttachmentPrefab;

        [Space(10)]
        [SerializeField]
        private NodeControllerDefineAsset controllerDefine;

        [Space(10)]
        [SerializeField]
        private GameObject defaultEventSystemPrefab;


        /// <summary>
        /// Camera container built from cameraDefine. The static accessors and ShowVisualObjects use
        /// it without a null check, so they assume Awake has completed on the instance.
        /// </summary>
        private CameraContainer activeCameraInstance;

        private VRControllerInputCombinerBase rightHandControllerInstance;
        private VRControllerInputCombinerBase leftHandControllerInstance;
        /// <summary>
        /// Node currently driving input: RightHand, LeftHand, or Head for gaze. It is null until
        /// the first selection, so the first equality check never matches and controller activation
        /// always runs once.
        /// </summary>
        private XRNode? usedControllerNode;

        private void Awake()
        {
            // The first rig survives scene loads. Any later copy is destroyed and returns before
            // setup, so duplicate cameras, event systems and controllers are never spawned.
            if (instance == null)
            {
                DontDestroyOnLoad(gameObject);
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
                return;
            }

            // Cleared so that the node selection run by Awake_InitController is not skipped by its
            // equality check.
            usedControllerNode = null;

            Awake_InitCamera();
            Awake_InitEventSystem();
            Awake_InitController();
            // A settings change re-runs node selection; for example, turning enableController off
            // switches the rig to head gaze.
            DataContainer.instance.OnSettingChangedEvent += OnSettingChanged;
        }

        private void OnSettingChanged()
        {
            VRSystemManager_OnNodeChangedEvent();
        }

        private void Awake_InitCamera()
        {
            Debug.Log("UserRigManager.Awake_InitCamera(): Start Init Camera, " + VRSystemManager.xrHeadDevice);

            if (stubCamera != null)
            {
                // Removes the placeholder before the real camera is created, so the scene never
                // holds two main cameras.
                Destroy(stubCamera);
            }
            if (activeCameraInstance != null)
            {
                Destroy(activeCameraInstance.gameObject);
            }
            stubCamera = null;

            //Init camera according to setting
            activeCameraInstance = Instantiate(cameraDefine.GetCameraContainerPrefab(VRSystemManager.xrHeadDevice), transform, false);

            Camera sourceCamera = activeCameraInstance.GetCamera();
            sourceCamera.gameObject.tag = MAIN_CAMERA_TAG;             //Enable audio listener of the main camera
            // Resets the camera's local transform so that it starts at the rig origin.
            sourceCamera.transform.localScale = Vector3.one;
            sourceCamera.transform.localPosition = Vector3.zero;
            activeCameraInstance.transform.localPosition = Vector3.zero;

            //Init Camera Reticle
            if (cameraAttachmentPrefab != null)
            {
                // Parented to the head tracker transform so that the reticle moves with it.
                GameObject reticleInstance = Instantiate(cameraAttachmentPrefab, activeCameraInstance.GetHeadTrackerTransform(), false);
                reticleInstance.transform.localScale = Vector3.one;
                reticleInstance.transform.localPosition = Vector3.zero;
            }
        }

        private void Awake_InitEventSystem()
        {
            Instantiate(defaultEventSystemPrefab, transform, false);
        }

        private void Awake_InitController()
        {
            // Either hand may end up null when no prefab is defined for that hand with the current
            // controller device and XR system.
            rightHandControllerInstance = Awake_InitController_Hand(XRNode.RightHand);
            leftHandControllerInstance = Awake_InitController_Hand(XRNode.LeftHand);

            // Selects the active node right away, then again on every node change event from the
            // VR system manager.
            VRSystemManager_OnNodeChangedEvent();
            VRSystemManager.onNodeChangedEvent += VRSystemManager_OnNodeChangedEvent;
        }

        private VRControllerInputCombinerBase Awake_InitController_Hand(XRNode targetNode)
        {
            // Looks up the prefab by hand, controller device type and XR system. A null result
            // leaves that hand without a controller.
            GameObject targetControllerPrefab = controllerDefine.GetControllerPrefab(targetNode, VRSystemManager.xrControllerDevice, VRSystemManager.xrSystem);
            GameObject controllerInstance = null;
            VRControllerInputCombinerBase controllerCombiner = null;
            if (targetControllerPrefab != null)
            {
                Debug.Log("UserRigManager.Awake_InitController_Hand(): Start Init Controller, " + VRSystemManager.xrControllerDevice);
                controllerInstance = Instantiate(targetControllerPrefab, transform, false);
                controllerCombiner = controllerInstance.GetComponent<VRControllerInputCombinerBase>();
                // The prefab must carry a VRControllerInputCombinerBase, since the component is
                // used here without a null check.
                controllerCombiner.SetControllerNode(targetNode);
            }

            return controllerCombiner;
        }

        private void VRSystemManager_OnNodeChangedEvent()
        {
            //Find valid hand controller
            XRNode validateNode = XRNode.Head;

            if (DataContainer.instance.userSettingData.enableController)
            {
                if (VRSystemManager.IsControllerAvailable(XRNode.RightHand))
                {
                    validateNode = XRNode.RightHand;
                }
                else if (VRSystemManager.IsControllerAvailable(XRNode.LeftHand))
                {
                    validateNode = XRNode.LeftHand;
                }
                else
                {
                    validateNode = XRNode.Head;
                }
            }
            else
            {
                validateNode = XRNode.Head;
            }

            // Repeated events that arrive at the same node do nothing; for example, a second event
            // while RightHand is still available returns here.
            if (usedControllerNode == validateNode)
            {
                return;
            }
            usedControllerNode = validateNode;

            Debug.Log("UserRigManager.VRSystemManager_OnNodeChangedEvent() controller node changed, node=" + usedControllerNode);

            //Disable redundent controller
            if (leftHandControllerInstance != null)
            {
                // Each hand is active only while it is the chosen node, so choosing Head disables
                // both hands.
                leftHandControllerInstance.gameObject.SetActive(usedControllerNode == XRNode.LeftHand);
            }
            if (rightHandControllerInstance != null)
            {
                rightHandControllerInstance.gameObject.SetActive(usedControllerNode == XRNode.RightHand);
            }

            //Force Gaze for traditional VR mode without controller
            if (activeCameraInstance != null)
            {
                // Gaze is switched only for UnityCameraBehaviour. Other camera behaviours keep
                // their own gaze state.
                if (activeCameraInstance.GetCustomBehaviour() is UnityCameraBehaviour)
                {
                    ((UnityCameraBehaviour)(activeCameraInstance.GetCustomBehaviour())).SetGazeActive(usedControllerNode == XRNode.Head);
                }
            }
        }

        private void Start()
        {
        }

        /// <summary>
        /// Shows or hides only the chosen hand's controller, plus the camera's visual elements.
        /// When Head is chosen, only the camera part changes.
        /// </summary>
        public void ShowVisualObjects(bool shouldShow)
        {
            //hide controller
            if (usedControllerNode == XRNode.LeftHand)
            {
                if (leftHandControllerInstance != null)
                {
                    leftHandControllerInstance.SetShowController(shouldShow);
                }
            }
            else if (usedControllerNode == XRNode.RightHand)
            {
                if (rightHandControllerInstance != null)
                {
                    rightHandControllerInstance.SetShowController(shouldShow);
                }
            }
            //hide cameraAttachment
            activeCameraInstance.GetCustomBehaviour().SetVisualElementVisible(shouldShow);
        }

        /// <summary>
        /// Forwards the stereo flag to the camera behaviour's stereo content mode switch.
        /// </summary>
        public void SetEnableStereoCamera(bool isStereo)
        {
            activeCameraInstance.GetCustomBehaviour().SwitchStereoContentMode(isStereo);
        }

        /// <summary>
        /// Returns null when no rig exists. Otherwise it returns the camera held by the container.
        /// </summary>
        public static Camera GetActiveCamera()
        {
            if (instance == null)
            {
                return null;
            }
            return instance.activeCameraInstance.GetCamera();
        }

        public static CustomMainCameraBehaviour GetActiveCameraBehaviour()
        {
            if (instance == null)
            {
                return null;
            }
            return instance.activeCameraInstance.GetCustomBehaviour();
        }

        /// <summary>
        /// Returns the rig root position as the user's center, or zero when no rig exists.
        /// </summary>
        public static Vector3 GetUserCenterPosition()
        {
            if (instance == null)
            {
                return Vector3.zero;
            }
            return instance.transform.position;
        }

        /// <summary>
        /// With XR enabled, the head's local rotation comes from input tracking, even when no rig
        /// exists. Otherwise it returns the head tracker transform's world rotation, or identity
        /// when there is no rig.
        /// </summary>
        public static Quaternion GetActiveCameraQuaternion()
        {
            if (XRSettings.enabled)
            {
                return InputTracking.GetLocalRotation(XRNode.Head);
            }

            if (instance == null)
            {
                return Quaternion.identity;
            }
            return instance.activeCameraInstance.GetHeadTrackerTransform().rotation;
        }

        /// <summary>
        /// Uses the same sources as GetActiveCameraQuaternion but returns Euler angles in degrees,
        /// with zero as the fallback when there is no rig.
        /// </summary>
        public static Vector3 GetActiveCameraRotation()
        {
            if (XRSettings.enabled)
            {
                return InputTracking.GetLocalRotation(XRNode.Head).eulerAngles;
            }

            if (instance == null)
            {
                return Vector3.zero;
            }
            return instance.activeCameraInstance.GetHeadTrackerTransform().eulerAngles;
        }
    }
}
