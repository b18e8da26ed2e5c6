/*
 * Hands its search input field to the nearest parent UITextMeshDropdown on OnEnable and Start. The
 * dropdown then makes the field interactable, subscribes its filter to the field's changes and
 * focuses it shortly after.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace SongsOfConquest.Client.UI
{
    public class DropDownSearchReporter : MonoBehaviour
    {
        [SerializeField]
        private UITextMeshInputField _inputField;
        
        private UITextMeshDropdown _cachedDropdown;

        /// <summary>
        /// The parent lookup is repeated only while no dropdown has been found.
        /// </summary>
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
            if (TryGetDropDown(out var dropdown))
                dropdown.HandleSearchInputFieldAdded(_inputField);
        }
    }
}
