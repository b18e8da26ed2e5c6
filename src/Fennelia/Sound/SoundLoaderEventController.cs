/*
 * Plays a custom-loaded clip through a given AudioSource behind the IEventController interface.
 * Loading starts in the constructor. When the clip arrives it is played, and the GameObject of the
 * source is scheduled for destruction after the clip length, after which the state properties
 * report it as finished.
 */
using Fennelia.Utilities;
using UnityEngine;

namespace Fennelia.Sound
{
    public class SoundLoaderEventController : IEventController
    {
        private readonly ICustomSoundLoader _soundLoader;
        private readonly AudioSource _audioSource;
        private bool _isMarkedDisposed;
        
        public SoundLoaderEventController(ICustomSoundLoader soundLoader, AudioSource audioSource)
        {
            _soundLoader = soundLoader;
            _audioSource = audioSource;
            
            soundLoader.Load(HandleSoundLoaded);
        }


        private void HandleSoundLoaded(AudioClip audioClip)
        {
            _audioSource.clip = audioClip;
            _audioSource.Play();
            Object.Destroy(_audioSource.gameObject, SoundManager.GetClipLength(audioClip));
        }

        public Async EndOfEvent { get; }
        /// <summary>
        /// IsPaused is just the negation of IsActive, so a finished or stopped source also reads as
        /// paused.
        /// </summary>
        public bool IsActive => _audioSource != null && _audioSource.isPlaying;
        public bool IsPaused => !IsActive;
        /// <summary>
        /// Unity's overloaded null check makes a destroyed source count as disposed even without
        /// MarkAsDisposed.
        /// </summary>
        public bool IsDisposed => _isMarkedDisposed || _audioSource == null;
        public string Key => _soundLoader.key;
        
        /// <summary>
        /// Empty because playback begins in HandleSoundLoaded.
        /// </summary>
        public void Post()
        {
        }

        public void Stop()
        {
            if (_audioSource != null)
            {
                _audioSource.Stop();
            }
        }

        public void Pause()
        {
            if (_audioSource != null)
            {
                _audioSource.Pause();
            }
        }

        public void Resume()
        {
            if (_audioSource != null)
            {
                _audioSource.Play();
            }
        }

        public GameObject GameObject => _audioSource.gameObject;
        
        public void MarkAsDisposed()
        {
            _isMarkedDisposed = true;
        }
    }
}
