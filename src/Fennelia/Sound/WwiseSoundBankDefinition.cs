/*
 * Holds one Wwise bank reference as a manifest entry, which WwiseSoundBankManifest looks up by Id.
 */
using SongsOfConquest.Common.Utilities;
using UnityEngine;

namespace Fennelia.Sound
{
  [CreateAssetMenu(fileName = "SoundBankDefinition", menuName = "Commanders/Sound/SoundBankDefinition")]
  public class WwiseSoundBankDefinition : ManifestableObject
  {
    public AK.Wwise.Bank Bank => _bank;
    [SerializeField]
    private AK.Wwise.Bank _bank;
  }
}
