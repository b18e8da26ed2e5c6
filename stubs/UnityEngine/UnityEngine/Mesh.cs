// Stand-in for UnityEngine.Mesh and SkinnedMeshRenderer: a mesh's blend shapes and the weights a skinned renderer gives them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        // Imported meshes are not here, so a mesh has no blend shapes.
        public int blendShapeCount => 0;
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
