// Stand-in for UnityEngine.LayerMask: a 32-bit set of layers and the names of Unity's built-in layers.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // The layers every Unity project has, then the project's own user layers (from 8) that src/ names.
        private static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Selected" };

        [SerializeField] private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);

    }
}
