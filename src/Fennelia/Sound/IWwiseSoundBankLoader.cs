/*
 * Loads sound banks by type, either blocking or as an Async, and unloads them by the same type.
 */
using Fennelia.Utilities;

namespace Fennelia.Sound
{
    public interface IWwiseSoundBankLoader
    {
        void LoadBankSync(SongsOfConquest.SoundBankType type);

        Async LoadBankAsync(SongsOfConquest.SoundBankType type);

        void UnloadBank(SongsOfConquest.SoundBankType type);
    }
}
