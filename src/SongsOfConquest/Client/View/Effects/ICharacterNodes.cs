/*
 * Named attachment points on a character, each a Unity Transform: head, feet, dialogue, melee
 * impact, ranged launch, damage receipt and idle chest, exposed through ISpecialEffectTarget.
 */
#region

using UnityEngine;

#endregion

namespace SongsOfConquest.Client.View.Effects
{
    public interface ICharacterNodes
    {
        Transform HeadNode { get; }
        Transform FeetNode { get; }
        Transform DialogueNode { get; }
        Transform MeleeWeaponImpactNode { get; }
        Transform RangedWeaponLaunchNode { get; }
        Transform ReceiveDamageNode { get; }
        Transform IdleChestNode { get; }
    }
}
