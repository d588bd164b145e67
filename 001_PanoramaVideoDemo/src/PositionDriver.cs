using UnityEngine;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.MediaInteractive;

namespace PanoramaVideoDemo
{
    [ExecuteInEditMode]
    public class PositionDriver : MonoBehaviour
    {
        public Transform targetTransform;
        public Vector2 sphereCoord;//basically x&y 
        public float distance = 0;

        private void Awake()
        {
            targetTransform = GetComponent<Transform>();
        }

        // Use this for initialization
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            //这东西其实会计算垂直H+水平V 两倍的trig_theta. 耦合多一份
            targetTransform.localPosition = MIManager.CalculatePosition(sphereCoord.x,sphereCoord.y,distance);
        }
    }
}// end namespace
