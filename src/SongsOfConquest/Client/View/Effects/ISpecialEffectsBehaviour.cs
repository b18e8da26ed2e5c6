/*
 * The running side of a special effect: Show takes a list of targets or one target plus a flip
 * flag, Hide stops it, and IsLooping is settable. OnDamage passes a target and OnComplete passes
 * the behaviour itself, so one handler can track many instances.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace SongsOfConquest.Client.View.Effects
{
    public interface ISpecialEffectBehaviour
    {
        Action<ISpecialEffectTarget> OnDamage { get; set; }
        Action<ISpecialEffectBehaviour> OnComplete { get; set; }
        bool IsLooping { get; set; }

        void Show(
            List<ISpecialEffectTarget> targets,
            bool isFlipped);

        void Show(
            ISpecialEffectTarget target,
            bool isFlipped);

        void Hide();
    }

    public enum EffectTargeting
    {
        OneEffectPerTarget,
        OneEffectPerBattleField
    }
}
