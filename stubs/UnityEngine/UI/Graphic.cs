// Stand-in for the Unity engine (package com.unity.ugui): Graphic, MaskableGraphic, BaseMeshEffect.
// A dirty Graphic rebuilds its mesh between frames (or at Canvas.ForceUpdateCanvases / Rebuild): OnPopulateMesh, then ModifyMesh of every mesh effect on its GameObject.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, PreRender = 3 }

    public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public abstract class Graphic : UIBehaviour
    {
        static readonly HashSet<Graphic> s_Dirty = new HashSet<Graphic>();
        static Mesh s_Mesh;
        static readonly VertexHelper s_VertexHelper = new VertexHelper();

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        bool m_VertsDirty, m_MaterialDirty;

        protected static Mesh workerMesh { get { if (s_Mesh == null) s_Mesh = new Mesh { name = "Shared UI Mesh" }; return s_Mesh; } }

        public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual Material defaultMaterial { get { return null; } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// Empty here, so nothing is queued for layout, unlike Unity, which marks the graphic for a
        /// layout rebuild.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { if (!IsActive()) return; m_VertsDirty = true; MarkDirty(this); }
        public virtual void SetMaterialDirty() { if (!IsActive()) return; m_MaterialDirty = true; MarkDirty(this); }

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
        protected override void OnDisable() { s_Dirty.Remove(this); base.OnDisable(); }
        protected override void OnRectTransformDimensionsChange() { if (gameObject.activeInHierarchy) SetVerticesDirty(); }

        /// <summary>The stand-in rebuilds the geometry on PreRender whether or not it was marked dirty.</summary>
        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender) return;
            // The material flag is cleared without any material being applied, unlike Unity, whose
            // Rebuild also updates the material when it is dirty.
            m_VertsDirty = m_MaterialDirty = false;
            UpdateGeometry();
        }

        protected virtual void UpdateGeometry()
        {
            var vh = s_VertexHelper;
            vh.Clear();
            var rt = rectTransform;
            if (rt != null && rt.rect.width >= 0 && rt.rect.height >= 0) OnPopulateMesh(vh);
            foreach (var modifier in GetComponents<IMeshModifier>()) modifier.ModifyMesh(vh);
            // The filled shared mesh is never handed to a CanvasRenderer, unlike Unity, which sets
            // it as the renderer's mesh.
            vh.FillMesh(workerMesh);
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform.rect;
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        static void MarkDirty(Graphic g)
        {
            s_Dirty.Add(g);
            Host.onFrame -= RebuildDirty; Host.onFrame += RebuildDirty;
            Host.onReset -= s_Dirty.Clear; Host.onReset += s_Dirty.Clear;
        }

        /// <summary>Rebuilds every dirty, active Graphic (the frame loop calls this between frames).</summary>
        internal static void RebuildDirty()
        {
            var dirty = s_Dirty.ToArray();
            s_Dirty.Clear();
            foreach (var g in dirty)
            {
                if (g == null || !g.IsActive()) continue;
                try { g.Rebuild(CanvasUpdate.PreRender); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        Graphic m_Graphic;
        protected Graphic graphic { get { if (m_Graphic == null) m_Graphic = GetComponent<Graphic>(); return m_Graphic; } }

        protected override void OnEnable() { base.OnEnable(); if (graphic != null) graphic.SetVerticesDirty(); }
        protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); base.OnDisable(); }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
