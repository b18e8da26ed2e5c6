using System;
using Fennelia.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace SongsOfConquest.Client
{
    /// <summary>
    /// The click-catching layer behind the system popup: a button over the screen that reports
    /// clicks outside the popup. It hides at once.
    /// </summary>
    public class SystemPopupBlocker : MonoBehaviour, ISystemPopupBlocker
    {
        public Action OnBlockerClicked { get; set; }

        private void Awake()
        {
            gameObject.AddComponent<Button>().onClick.AddListener(() => OnBlockerClicked?.Invoke());
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public Async Hide()
        {
            gameObject.SetActive(false);
            return Async.MakePrecompleted();
        }
    }
}
