/*
 * Tells the nearest parent UITextMeshDropdown about the list row it sits on, on both OnEnable and
 * Start. The dropdown overwrites any entry already stored for that index, so a repeat report only
 * refreshes it.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace SongsOfConquest.Client.UI
{
    public class DropDownItemReporter : MonoBehaviour
    {
        [SerializeField]
        private UITransform _transform;
        
        private UITextMeshDropdown _cachedDropdown;

        private bool TryGetDropDown(out UITextMeshDropdown dropdown)
        {
            if (_cachedDropdown == null)
                _cachedDropdown = GetComponentInParent<UITextMeshDropdown>();

            dropdown = _cachedDropdown;
            return dropdown != null;
        }

        void OnEnable()
        {
            TryReport();
        }

        void Start()
        {
            TryReport();
        }

        void TryReport()
        {
            // Sibling 0 maps to -1, which the dropdown ignores, and sibling 1 maps to option 0.
            if (TryGetDropDown(out var dropdown))
                dropdown.HandleDropdownItemAdded(transform.GetSiblingIndex() - 1, _transform);
        }
    }
}
