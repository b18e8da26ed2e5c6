// Stand-in for UnityEngine.LineRenderer: the points, widths and colours of a line (nothing is drawn).
using System;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        [SerializeField] private bool m_UseWorldSpace = true;
        [SerializeField] private float m_StartWidth = 1f;
        [SerializeField] private float m_EndWidth = 1f;
        [SerializeField] private float m_WidthMultiplier = 1f;
        [SerializeField] private Gradient m_Gradient = new Gradient();

        public bool useWorldSpace
        {
            get => m_UseWorldSpace;
            set => m_UseWorldSpace = value;
        }

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError($"LineRenderer.SetPosition index {index} out of bounds (positionCount {m_Positions.Length})");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index) => m_Positions[index];

        public float startWidth
        {
            get => m_StartWidth;
            set => m_StartWidth = value;
        }

        public float endWidth
        {
            get => m_EndWidth;
            set => m_EndWidth = value;
        }

        public float widthMultiplier
        {
            get => m_WidthMultiplier;
            set => m_WidthMultiplier = value;
        }

        // The start and end colours are the ends of the colour gradient.
        public Gradient colorGradient
        {
            get
            {
                var copy = new Gradient();
                copy.SetKeys((GradientColorKey[])m_Gradient.colorKeys.Clone(), (GradientAlphaKey[])m_Gradient.alphaKeys.Clone());
                return copy;
            }
            set => m_Gradient.SetKeys((GradientColorKey[])value.colorKeys.Clone(), (GradientAlphaKey[])value.alphaKeys.Clone());
        }

        public Color startColor
        {
            get => m_Gradient.Evaluate(0f);
            set => SetEnds(value, endColor);
        }

        public Color endColor
        {
            get => m_Gradient.Evaluate(1f);
            set => SetEnds(startColor, value);
        }

        private void SetEnds(Color start, Color end) => m_Gradient.SetKeys(
            new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) },
            new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
    }
}
