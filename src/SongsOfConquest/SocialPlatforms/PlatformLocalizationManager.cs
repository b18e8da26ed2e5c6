/*
 * Adapts the game's global localization handler to the platform ILocalizationManager interface.
 * The constructor starts a loop that yields once per frame until
 * GlobalLocalizationVariables.LocalizationHandler is set. It then keeps that handler, subscribes
 * to its language changes and marks itself Initialized. Dispose unsubscribes and also cancels the
 * loop if it is still waiting.
 */
using System;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using SongsOfConquest.Common.Localization;

namespace SongsOfConquest.SocialPlatforms
{
    public class PlatformLocalizationManager : ILocalizationManager, IDisposable
    {
        public bool Initialized { get; private set; }
        private CancellationTokenSource _ctsOnDispose;
        private ILocalizationHandler _localizationHandler;
        public PlatformLocalizationManager()
        {
            _ctsOnDispose = new CancellationTokenSource();
            SetupHandler().Forget();
        }

        private async UniTask SetupHandler()
        {
            CancellationToken token = _ctsOnDispose.Token;
            while (GlobalLocalizationVariables.LocalizationHandler == null)
            {
                await UniTask.Yield();
                // The token is checked after every yield, so Dispose ends the wait within a frame
                // by throwing OperationCanceledException into the task that was not awaited.
                token.ThrowIfCancellationRequested();
            }

            _localizationHandler = GlobalLocalizationVariables.LocalizationHandler;
            _localizationHandler.OnLanguageChanged += OnHandlerLanguageChanged;
            Initialized = true;
        }

        public void Dispose()
        {
            if (_localizationHandler != null)
            {
                _localizationHandler.OnLanguageChanged -= OnHandlerLanguageChanged;
                _localizationHandler = null;
            }
            
            _ctsOnDispose?.Cancel();
            _ctsOnDispose = null;
            
            Initialized = false;
        }

        public event Action<PlatformLanguage> OnLanguageChanged;

        public PlatformLanguage CurrentLanguage
        {
            get
            {
                // Until the handler has been found, both CurrentLanguage and Localize throw
                // instead of returning a default.
                if (_localizationHandler == null)
                {
                    throw new InvalidOperationException("ILocalizationHandler has not been created yet.");
                }
                
                return PlatformLanguageUtility.FromUnityLanguage(_localizationHandler.CurrentLanguage.Language);
            }
        }

        public string Localize(string key)
        {
            if (_localizationHandler == null)
            {
                throw new InvalidOperationException("ILocalizationHandler has not been created yet.");
            }

            return _localizationHandler.GetText(key);
        }

        private void OnHandlerLanguageChanged()
        {
            // Reads the handler's current language afresh and converts it to a PlatformLanguage
            // before raising the event.
            OnLanguageChanged?.Invoke(PlatformLanguageUtility.FromUnityLanguage(_localizationHandler.CurrentLanguage.Language));
        }
    }
}
