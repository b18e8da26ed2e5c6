/*
 * A selection layer: a default Selectable, an interactable switch and whether the layer requires a
 * selectable; IUISelectionLayerStack pushes and pops these.
 */
using UnityEngine.UI;

namespace SongsOfConquest.Client.UI
{
    public interface IUISelectionLayer
    {
        UnityEngine.UI.Selectable DefaultSelectable { get; }
        bool Interactable { get; set; }
        bool RequiresSelectable { get; }
    }
}
