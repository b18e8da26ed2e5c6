/*
 * Describes one special effect as a manifestable object: a behaviour prefab, a name, and an
 * EffectTargeting choice of one effect per target or one per battlefield.
 */
#region

using SongsOfConquest.Common.Utilities;

#endregion

namespace SongsOfConquest.Client.View.Effects
{
    public interface ISpecialEffectBlueprint : IManifestableObject
    {
        AbstractSpecialEffectBehaviour SpecialEffectBehaviourPrefab { get; }
        string Name { get; }
        EffectTargeting EffectTargeting { get; }
    }
}
