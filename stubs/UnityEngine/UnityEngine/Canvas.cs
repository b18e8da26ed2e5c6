// Stand-in for UnityEngine.Canvas and CanvasGroup: where a UI tree is placed on the screen, and the group settings for alpha and input.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    /// <summary>
    /// Unlike Unity's Canvas, this stub has no planeDistance, pixelPerfect or overrideSorting.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set => m_ReferencePixelsPerUnit = value; }

        public float scaleFactor
        {
            get => m_ScaleFactor;
            set => m_ScaleFactor = Mathf.Max(0.0001f, value);
        }

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null;

        public Canvas rootCanvas
        {
            get
            {
                Canvas[] canvases = GetComponentsInParent<Canvas>(true);
                return canvases[canvases.Length - 1];
            }
        }

        private bool FollowsScreen => m_RenderMode == RenderMode.ScreenSpaceOverlay
            || (m_RenderMode == RenderMode.ScreenSpaceCamera && m_Camera == null);

        // The screen area it covers: the whole screen, or its camera's part of it.
        public Rect pixelRect => FollowsScreen || m_Camera == null
            ? new Rect(0f, 0f, Screen.width, Screen.height)
            : m_Camera.pixelRect;

        // As Unity does for a screen-overlay root canvas: its rect covers the screen, so world units are screen pixels.
        internal void DriveRootRect()
        {
            if (!FollowsScreen || !isRootCanvas || !(transform is RectTransform rt))
            {
                return;
            }
            Vector2 size = new Vector2(Screen.width, Screen.height);
            if (rt.anchorMin != Vector2.zero || rt.anchorMax != Vector2.zero || rt.pivot != new Vector2(0.5f, 0.5f))
            {
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.zero;
                rt.pivot = new Vector2(0.5f, 0.5f);
            }
            if (rt.sizeDelta != size / m_ScaleFactor || rt.localScale != Vector3.one * m_ScaleFactor)
            {
                rt.sizeDelta = size / m_ScaleFactor;
                rt.localScale = Vector3.one * m_ScaleFactor;
            }
            if (rt.localPosition != (Vector3)(size * 0.5f) || rt.localRotation != Quaternion.identity)
            {
                rt.localPosition = size * 0.5f;
                rt.localRotation = Quaternion.identity;
            }
        }
    }

    /// <summary>
    /// Unlike Unity's CanvasGroup, this stub has no IsRaycastLocationValid.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }
    }
}
