/*
 * Grants user privileges in two stages: first the platform must grant the privilege, then some
 * privileges also need a game-level opt-in. Mods need the mods setting, online interaction on PS5
 * needs the crossplay setting, and user-generated content on PS5 needs EULA acceptance. The player
 * can give those opt-ins through confirmation popups when UI is allowed. Requests run one at a
 * time through a busy flag. Copies of the two settings are kept so the privileges-changed event
 * fires only when one of them actually changes.
 */
using System;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using SongsOfConquest.Client;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Common.Localization;

namespace SongsOfConquest.SocialPlatforms
{
    /// <summary>
    /// This class can request privileges that have been configured via the privileges configurations.
    /// </summary>
    public class UserPrivilegeManager : IUserPrivilegeManager, IDisposable
    {
        private readonly IPlatformManager _platformManager;
        private readonly IClientSettings _clientSettings;
        private readonly ISystemPopups _systemPopups;
        private readonly ILocalizationHandler _localization;
        private readonly PlatformInformation _platformInformation;
        private readonly IUISelectionLayerStack _selectionLayerStack;
        /// <summary>
        /// Created here and registered with the selection stack for the manager's lifetime; Dispose
        /// unregisters it.
        /// </summary>
        private readonly VirtualSelectionLayer _selectionLayer;

        private bool _processingRequest;
        /// <summary>
        /// Last seen values of the two settings, compared on each settings change to detect a real
        /// difference.
        /// </summary>
        private bool _enablePS5Crossplay;
        private bool _enableMods;

        public event Action OnPrivilegesChanged;
        
        public UserPrivilegeManager(IPlatformManager platformManager, IClientSettings clientSettings, ISystemPopups systemPopups, ILocalizationHandler localization, PlatformInformation platformInformation, IUISelectionLayerStack selectionLayerStack)
        {   
            _platformManager     = platformManager;
            _clientSettings      = clientSettings;
            _systemPopups        = systemPopups;
            _localization        = localization;
            _platformInformation = platformInformation;
            _selectionLayerStack = selectionLayerStack;
            _selectionLayer      = new VirtualSelectionLayer();
            _selectionLayerStack.Register(_selectionLayer);

            _enablePS5Crossplay = _clientSettings.EnablePS5Crossplay;
            _enableMods = _clientSettings.EnableMods;

            _clientSettings.OnSettingsChanged += OnClientSettingsChanged;
        }

        public void Dispose()
        {
            _clientSettings.OnSettingsChanged -= OnClientSettingsChanged;
            _selectionLayerStack.Unregister(_selectionLayer);
        }

        private void OnClientSettingsChanged()
        {
            if (_clientSettings.EnableMods != _enableMods || _clientSettings.EnablePS5Crossplay != _enablePS5Crossplay)
            {
                _enablePS5Crossplay = _clientSettings.EnablePS5Crossplay;
                _enableMods = _clientSettings.EnableMods;
                OnPrivilegesChanged?.Invoke();
            }
        }

        public async UniTask<bool> RequestPrivilege(UserPrivilege privilege, bool allowUI, CancellationToken cancellationToken = default)
        {
            // Polled each Update until no other request is running. If cancelled while waiting it
            // throws before the flag is set, so the flag is never left stuck.
            await UniTask.WaitWhile(() => _processingRequest, PlayerLoopTiming.Update, cancellationToken);
            _processingRequest = true;
            bool result;
            try
            {
                result = await RequestPrivilegeInternal(privilege, allowUI, cancellationToken);
            }
            finally
            {
                // Cleared even when the request throws or is cancelled, or every later request
                // would wait forever.
                _processingRequest = false;
            }

            return result;
        }

        private async UniTask<bool> RequestPrivilegeInternal(UserPrivilege privilege, bool allowUI, CancellationToken cancellationToken)
        {
            // Check if the privilege is already granted.
            if (await _platformManager.RequestPrivilege(new RequestPrivilegeParams
                {
                    User = LocalUserKey.PrimaryUser,
                    Privilege = privilege,
                    AllowUI = allowUI,
                }, cancellationToken))
            {
                switch (privilege)
                {
                    case UserPrivilege.GenericMods:
                        if (!_enableMods)
                        {
                            // Accepting turns the setting on, so later mod requests skip the
                            // popup.
                            if (!await AskUserConfirmation("Common/UserPrivilegePopup/EnableMods"))
                            {
                                return false;
                            }
                            _clientSettings.EnableMods = true;
                        }
                        break;
                    case UserPrivilege.OnlineInteraction:
                        // Crossplay confirmation only applies on PS5; on other platforms the
                        // platform's grant is enough.
                        if (!_enablePS5Crossplay && _platformInformation.Platform == Platform.Playstation5)
                        {
                            if (!await AskUserConfirmation("Common/UserPrivilegePopup/EnableCrossplay.TargetPS5"))
                            {
                                return false;
                            }
                            _clientSettings.EnablePS5Crossplay = true;
                        }
                        break;
                    case UserPrivilege.GenericUGC:
                        if (_platformInformation.Platform == Platform.Playstation5)
                        {
                            // The EULA prompt is shown on every GenericUGC request on PS5, since
                            // this code records no earlier acceptance.
                            if (!await _systemPopups.AcceptEULA().ToUniTask(PlayerLoopTiming.Update, cancellationToken))
                            {
                                return false;
                            }
                        }
                        break;
                }

                // Privileges not listed above are granted as soon as the platform grants them.
                return true;
            }

            return false;

            async UniTask<bool> AskUserConfirmation(string messageKey)
            {
                // Without UI a confirmation can't be asked, so it counts as a refusal and the
                // privilege is denied.
                if (!allowUI)
                {
                    return false;
                }
                
                var result = await _systemPopups.AskQuestion(_localization.GetText(messageKey),
                    _localization.GetText("Common/Yes"),
                    _localization.GetText("Common/No"),
                    InputLevel.Popup).ToUniTask(PlayerLoopTiming.Update, cancellationToken);
                
                // Only a successful answer to the popup counts as consent.
                return result.Success;
            }
        }
    }
}
