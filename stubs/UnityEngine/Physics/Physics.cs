// Stand-in for the Unity engine: Physics raycasts (hit only Host.gazeTarget), colliders, LayerMask.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal }

    [Serializable]
    public struct LayerMask
    {
        int m_Mask;
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        static bool Hit(Ray ray, float maxDistance, int layerMask, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var c = Host.gazeTarget;
            if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) return false;
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            var p = c.transform.position;
            float d = Vector3.Distance(ray.origin, p);
            if (d > maxDistance) return false;
            // The point is the collider's position, the distance is measured straight to it and
            // the normal points back along the ray; Unity instead intersects the ray with the
            // collider's shape.
            hit = new RaycastHit { m_Collider = c, point = p, distance = d, normal = -ray.direction };
            return true;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Hit(ray, maxDistance, layerMask, out var h) ? new[] { h } : new RaycastHit[0];
    }
}
