/*
 * Relays EventSystem select, deselect, submit and cancel events on its GameObject to C# events.
 * The proxy passes itself as the sender, so subscribers such as AutoScrollToSelected can find the
 * source object. Only one proxy can exist per GameObject, so every owner that looks it up shares
 * the same instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SongsOfConquest.Client.UI
{
    [DisallowMultipleComponent]
    public class UISelectionProxy : MonoBehaviour, ISelectHandler, IDeselectHandler, ISubmitHandler, ICancelHandler
    {
        public delegate void CallbackHandler(UISelectionProxy proxy, BaseEventData eventData);

        public event CallbackHandler OnSelect;
        public event CallbackHandler OnDeselect;
        public event CallbackHandler OnSubmit;
        public event CallbackHandler OnCancel;

        /// <summary>
        /// Drops every subscriber of all four events at once, including subscribers that belong to
        /// other components.
        /// </summary>
        public void ClearCallbacks()
        {
            OnSelect = null;
            OnDeselect = null;
            OnSubmit = null;
            OnCancel = null;
        }

        /// <summary>
        /// The interface methods are implemented explicitly because the events use the same names
        /// as these methods.
        /// </summary>
        void ISelectHandler.OnSelect(BaseEventData eventData)
        {
            OnSelect?.Invoke(this, eventData);
        }

        void IDeselectHandler.OnDeselect(BaseEventData eventData)
        {
            OnDeselect?.Invoke(this, eventData);
        }

        void ISubmitHandler.OnSubmit(BaseEventData eventData)
        {
            OnSubmit?.Invoke(this, eventData);
        }

        void ICancelHandler.OnCancel(BaseEventData eventData)
        {
            OnCancel?.Invoke(this, eventData);
        }
    }
}
