/*
 * Contract for mirroring one part of an effect and then restoring it.
 */
using UnityEngine;


namespace SongsOfConquest.Client.View.Effects
{
    public abstract class AbstractSpecialEffectFlipper : MonoBehaviour
    {
        public abstract void Flip();
        public abstract void Reset();
    }
}
