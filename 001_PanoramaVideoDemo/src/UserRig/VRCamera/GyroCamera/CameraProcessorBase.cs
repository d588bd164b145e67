/*
 * Contract for gyro camera processors: Initialize runs as a coroutine with the reference
 * transform, then Update returns each frame's rotation.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera.GyroCamera
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// 陀螺仪相机的变换处理器
    /// </summary>
    public abstract class CameraProcessorBase
    {
        protected Transform rawGyroRefTransform;

        public abstract IEnumerator Initialize(Transform _refTransform);

        public abstract Quaternion Update();
    }
}
