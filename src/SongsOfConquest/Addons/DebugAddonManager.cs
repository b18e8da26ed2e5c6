/*
 * Reports addon ownership from the cheat setting OwnsAllAddons rather than from the platform. When
 * that setting is true, every addon counts as owned and AllAddons ORs every declared Addon value.
 * When it is false, nothing is owned and the result is (Addon)0. Initialize forwards cheat changes
 * as OnAddonChanged, and Dispose unsubscribes.
 */
using System;
using SongsOfConquest.Client.Settings;
using Zenject;

namespace SongsOfConquest.Addons
{
    public class DebugAddonManager : IAddonManager, IInitializable, IDisposable
    {
        private readonly IClientSettings _clientSettings;

        public DebugAddonManager(IClientSettings clientSettings)
        {
            _clientSettings = clientSettings;
        }

        public Action OnAddonChanged { get; set; }

        public Addon AllAddons
        {
            get
            {
                var anyAddon = (Addon)0;
                if (_clientSettings.Cheats.OwnsAllAddons)
                {
                    // Enum.GetValues returns every declared member, so the result covers the whole
                    // enum.
                    foreach (var addon in (Addon[])Enum.GetValues(typeof(Addon)))
                    {
                        anyAddon |= addon;
                    }
                }
                return anyAddon;
            }
        }

        public int AllAsInt => (int)AllAddons;

        public bool OwnsAddons(Addon addon)
        {
            // The addon argument is ignored, so all addons share the one answer.
            return _clientSettings.Cheats.OwnsAllAddons;
        }

        public void Initialize()
        {
            _clientSettings.Cheats.OnSettingsChanged += HandleCheatsChanged;
        }

        public void Dispose()
        {
            _clientSettings.Cheats.OnSettingsChanged -= HandleCheatsChanged;
        }

        private void HandleCheatsChanged()
        {
            OnAddonChanged?.Invoke();
        }
    }
}
