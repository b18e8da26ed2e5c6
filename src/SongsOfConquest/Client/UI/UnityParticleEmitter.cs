/*
 * Adapts the ParticleSystem on this GameObject to IParticleEmitter. RequireComponent ensures the
 * system exists, and it is looked up lazily and cached. Duration reads the main module's duration;
 * Play, Stop and IsAlive call ParticleSystem's own methods with their default arguments, which
 * include child systems.
 */
using UnityEngine;

namespace SongsOfConquest.Client.UI
{
    [RequireComponent(typeof(ParticleSystem))]
    public class UnityParticleEmitter : MonoBehaviour, IParticleEmitter
    {
        private ParticleSystem _particleSystem;

        private ParticleSystem GetParticleSystem()
        {
            if (_particleSystem == null)
            {
                _particleSystem = GetComponent<ParticleSystem>();
            }

            return _particleSystem;
        }

        public float Duration => GetParticleSystem().main.duration;

        public bool IsAlive => GetParticleSystem().IsAlive();

        public void Play()
        {
            GetParticleSystem().Play();
        }

        public void Stop()
        {
            GetParticleSystem().Stop();
        }
    }
}
