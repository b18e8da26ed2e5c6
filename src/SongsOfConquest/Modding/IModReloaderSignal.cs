/*
 * Settable callbacks for mod reloads and allowed-mod changes, plus a method that signals a reload.
 */
using System;

namespace SongsOfConquest.Modding
{
    public interface IModReloaderSignal
    {
        Action OnReloadMod { get; set; }

        void SignalModReloaded();
        
        Action<AllowedMods> OnModsStatusChanged { get; set; }
    }
}
