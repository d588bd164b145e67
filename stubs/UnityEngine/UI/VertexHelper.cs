// Stand-in for the Unity engine (package com.unity.ugui): UIVertex and VertexHelper, holding real vertex and index lists.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;
        public Vector4 uv1;
        public Vector4 uv2;
        public Vector4 uv3;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero, normal = Vector3.back, tangent = new Vector4(1f, 0f, 0f, -1f),
            color = new Color32(255, 255, 255, 255), uv0 = Vector4.zero, uv1 = Vector4.zero, uv2 = Vector4.zero, uv3 = Vector4.zero
        };
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper : IDisposable
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();
        readonly List<Color32> m_Colors = new List<Color32>();
        readonly List<Vector4> m_Uv0 = new List<Vector4>(), m_Uv1 = new List<Vector4>(), m_Uv2 = new List<Vector4>(), m_Uv3 = new List<Vector4>();
        readonly List<Vector3> m_Normals = new List<Vector3>();
        readonly List<Vector4> m_Tangents = new List<Vector4>();
        readonly List<int> m_Indices = new List<int>();

        public VertexHelper() { }

        public void Clear()
        {
            m_Positions.Clear(); m_Colors.Clear(); m_Uv0.Clear(); m_Uv1.Clear(); m_Uv2.Clear(); m_Uv3.Clear();
            m_Normals.Clear(); m_Tangents.Clear(); m_Indices.Clear();
        }
        public void Dispose() { Clear(); }

        public int currentVertCount { get { return m_Positions.Count; } }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex.position = m_Positions[i]; vertex.color = m_Colors[i];
            vertex.uv0 = m_Uv0[i]; vertex.uv1 = m_Uv1[i]; vertex.uv2 = m_Uv2[i]; vertex.uv3 = m_Uv3[i];
            vertex.normal = m_Normals[i]; vertex.tangent = m_Tangents[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            m_Positions[i] = vertex.position; m_Colors[i] = vertex.color;
            m_Uv0[i] = vertex.uv0; m_Uv1[i] = vertex.uv1; m_Uv2[i] = vertex.uv2; m_Uv3[i] = vertex.uv3;
            m_Normals[i] = vertex.normal; m_Tangents[i] = vertex.tangent;
        }

        public void FillMesh(Mesh mesh)
        {
            // Unity clears the mesh before this check, so an oversized helper leaves the mesh
            // empty there. This stub throws first, so the mesh keeps its old data.
            if (m_Positions.Count >= 65000) throw new ArgumentException("Mesh can not have more than 65000 vertices");
            mesh.Clear();
            mesh.vertices = m_Positions.ToArray();
            mesh.colors32 = m_Colors.ToArray();
            // Only uv0 and uv1 reach the mesh here, cut to their x and y. uv2 and uv3 are dropped.
            // Unity sets all four channels with their full Vector4 values.
            mesh.uv = m_Uv0.Select(v => (Vector2)v).ToArray();
            mesh.uv2 = m_Uv1.Select(v => (Vector2)v).ToArray();
            mesh.normals = m_Normals.ToArray();
            mesh.tangents = m_Tangents.ToArray();
            mesh.triangles = m_Indices.ToArray();
            mesh.RecalculateBounds();
        }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector4 uv2, Vector4 uv3, Vector3 normal, Vector4 tangent)
        {
            m_Positions.Add(position); m_Colors.Add(color);
            m_Uv0.Add(uv0); m_Uv1.Add(uv1); m_Uv2.Add(uv2); m_Uv3.Add(uv3);
            m_Normals.Add(normal); m_Tangents.Add(tangent);
        }
        public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector3 normal, Vector4 tangent) { AddVert(position, color, uv0, uv1, Vector4.zero, Vector4.zero, normal, tangent); }
        public void AddVert(Vector3 position, Color32 color, Vector4 uv0) { AddVert(position, color, uv0, Vector4.zero, UIVertex.simpleVert.normal, UIVertex.simpleVert.tangent); }

        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
    }
}
