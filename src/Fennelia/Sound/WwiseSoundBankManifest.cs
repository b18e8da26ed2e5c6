using System.Linq;
using SongsOfConquest.Common.Utilities;
using UnityEngine;

namespace Fennelia.Sound
{
  [CreateAssetMenu(fileName = "SoundBankManifest", menuName = "Commanders/Sound/SoundBankManifest")]
  public class WwiseSoundBankManifest : AbstractManifest<WwiseSoundBankDefinition>, IWwiseSoundBankManifest
  {
    /// <summary>
    /// The id is the sound bank type's value. Single throws if there is no definition, or more than
    /// one, with that id.
    /// </summary>
    public AK.Wwise.Bank GetBank(ushort Id)
    {
      return GetDefinition(Id).Bank;
    }

    private WwiseSoundBankDefinition GetDefinition(ushort Id)
    {
      return _objects.Single(x => { return x.Id == Id; });
    }

    protected override string StripNameForEnum(string enumName)
    {
      // For example an enum name "MusicSoundBank" becomes "Music".
      return enumName.Replace("SoundBank", string.Empty);
    }
  }
}
