// Stand-in for UnityEngine.Rendering.SortingGroup: one sorting layer and order for a renderer subtree (src/ only imports this namespace).
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_SortingOrder;

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = value ?? "Default";
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }
    }
}
