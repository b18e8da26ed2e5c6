/*
 * Looks up a Wwise Bank by its ushort identifier.
 */
using AK.Wwise;

namespace Fennelia.Sound
{
    public interface IWwiseSoundBankManifest
    {
        Bank GetBank(ushort id);
    }
}
