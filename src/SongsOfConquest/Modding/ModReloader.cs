/*
 * Coalesces mod reload requests. Reload hands out one shared Async, queues OnReloadMod behind the
 * task processor's next-frame wait, and keeps returning that Async until SignalModReloaded
 * completes and clears it. Enable and disable requests go through ChangeAllowedModsStatus, which
 * logs and raises OnModsStatusChanged.
 */
using System;
using Fennelia.Utilities;
using Zenject;

namespace SongsOfConquest.Modding
{
    public class ModReloader : IModReloader, IModReloaderSignal
    {
        [Inject] IAsyncTaskProcessor _taskProcessor;
        [Inject] ILog _log;
        
        private Async _async;
        
        public Action OnReloadMod { get; set; }
        public Action<AllowedMods> OnModsStatusChanged { get; set; }

        public Async Reload()
        {
            // A reload is already pending, so callers share it rather than queueing another
            // OnReloadMod.
            if(_async != null)
            {
                return _async;
            }
            
            _async = new Async();
            _taskProcessor.WaitForNextFrame(1).Wait(() =>
            {
                OnReloadMod?.Invoke();
            });
            
            return _async;
        }
        
        public void SignalModReloaded()
        {
            _async?.Complete();
            // Cleared so that the next Reload starts a fresh request.
            _async = null;
        }

        public void DisableMods()
        {
            ChangeAllowedModsStatus(AllowedMods.None);
        }

        public void EnableMods()
        {
            ChangeAllowedModsStatus(AllowedMods.All);
        }

        public void ChangeAllowedModsStatus(AllowedMods allowedMods)
        {
            _log.Info($"Setting allowed mod status to {allowedMods}", LogCategory.Default);
            OnModsStatusChanged.SafeInvoke(allowedMods);
        }
    }
}
