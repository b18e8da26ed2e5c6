/*
 * Extension helpers that apply Unity UI navigation settings to the Selectable exposed by an
 * IUISelectableHolder. Each method replaces the whole Navigation struct, so fields not set here
 * are reset. FocusOn selects that Selectable through the EventSystem.
 */
using UnityEngine.UI;

namespace SongsOfConquest.Client.UI
{
    public static class IUISelectableHolderExtensions
    {
        public static void SetNavigation(this IUISelectableHolder holder, Navigation navigation)
        {
            holder.GetSelectable().navigation = navigation;
        }
        
        public static void SetNavigationNone(this IUISelectableHolder holder)
        {
            // Mode None removes every automatic and explicit navigation link from this control.
            holder.GetSelectable().navigation = new Navigation { mode = Navigation.Mode.None };
        }
        
        public static void FocusOn(this IUISelectableHolder holder)
        {
            holder.GetSelectable().Select();
        }

        /// <summary>
        /// Uses explicit mode, so the up and down neighbours are fixed and left and right stay
        /// empty. A null neighbour yields a null target, so nothing is reached in that direction.
        /// </summary>
        public static void SetVerticalNavigation(this IUISelectableHolder holder, IUISelectableHolder up, IUISelectableHolder down, bool wrapAround = false)
        {
            var navigation = new Navigation
            {
                mode = Navigation.Mode.Explicit,
                wrapAround = wrapAround,
                selectOnUp = up?.GetSelectable(),
                selectOnDown = down?.GetSelectable()
            };
            
            holder.GetSelectable().navigation = navigation;
        }
        
        /// <summary>
        /// This is the horizontal counterpart; any up and down links set earlier are cleared
        /// because the whole struct is replaced.
        /// </summary>
        public static void SetHorizontalNavigation(this IUISelectableHolder holder, IUISelectableHolder left, IUISelectableHolder right, bool wrapAround = false)
        {
            var navigation = new Navigation
            {
                mode = Navigation.Mode.Explicit,
                wrapAround = wrapAround,
                selectOnLeft = left?.GetSelectable(),
                selectOnRight = right?.GetSelectable()
            };
            
            holder.GetSelectable().navigation = navigation;
        }
    }

}
