/*
 * Passes a special effect id and world position to whatever delegate is assigned to
 * OnSpecialEffect, and does nothing when none is set.
 */
using System;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects
{
    public class SpecialAffectSignals
    {
        public Action<ushort, Vector3> OnSpecialEffect { get; set; }
    
        public void Signal(ushort specialEffectId, Vector3 worldPos)
        {
            OnSpecialEffect?.Invoke(specialEffectId, worldPos);
        }
    }
}
