/*
 * Sound loader identified by a key that delivers its AudioClip through a callback.
 */
using System;
using UnityEngine;

namespace Fennelia.Sound
{
    public interface ICustomSoundLoader
    {
        string key { get; }

        void Load(Action<AudioClip> onComplete);
    }
}
