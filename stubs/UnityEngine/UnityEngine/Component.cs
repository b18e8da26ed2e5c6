// Stand-in for UnityEngine.Component and Behaviour: parts attached to a GameObject, with lookups and the enabled switch.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        internal override bool IsAlive => !m_Destroyed && m_GameObject is not null;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;

        public override string name
        {
            get => m_GameObject?.name;
            set => m_GameObject.name = value;
        }

        public string tag
        {
            get => m_GameObject.tag;
            // Any string is stored here through the GameObject, whereas Unity throws for a tag
            // that is not defined in the project's tag list.
            set => m_GameObject.tag = value;
        }

        public bool CompareTag(string tag) => m_GameObject.tag == tag;

        public Component GetComponent(System.Type type) => m_GameObject.GetComponent(type);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>() => m_GameObject.GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => m_GameObject.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (this is MonoBehaviour b)
                {
                    Engine.EnabledChanged(b);
                }
            }
        }

        public bool isActiveAndEnabled => this is MonoBehaviour b
            ? b.m_EnableCalled
            : m_Enabled && IsAlive && m_GameObject.activeInHierarchy;
    }
}
