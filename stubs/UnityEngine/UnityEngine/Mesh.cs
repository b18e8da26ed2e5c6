// Stand-in for UnityEngine.Mesh and SkinnedMeshRenderer: a mesh's blend shapes and the weights a skinned renderer gives them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private readonly List<string> m_BlendShapes = new List<string>();

        public int blendShapeCount => m_BlendShapes.Count;

        // Made in code, as imported meshes are not here: a frame of a new name adds a shape; the vertex deltas are not kept (nothing is drawn).
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (!m_BlendShapes.Contains(shapeName))
            {
                m_BlendShapes.Add(shapeName);
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh m_Mesh;
        private readonly Dictionary<int, float> m_Weights = new Dictionary<int, float>();

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }

        // An index outside the mesh's shapes is ignored, as in Unity.
        public void SetBlendShapeWeight(int index, float value)
        {
            if (m_Mesh != null && index >= 0 && index < m_Mesh.blendShapeCount)
            {
                m_Weights[index] = value;
            }
        }

        public float GetBlendShapeWeight(int index) => m_Weights.TryGetValue(index, out float w) ? w : 0f;
    }
}
