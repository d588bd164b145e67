namespace PanoramaVideoDemo.VRSystem
{
    /// <summary>
    /// VR backend of the app. Serialized by index in NodeControllerDefineAsset, so new values go last.
    /// </summary>
    public enum XRSystemType
    {
        NoneVR,
        SimpleGyroMono,
        GoogleVR,
        Oculus,
        OpenVR,
        PicoVR,
    }

    /// <summary>
    /// Head device of the backend; selects the camera container prefab of CameraDefineAsset.
    /// </summary>
    public enum XRHeadDeviceType
    {
        None,
        SimpleGyroCam,
        Cardboard,
        Daydream,
        GearVR,
        OculusGo,
        OculusQuest,
        OculusRift,
        HTCVive,
        PicoHead,
        Unknown,
    }

    public enum XRControllerDeviceType
    {
        None,
        OculusGoController,
        OculusQuestController,
        GearVRController,
        OculusTouch,
        SteamVRGenericController,
        PicoController,
    }

    /// <summary>
    /// Told by VRSystemManager after the stereo (VR) view has been switched on or off.
    /// </summary>
    public interface IStereoModeChangedListener
    {
        void OnStereoModeChanged(bool isStereo);
    }
}
