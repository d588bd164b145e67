/*
 * Asset that maps an XR system type and controller type to controller display objects. Each group
 * pairs nodeList and nodeObjectList by index. GetControllerPrefab takes the first group matching
 * both types and returns the object for the requested node. It falls back to the group's first
 * object, and returns null when no group matches or the group's object list is empty.
 */
namespace PanoramaVideoDemo.UserRig.VRInput
{
    using System.Collections.Generic;
    using System.Linq;
    using PanoramaVideoDemo.VRSystem;
    using UnityEngine;
    using UnityEngine.XR;

    [CreateAssetMenu(fileName = "DefaultNodeControllerAsset", menuName = "Player360/NodeController")]
    public class NodeControllerDefineAsset : ScriptableObject
    {
        [System.Serializable]
        public class NodeControllerGroup
        {
            [SerializeField]
            public XRSystemType xrSystemType;
            [SerializeField]
            public XRControllerDeviceType controllerType;
            /// <summary>
            /// Parallel to nodeObjectList. nodeObjectList must be at least as long, or a matched
            /// node indexes past its end.
            /// </summary>
            [SerializeField]
            public List<XRNode> nodeList;
            [SerializeField]
            public List<GameObject> nodeObjectList;

            /// <summary>
            /// 获取控制源对应的显示对象（无对应时，取第一个获取到的对象）
            /// </summary>
            /// <param name="targetNode"></param>
            /// <returns></returns>
            public GameObject GetNodeObject(XRNode targetNode)
            {
                if (this.nodeList.Contains(targetNode))
                {
                    // IndexOf returns the first occurrence, so a duplicate node later in the list
                    // is never used.
                    var index = this.nodeList.IndexOf(targetNode);
                    return this.nodeObjectList[index];
                }
                else
                {
                    if (this.nodeObjectList.Count > 0)
                    {
                        return this.nodeObjectList[0];
                    }
                    return null;
                }
            }
        }

        [SerializeField]
        private List<NodeControllerGroup> controllerGroupList;

        /// <summary>
        /// 获取输入源对应的控制器外观
        /// </summary>
        /// <param name="targetNode"></param>
        /// <returns></returns>
        public GameObject GetControllerPrefab(XRNode targetNode, XRControllerDeviceType controllerType, XRSystemType systemType)
        {
            // Returns null when no group matches. Otherwise Find takes the first matching group,
            // so later duplicates are ignored.
            if (!this.controllerGroupList.Any(x => x.controllerType == controllerType && x.xrSystemType == systemType))
            {
                return null;
            }

            return this.controllerGroupList.Find(x => x.controllerType == controllerType && x.xrSystemType == systemType).GetNodeObject(targetNode);
        }
    }
}
