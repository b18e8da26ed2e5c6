/*
 * Target that wraps a transform. WorldPosition is read from the transform on every access, so it
 * tracks movement, and the non-null WorldTransform lets effects look for a tagged child or parent
 * under it. Nodes are null and TargetId is -1, so damage hits are not forwarded.
 */
using SongsOfConquest.Client.UI;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects
{
    public class WorldTransformSpecialEffectTarget : ISpecialEffectTarget
    {
        private readonly ITransform _transform;
        public Vector3 WorldPosition => _transform.Position;
        public ITransform WorldTransform => _transform;
        public ICharacterNodes CharacterNodes => null;
        public int TargetId => -1;
        public int EffectTeamId
        {
            get => -1;
            // Assignments are discarded, so the team id always stays -1.
            set { }
        }

        public WorldTransformSpecialEffectTarget(ITransform worldTransform)
        {
            _transform = worldTransform;
        }
    }
}
