/*
 * Plays the attached particle system and its children when triggered. A graceful stop lets live
 * particles finish, while an instant one also clears them.
 */
using UnityEngine;

namespace SongsOfConquest.Client.View.Animation
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleAnimationTrigger : AbstractAnimationTrigger
    {
        private ParticleSystem _particleSystem;
        protected override void Initialize()
        {
            _particleSystem = transform.GetComponent<ParticleSystem>();
        }

        protected override void Trigger()
        {
            _particleSystem.Play(true);
        }

        protected override void Stop(StopMode mode)
        {
            _particleSystem.Stop(true, mode == StopMode.Gracefully ? ParticleSystemStopBehavior.StopEmitting : ParticleSystemStopBehavior.StopEmittingAndClear );
        }
    }
}
