/*
 * Adds accept and decline buttons as children in Awake and starts hidden. AcceptEULA shows the
 * popup and hands out a new Async<bool>. A click hides the popup and completes the latest Async
 * with true for accept or false for decline. A click before any AcceptEULA call completes nothing.
 */
using Fennelia.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace SongsOfConquest.Client
{
    /// <summary>
    /// The EULA popup's view: accept and decline buttons, shown until one of them is clicked.
    /// </summary>
    public class EULAPopup : MonoBehaviour, IEULAPopup
    {
        /// <summary>
        /// Replaced on each AcceptEULA call, so a click completes only the Async from the most
        /// recent call.
        /// </summary>
        private Async<bool> _async;

        private void Awake()
        {
            AddButton("AcceptButton", true);
            AddButton("DeclineButton", false);
            gameObject.SetActive(false);
        }

        private void AddButton(string childName, bool accepted)
        {
            var child = new GameObject(childName);
            child.transform.SetParent(transform, false);
            child.AddComponent<Button>().onClick.AddListener(() => Answer(accepted));
        }

        public Async<bool> AcceptEULA()
        {
            gameObject.SetActive(true);
            _async = new Async<bool>();
            return _async;
        }

        private void Answer(bool accepted)
        {
            gameObject.SetActive(false);
            _async?.Complete(accepted);
        }
    }
}
