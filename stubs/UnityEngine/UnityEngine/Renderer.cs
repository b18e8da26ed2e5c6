// Stand-in for UnityEngine.Renderer and MeshRenderer: the switch, sorting, materials and property block of a drawn component (nothing is drawn).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private Material[] m_Materials = Array.Empty<Material>();
        private Material m_Instance;
        private readonly MaterialPropertyBlock m_Block = new MaterialPropertyBlock();

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = value ?? "Default";
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        // The first read gives this renderer its own copy of the shared material, as in Unity.
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared is null || ReferenceEquals(shared, m_Instance))
                {
                    return shared;
                }
                m_Instance = new Material(shared) { name = shared.name + " (Instance)" };
                sharedMaterial = m_Instance;
                return m_Instance;
            }
            set => sharedMaterial = value;
        }

        // The world box around the local bounds.
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                var world = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 e = local.extents;
                    world.Encapsulate(m.MultiplyPoint3x4(local.center
                        + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                }
                return world;
            }
        }

        internal virtual Bounds localBounds => default;

        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyFrom(m_Block);

        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_Block.CopyFrom(properties);
    }

    /// <summary>
    /// MeshRenderer adds nothing here, so its bounds keep the zero default localBounds and come out
    /// as a zero-size box at the transform's origin. In Unity they follow the mesh of the
    /// MeshFilter.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }
}
