/*
 * Target that stands for a fixed world point. It has no transform or character nodes, so effects
 * are only positioned there. Its TargetId of -1 stops the manager from forwarding damage hits.
 */
using SongsOfConquest.Client.UI;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects
{
    public class WorldPositionSpecialEffectTarget : ISpecialEffectTarget
    {
        public Vector3 WorldPosition { get; }
        public ITransform WorldTransform => null;
        public ICharacterNodes CharacterNodes => null;
        public int TargetId => -1;
        public int EffectTeamId
        {
            get => -1;
            // Assignments are discarded, so the team id always stays -1.
            set { }
        }

        public WorldPositionSpecialEffectTarget(Vector3 worldPosition)
        {
            WorldPosition = worldPosition;
        }
    }
}
