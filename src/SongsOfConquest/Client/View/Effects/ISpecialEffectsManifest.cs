/*
 * Looks up an ISpecialEffectBlueprint by ushort id.
 */
namespace SongsOfConquest.Client.View.Effects
{
    public interface ISpecialEffectsManifest
    {
        ISpecialEffectBlueprint GetEffectBlueprint(ushort id);
    }
}
