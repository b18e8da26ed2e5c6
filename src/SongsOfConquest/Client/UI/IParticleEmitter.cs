/*
 * Minimal particle handle: play, stop, read its duration and whether it is still alive.
 */
#region

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IParticleEmitter
    {
        float Duration { get; }
        bool IsAlive { get; }
        void Play();
        void Stop();
    }
}
