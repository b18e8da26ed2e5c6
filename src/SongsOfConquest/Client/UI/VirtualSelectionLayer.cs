using UnityEngine;

namespace SongsOfConquest.Client.UI
{
    // This is a virtual/fake selection layer, useful for tracking state in more traditional classes that don't
    // normally allow dependencies to be injected.
    
    // Use sparingly.

    public class VirtualSelectionLayer : IUISelectionLayer
    {
        public UnityEngine.UI.Selectable DefaultSelectable { get; set; }

        public bool Interactable { get; set; }

        /// <summary>
        /// Always false, so the stack never forces a selection while this layer is on top.
        /// </summary>
        public virtual bool RequiresSelectable 
        { 
            get { return false; }
        }
    }
}
