/*
 * Controls the audio listener. A follow transform can be set and read, with a callback on change.
 * It also exposes the listener's own transform, its distance to ground and a debug sprite.
 */
using SongsOfConquest.Client.UI;
using System;
using UnityEngine;

namespace SongsOfConquest.Client.Audio
{
    public interface IAudioListenerController
    {
        Action OnFollowTransformChanged { get; set; }

        ITransform ListenerTransform { get; }
        ITransform FollowTransform { get; }

        void SetFollowTransform(ITransform transform);

        float GetDistanceToGround();

        SpriteRenderer DebugSpriteRenderer { get; }
    }
}
