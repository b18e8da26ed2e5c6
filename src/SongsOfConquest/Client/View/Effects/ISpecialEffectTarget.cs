/*
 * Something an effect can land on: a world position and transform, its character nodes, a
 * read-only TargetId and a settable EffectTeamId.
 */
#region

using UnityEngine;

#endregion

namespace SongsOfConquest.Client.View.Effects
{
    public interface ISpecialEffectTarget
    {
        Vector3 WorldPosition { get; }
        SongsOfConquest.Client.UI.ITransform WorldTransform { get; }

        ICharacterNodes CharacterNodes { get; }

        int TargetId { get; }
        int EffectTeamId { get; set; }
    }
}
