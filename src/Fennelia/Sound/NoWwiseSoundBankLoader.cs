/*
 * Implements the bank loader without loading anything: sync load and unload do nothing, and
 * LoadBankAsync returns an already completed Async so waiters continue at once.
 */
using Fennelia.Utilities;
using SongsOfConquest;
using Zenject;
using Async = Fennelia.Utilities.Async;

namespace Fennelia.Sound
{
  public class NoWwiseSoundBankLoader : IWwiseSoundBankLoader
  {
    [Inject]
    public NoWwiseSoundBankLoader(IWwiseSoundBankManifest manifest)
    {
    }

    public void LoadBankSync(SoundBankType type)
    {
    }

    public Async LoadBankAsync(SoundBankType type)
    {
      return Async.MakePrecompleted();
    }

    public void UnloadBank(SoundBankType type)
    {
    }
  }
}
