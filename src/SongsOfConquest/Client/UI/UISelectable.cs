/*
 * A Selectable that exposes submit, cancel, select and deselect as plain Action fields, and
 * returns itself as the holder's Selectable. onSelect receives true on selection and false on
 * deselection. Each callback runs after the base Selectable has handled the event.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SongsOfConquest.Client.UI
{
    public sealed class UISelectable
        : Selectable, ISubmitHandler, ICancelHandler, IUISelectableHolder
    {
        public Action onSubmit;
        public Action onCancel;
        public Action<bool> onSelect;

        public void OnSubmit(BaseEventData eventData) => onSubmit.SafeInvoke();
        public void OnCancel(BaseEventData eventData) => onCancel.SafeInvoke();
        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            
            onSelect.SafeInvoke(true);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);

            onSelect.SafeInvoke(false);
        }

        public Selectable GetSelectable() => this;
    }
}
