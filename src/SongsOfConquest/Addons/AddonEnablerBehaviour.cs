/*
 * Shows or hides a list of scene objects according to addon ownership. After injection it
 * subscribes to the addon manager's change event and applies the current state at once. On each
 * change, the objects are enabled only if at least one listed addon is owned.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace SongsOfConquest.Addons
{
    public class AddonEnablerBehaviour : MonoBehaviour
    {
        [Inject] IAddonManager _addonManager;

        [Inject]
        private void Initialize()
        {
            // Subscribing before the first call means no later refresh is missed. The first call
            // sets the objects right away instead of waiting for a change.
            _addonManager.OnAddonChanged += HandleAddonChanged;
            HandleAddonChanged();
        }

        private void HandleAddonChanged()
        {
            // An empty _enableIfAnyIsOwned list makes Any return false, so every object is
            // disabled.
            var setActive = _enableIfAnyIsOwned.Any(addon => _addonManager.OwnsAddons(addon));

            foreach (var go in _objectsToEnable)
            {
                go.SetActive(setActive);
            }
        }

        private void OnDestroy()
        {
            // The field stays null if injection never ran, so there is nothing to unsubscribe.
            if (_addonManager != null)
            {
                _addonManager.OnAddonChanged -= HandleAddonChanged;
            }
        }

        #region Serialized Values

        public List<Addon> _enableIfAnyIsOwned = new List<Addon>();
        public List<GameObject> _objectsToEnable = new List<GameObject>();

        #endregion
    }
}
