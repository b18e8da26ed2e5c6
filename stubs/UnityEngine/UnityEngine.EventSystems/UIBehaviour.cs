// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of UI components, with overridable lifecycle methods.
namespace UnityEngine.EventSystems
{
    // The engine stand-in sends messages only to methods declared in script types, so these run when a
    // script subclass overrides them and calls base; the UI stand-ins keep no state that depends on them.
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
