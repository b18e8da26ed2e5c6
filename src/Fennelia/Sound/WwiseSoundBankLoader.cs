/*
 * Loads and unloads Wwise banks by SoundBankType, finding each in the manifest by the enum's
 * numeric value. Loaded banks are kept in a dictionary, so a type is loaded at most once and only
 * loaded types can be unloaded. The async load completes its Async in the engine callback, whether
 * the load succeeded or failed.
 */
using System;
using System.Collections.Generic;
using Fennelia.Utilities;
using SongsOfConquest;
using UnityEngine;
using Async = Fennelia.Utilities.Async;

namespace Fennelia.Sound
{
  public class WwiseSoundBankLoader : IWwiseSoundBankLoader
  {
    private IWwiseSoundBankManifest _manifest;
    private Dictionary<SoundBankType, AK.Wwise.Bank> _loadedBanks = new Dictionary<SoundBankType, AK.Wwise.Bank>();

    public WwiseSoundBankLoader(IWwiseSoundBankManifest manifest)
    {
      _manifest = manifest;
    }

    public void LoadBankSync(SoundBankType type)
    {
      if (_loadedBanks.ContainsKey(type))
      {
        Debug.LogWarning($"Wwise SoundBank of type {type} is already loaded!");
        return;
      }

      // The enum value is the manifest id; GetBank uses Single, so an id with no matching
      // definition, or with several, throws.
      var bank = _manifest.GetBank((ushort) type);
      bank.Load();
      _loadedBanks.Add(type, bank);
    }

    public Async LoadBankAsync(SoundBankType type)
    {
      if (_loadedBanks.ContainsKey(type))
      {
        Debug.LogWarning($"Wwise SoundBank of type {type} is already loaded!");
        return Async.MakePrecompleted();
      }

      Async asyncObject = new Async();
      var bank = _manifest.GetBank((ushort) type);
      // The type is recorded only when the callback reports success, so a second LoadBankAsync
      // made before then passes the check above.
      bank.LoadAsync((uint id, IntPtr ptr, AKRESULT loadResult, object cookie) =>
      {
        if (loadResult != AKRESULT.AK_Success)
        {
          Debug.LogError($"Wwise SoundBank of {type} could not be loaded!");
        }
        else if (!_loadedBanks.TryAdd(type, bank))
        {
          // A second load of the type started before the first one ended: it is undone.
          bank.Unload();
        }

        // Completes on failure too, so waiters cannot assume the bank is loaded.
        asyncObject.Complete();
      });

      return asyncObject;
    }

    public void UnloadBank(SoundBankType type)
    {
      if (!_loadedBanks.ContainsKey(type))
      {
        Debug.LogWarning($"Wwise SoundBank of type {type} is not loaded! Cannot unload");
        return;
      }

      _loadedBanks[type].Unload();
      _loadedBanks.Remove(type);
    }
  }
}
