/*
 * Registry of custom sound loaders by key, with bulk clear and a Try-pattern lookup.
 */
namespace Fennelia.Sound
{
    public interface ICustomSoundProvider
    {
        void AddModAudio(string key, ICustomSoundLoader soundLoader);

        void ClearModAudio();

        bool TryGetSoundLoader(string key, out ICustomSoundLoader soundLoader);
    }
}
