// Stand-in for UnityEngine.SpriteRenderer: the sprite, tint, flips and size that a sprite would be drawn with.
namespace UnityEngine
{
    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2
    }

    public sealed class SpriteRenderer : Renderer
    {
        private static Material s_DefaultMaterial;

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;
        [SerializeField] private bool m_FlipY;
        [SerializeField] private SpriteDrawMode m_DrawMode;
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public SpriteRenderer()
        {
            s_DefaultMaterial ??= new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
            sharedMaterial = s_DefaultMaterial;
        }

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public bool flipX
        {
            get => m_FlipX;
            set => m_FlipX = value;
        }

        public bool flipY
        {
            get => m_FlipY;
            set => m_FlipY = value;
        }

        public SpriteDrawMode drawMode
        {
            get => m_DrawMode;
            set => m_DrawMode = value;
        }

        // In Simple mode the size is the sprite's; the other modes keep the size that was set.
        public Vector2 size
        {
            get => m_DrawMode == SpriteDrawMode.Simple && m_Sprite != null ? (Vector2)m_Sprite.bounds.size : m_Size;
            set => m_Size = value;
        }

        // Centred by the sprite's pivot, mirrored by the flips.
        internal override Bounds localBounds
        {
            get
            {
                if (m_Sprite == null)
                {
                    return default;
                }
                Vector2 s = size;
                Vector2 c = Vector2.Scale(new Vector2(0.5f, 0.5f) - m_Sprite.pivot / m_Sprite.rect.size, s);
                return new Bounds(new Vector3(m_FlipX ? -c.x : c.x, m_FlipY ? -c.y : c.y, 0f), new Vector3(s.x, s.y, 0f));
            }
        }
    }
}
