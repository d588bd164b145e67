/*
 * Pass-through processor: Initialize waits one frame and ignores the transform, and Update always
 * returns identity, so no rotation is applied.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera.GyroCamera
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// 无任何变换的相机处理器
    /// </summary>
    public class CameraProcessor_None : CameraProcessorBase
    {
        public override IEnumerator Initialize(Transform _refTransform)
        {
            yield return null;
        }

        public override Quaternion Update()
        {
            return Quaternion.identity;
        }
    }
}
