using Fennelia.Utilities;
using UnityEngine;

namespace Fennelia.Sound
{
    public interface ISoundManager
    {
        float GetMasterVolume();

        void SetMasterVolume(float volume);

        /// <summary>
        /// The category selects the master, music or SFX volume.
        /// </summary>
        float GetCategoryVolume(WWiseSoundCategory category);

        void SetCategoryVolume(WWiseSoundCategory category, float volume);

        /// <summary>
        /// Sets a custom RTPC value. You should probably only use this for testing and debugging.
        /// </summary>
        void SetRTPCValue(string key, float rtpcValue);

        /// <summary>
        /// Overload that scopes the RTPC value to a single game object instead of setting it
        /// globally.
        /// </summary>
        void SetRTPCValue(string key, float rtpcValue, GameObject gameObject);

        /// <summary>
        /// Posts an audio event to the sound manager.
        /// </summary>
        IEventController PostEvent(string key, GameObject gameObject);

        /// <summary>
        /// Overload with no game object to attach the event to.
        /// </summary>
        IEventController PostEvent(string key);

        /// <summary>
        /// Posts the event at a world position rather than on a game object.
        /// </summary>
        IEventController PostEvent(string key, Vector3 position);

        /// <summary>
        /// Wwise switches are set per game object, while states (SetState) are global.
        /// </summary>
        void SetSwitch(string groupKey, string switchValue, GameObject gameObject);

        void SetState(string key, string value);

        void StopAll();

        /// <summary>
        /// Plays the Unity clip when one is available and otherwise posts the named Wwise event
        /// instead.
        /// </summary>
        void TryPlayUnityClipOrPostEvent(Async<AudioClip> loader, string eventKey);
        void TryPlayUnityClipOrPostEvent(AudioClip clip, string eventKey);

        /// <summary>
        /// Positional variants of the clip-or-event fallback.
        /// </summary>
        void TryPlayUnityClipOrPostEvent(Async<AudioClip> loader, string eventKey, Vector3 position);
        void TryPlayUnityClipOrPostEvent(AudioClip clip, string eventKey, Vector3 position);
    }
}
