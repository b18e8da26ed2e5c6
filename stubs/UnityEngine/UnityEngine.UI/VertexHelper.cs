// Stand-in for UnityEngine.UI.VertexHelper and UIVertex: the vertex and triangle lists a Graphic fills for its mesh.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Holds only position, normal, color and uv0; Unity's UIVertex also carries uv1 to uv3 and a
    /// tangent.
    /// </summary>
    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector4 uv0;

        public static UIVertex simpleVert = new UIVertex { normal = Vector3.back, color = new Color32(255, 255, 255, 255) };
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public int currentVertCount => m_Vertices.Count;
        public int currentIndexCount => m_Indices.Count;

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        public void AddVert(UIVertex v) => m_Vertices.Add(v);

        public void AddTriangle(int idx0, int idx1, int idx2) => m_Indices.AddRange(new[] { idx0, idx1, idx2 });

        // Four corners in order make two triangles: 0-1-2 and 2-3-0.
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = currentVertCount;
            for (int i = 0; i < 4; i++)
            {
                AddVert(verts[i]);
            }
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
    }
}
