/*
 * Works out which addons the local user owns and caches one bool per Addon value. Initialize
 * starts a single asynchronous refresh. The refresh asks the platform for owned DLC, maps each DLC
 * name to the Addon value with the same name, and adds a store-follow flag that is read only from
 * an initialized SteamManager. When the cache is filled, OnAddonChanged fires. OwnsAddons and
 * AllAddons read only that cache, so they report nothing owned until the first refresh completes.
 */
using Bitwave.Platform;
using Bitwave.Platform.Steam;
using Cysharp.Threading.Tasks;
using Fennelia.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.Pool;
using Zenject;

namespace SongsOfConquest.Addons
{
    public class AddonManager : IAddonManager, IInitializable, IDisposable
    {
        // Steam source id of the game's store community; set the real id here.
        private const ulong StoreSourceId = 0UL;

        private readonly IPlatformManager _platformManager;
        /// <summary>
        /// An addon missing from this dictionary counts as not owned.
        /// </summary>
        private readonly Dictionary<Addon, bool> _addonOwnerCache = new();

        /// <summary>
        /// Blocks a second refresh from overlapping one that is still awaiting the platform.
        /// </summary>
        private bool _isRefreshingAddons;
        private CancellationTokenSource _ctsOnDispose;

        public AddonManager(IPlatformManager platformManager)
        {
            _platformManager = platformManager;
            _ctsOnDispose = new();
        }

        public void Initialize()
        {
            // Nothing else in this class starts a refresh, so the cache is filled once per
            // instance.
            RefreshAddonCache(_ctsOnDispose.Token).Forget();
        }

        public void Dispose()
        {
            // Cancels the token that was handed to the running refresh's GetAllOwnedDLC call.
            _ctsOnDispose.Cancel();
            _ctsOnDispose = null;
        }

        public Action OnAddonChanged { get; set; }

        public Addon AllAddons
        {
            get
            {
                var anyAddon = (Addon)0;
                // ORs together every owned value, so owning no addon returns (Addon)0.
                foreach (var addon in EnumUtility<Addon>.Values)
                {
                    if (!OwnsAddons(addon))
                    {
                        continue;
                    }

                    anyAddon |= addon;
                }

                return anyAddon;
            }
        }

        public int AllAsInt => (int)AllAddons;

        public bool OwnsAddons(Addon addon)
        {
            return _addonOwnerCache.GetValueOrDefault(addon, false);
        }

        private async UniTask RefreshAddonCache(CancellationToken cancellationToken = default)
        {
            if (_isRefreshingAddons)
            {
                return;
            }
            _isRefreshingAddons = true;
            // The pooled list goes back to the pool when the method exits.
            using var _ = ListPool<IDLCDefinition>.Get(out var ownedDLCs);

            await _platformManager.GetAllOwnedDLC(NativeLocalUserKey.PrimaryUser, ownedDLCs, cancellationToken);
            var ownsAddonsStore = await CheckIfUserFollowsGameOnStore();

            // The old entries are cleared only after both awaits have finished, so callers keep
            // seeing the previous result while the platform is queried.
            _addonOwnerCache.Clear();
            foreach (var dlcDef in ownedDLCs)
            {
                // Compares the DLC name with Names[i] and takes Values[i] from the same index. A
                // DLC whose name matches no Addon name is ignored, and the search stops at the
                // first match.
                for (var i = 0; i < EnumUtility<Addon>.Count; i++)
                {
                    if (dlcDef.Name != EnumUtility<Addon>.Names[i])
                    {
                        continue;
                    }
                    _addonOwnerCache[EnumUtility<Addon>.Values[i]] = true;
                    break;
                }
            }

            // Set on every refresh, including false, so this entry always exists after a refresh.
            _addonOwnerCache[Addon.FollowsGameOnStore] = ownsAddonsStore;

            _isRefreshingAddons = false;
            // The flag is reset before handlers run, so a handler that triggers another refresh is
            // not blocked.
            OnAddonChanged?.Invoke();
        }

        private UniTask<bool> CheckIfUserFollowsGameOnStore()
        {
            // Just a simple check
            var check = false;
            // Returns false on any platform other than Steam, and on a SteamManager that has not
            // finished initializing.
            if (_platformManager is SteamManager { Initialized: true } steamManager)
            {
                check = steamManager.IsPrimaryUserInSource(StoreSourceId);
            }
            return UniTask.FromResult(check);
        }
    }
}
