/*
 * Starts the sound event named by soundKey on this object each time it is enabled and stops it
 * when it is disabled.
 */
using Fennelia.Sound;
using UnityEngine;

namespace SongsOfConquest.Client.Audio
{
    public class AmbienceAudioBehavior : MonoBehaviour
    {
        public string soundKey = "";
        
        private IEventController _eventController;

        private void OnEnable()
        {
            //play the sound associtated with this object
            _eventController = SoundManager.Instance.PostEvent(soundKey, gameObject);
        }

        private void OnDisable()
        {
            // _eventController stays null until the first OnEnable, so the null check lets a
            // disable with no posted event pass quietly.
            _eventController?.Stop();
        }
    }
}
