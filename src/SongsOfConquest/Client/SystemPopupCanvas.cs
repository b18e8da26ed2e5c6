/*
 * Shows or hides the popup canvas by toggling its GameObject, and starts hidden from Awake.
 */
using UnityEngine;

namespace SongsOfConquest.Client
{
    public class SystemPopupCanvas : MonoBehaviour, ISystemPopupCanvas
    {
        private void Awake()
        {
            Hide();
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
