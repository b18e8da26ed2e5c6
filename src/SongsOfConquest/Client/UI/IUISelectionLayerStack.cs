/*
 * Keeps a stack of IUISelectionLayer objects: layers are registered or unregistered, pushed and
 * popped, and checked for presence on the stack, while OnSelect receives a Selectable. Pop and
 * TryPop both take the layer, but only TryPop returns a bool.
 */
using System;
using UnityEngine.UI;

namespace SongsOfConquest.Client.UI
{
    public interface IUISelectionLayerStack
    {
        void Register(IUISelectionLayer layer);
        void Unregister(IUISelectionLayer layer);

        void Push(IUISelectionLayer layer);
        void Pop(IUISelectionLayer layer);
        bool TryPop(IUISelectionLayer layer);

        bool IsLayerOnStack(IUISelectionLayer layer);

        Action<Selectable> OnSelect { get; set; }
    }
}
