/*
 * Manifest asset of bank definitions; GetBank returns the bank of the one definition whose Id
 * matches. StripNameForEnum removes "SoundBank" from a name, so "MainSoundBank" becomes "Main".
 */
using System.Linq;
using SongsOfConquest.Common.Utilities;
using UnityEngine;

namespace Fennelia.Sound
{
  [CreateAssetMenu(fileName = "SoundBankManifest", menuName = "Commanders/Sound/SoundBankManifest")]
  public class WwiseSoundBankManifest : AbstractManifest<WwiseSoundBankDefinition>, IWwiseSoundBankManifest
  {
    public AK.Wwise.Bank GetBank(ushort id)
    {
      return GetDefinition(id).Bank;
    }

    private WwiseSoundBankDefinition GetDefinition(ushort id)
    {
      return _objects.Single(x => x.Id == id);
    }

    protected override string StripNameForEnum(string enumName)
    {
      return enumName.Replace("SoundBank", string.Empty);
    }
  }
}
