/*
 * Plays special effects by ushort id, the same key ISpecialEffectsManifest maps to blueprints.
 * Apply aims at a list of targets, one target or a world position and returns Async, and looping
 * effects are removed by id, by id and receiver, or all at once for one receiver.
 * OnSpecialEffectDamage reports an int and OnSpecialEffectComplete the ushort id.
 */
#region

using System;
using System.Collections.Generic;
using Fennelia.Utilities;
using UnityEngine;

#endregion

namespace SongsOfConquest.Client.View.Effects
{
    public interface ISpecialEffectsManager
    {
        Async Apply(
            ushort specialEffectId,
            List<ISpecialEffectTarget> targets,
            bool isLookingRight);

        Async Apply(
            ushort specialEffectId, 
            ISpecialEffectTarget target,
            bool isLookingRight);

        /// <summary>
        /// The only Apply overload that defaults isLookingRight, to false.
        /// </summary>
        Async Apply(
            ushort specialEffectId, 
            Vector3 worldPos,
            bool isLookingRight = false);

        void RemoveLoopingEffect(
            ushort specialEffect);

        void RemoveLoopingEffect(
            ushort specialEffect, 
            ISpecialEffectTarget receiver);

        void RemoveAllLoopingEffects(
            ISpecialEffectTarget receiver);

        Action<int> OnSpecialEffectDamage { get; set; }
        Action<ushort> OnSpecialEffectComplete { get; set; }
    }
}
