// Stand-in for AK.Wwise.Bank: a serialized sound bank reference, loaded and unloaded by name in the sound engine.
using System;
using UnityEngine;

namespace AK.Wwise
{
    [Serializable]
    public class Bank
    {
        public string Name;

        public void Load(bool decodeBank = false, bool saveDecodedBank = false)
        {
            if (AkSoundEngine.LoadBank(Name, out uint _) != AKRESULT.AK_Success)
            {
                Debug.LogError($"WwiseUnity: Bank {Name} failed to load.");
            }
        }

        // The result reaches the callback at the end of the next frame.
        public void LoadAsync(AkCallbackManager.BankCallback callback = null)
        {
            AKRESULT result = AkSoundEngine.LoadBank(Name, out uint bankId);
            AkSoundEngine.Defer(() => callback?.Invoke(bankId, IntPtr.Zero, result, null));
        }

        public void Unload()
        {
            AkSoundEngine.UnloadBank(Name);
        }
    }
}
