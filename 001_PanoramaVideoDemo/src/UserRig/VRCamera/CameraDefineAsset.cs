/*
 * ScriptableObject that pairs head device types with camera container prefabs by list position.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera
{
    using System.Collections.Generic;
    using PanoramaVideoDemo.VRSystem;
    using UnityEngine;

    [CreateAssetMenu(fileName = "DefaultCameraDefineAsset", menuName = "Player360/CameraDefine")]
    public class CameraDefineAsset : ScriptableObject
    {
        [SerializeField]
        private List<XRHeadDeviceType> headDeviceList;
        [SerializeField]
        private List<CameraContainer> cameraContainerList;

        /// <summary>
        /// 获取头显对应的相机容器（无对应时，取第一个）
        /// </summary>
        public CameraContainer GetCameraContainerPrefab(XRHeadDeviceType headDevice)
        {
            // The two lists match by index; an unlisted device gets the first prefab, e.g. with
            // [Cardboard, OculusGo], HTCVive makes IndexOf return -1 and cameraContainerList[0] is
            // used.
            var index = this.headDeviceList.IndexOf(headDevice);
            return this.cameraContainerList[index >= 0 ? index : 0];
        }
    }
}
