/*
 * Game-side wrapper around the platform achievement manager, plus an input guard tied to process
 * focus. Achievement reads answer false or 0 while the platform manager is missing or not yet
 * initialized. Writes start tasks that nobody awaits; these wait for initialization and give up on
 * disposal, or after 120 seconds if the manager was not yet initialized at call time. On platforms
 * outside the PC mask, becoming active pushes a virtual selection layer and registers an OS-level
 * button poller, and becoming partially accessible undoes both.
 */
using System;
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using Fennelia.Utilities;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.UI;
using Zenject;

namespace SongsOfConquest.SocialPlatforms
{
    public class PlatformManager : IInitializable, IDisposable, IAchievementManager
    {
        private readonly PlatformInformation _platformInformation;
        private readonly Bitwave.Platform.IAchievementManager _achievementManager;
        private readonly Bitwave.Platform.AchievementManifest _achievementManifest;
        private readonly IInputManager _inputManager;
        private readonly IUISelectionLayerStack _selectionLayerStack;
        private readonly IProcessLifetimeManager _processLifetimeManager;
        /// <summary>
        /// Registered with the stack for this object's whole lifetime and pushed on focus to absorb
        /// input; whether it is on the stack tells OnProcessStateChanged if focus was already
        /// handled.
        /// </summary>
        private readonly VirtualSelectionLayer _selectionLayer;

        /// <summary>
        /// Replaced with a fresh source on every Active state, which cancels the previous one.
        /// </summary>
        private CancellationTokenSource _ctsOnUnfocused;
        private CancellationTokenSource _ctsOnDispose;
        
        public PlatformManager(PlatformInformation platformInformation, 
            [InjectOptional] Bitwave.Platform.IAchievementManager achievementManager,
            [InjectOptional] ISocialManager[] socialManagers, // May be unused, but stored as a way of anchoring initialized socials.
            IInputManager inputManager, 
            IProcessLifetimeManager processLifetimeManager,
            IUISelectionLayerStack selectionLayerStack)
        {
            _platformInformation = platformInformation;
            _achievementManager = achievementManager;
            _processLifetimeManager = processLifetimeManager ?? throw new ArgumentNullException(nameof(processLifetimeManager));
            _selectionLayerStack = selectionLayerStack ?? throw new ArgumentNullException(nameof(selectionLayerStack));
            _inputManager = inputManager ?? throw new ArgumentNullException(nameof(inputManager));

            _selectionLayer = new VirtualSelectionLayer();
            _selectionLayerStack.Register(_selectionLayer);

            // Ensure that there distinct, valid keys for all achievements. This won't work around the
            // situation where someone possibly changes content, but it can verify that we have the correct keys at least.
            _ctsOnUnfocused = new CancellationTokenSource();
            // A name without a definition fails construction, and with it injection, instead of
            // surfacing later in Complete; with no achievement manager the check is skipped.
            if (achievementManager != null)
            {
                var achievementNames = EnumUtility<AchievementName>.Names;
                foreach (var achievementName in achievementNames)
                {
                    if (achievementManager.GetAchievement(new AchievementKey(achievementName)) == null)
                    {
                        throw new InvalidOperationException($"Achievement with name {achievementName} was defined in enum {nameof(AchievementName)} but does not exist among achievement definitions.");
                    }
                }
            }

            _ctsOnDispose = new CancellationTokenSource();
        }

        public void Initialize()
        {
            // Only non-PC platforms listen for process state changes, so on PC the selection layer
            // is never pushed.
            if (!PlatformMask.PC.Includes(_platformInformation.Platform))
            {
                _processLifetimeManager.OnStateChanged += OnProcessStateChanged;
            }
        }

        public void Dispose()
        {
            _selectionLayerStack.Unregister(_selectionLayer);
            _inputManager.Unregister(this);
            
            _ctsOnUnfocused?.Cancel();
            _ctsOnUnfocused = null;
            _ctsOnDispose?.Cancel();
            _ctsOnDispose = null;
            // This also runs on PC, where the handler was never added; removing an absent delegate
            // does nothing.
            _processLifetimeManager.OnStateChanged -= OnProcessStateChanged;
        }

        private void OnProcessStateChanged(ProcessState state)
        {
            switch (state)
            {
                case ProcessState.PartiallyAccessible:
                    // Runs to completion synchronously, because DisableInput contains no await.
                    DisableInput(_ctsOnUnfocused.Token).Forget();
                    break;
                case ProcessState.Active:
                    // Example cycle: Active pushes the layer and registers the poller,
                    // PartiallyAccessible pops and unregisters, and the next Active finds the
                    // layer absent and pushes and registers again.
                    _ctsOnUnfocused?.Cancel();
                    _ctsOnUnfocused = new CancellationTokenSource();
                    
                    // If this is the first focus gain, push dummy layer onto input system to absorb and prevent input.
                    if (!_selectionLayerStack.IsLayerOnStack(_selectionLayer))
                    {
                        _selectionLayerStack.Push(_selectionLayer);
                        _inputManager.RegisterAsButtonPoller(this, InputLevel.OperatingSystem);
                    }
                    break;
            }
        }

        public bool IsCompleted(AchievementName achievementName)
        {
            // Reads never wait: before initialization they report not completed.
            if (_achievementManager == null || !_achievementManager.Initialized)
                return false;
            
            // The key is the enum member's name, the same form the constructor validated.
            var readKey = EnumUtility<AchievementName>.GetName(achievementName);
            return _achievementManager.IsCompleted(new AchievementKey(readKey),
                NativeLocalUserKey.PrimaryUser);
        }

        private async UniTask DisableInput(CancellationToken cancellationToken)
        {
            _selectionLayerStack.TryPop(_selectionLayer);
            _inputManager.Unregister(this);
        }

        public void Complete(AchievementName achievementName)
        {
            if (_achievementManager == null)
                return;

            var cts = _ctsOnDispose;
            if (!_achievementManager.Initialized)
            {
                // Example: called before initialization, the wait ends when the platform manager
                // initializes, after 120 seconds, or on disposal, whichever comes first; if it is
                // already initialized, only disposal cancels.
                var waitOnInitializationCts = new CancellationTokenSource();
                waitOnInitializationCts.CancelAfterSlim(TimeSpan.FromSeconds(120));
                cts = CancellationTokenSource.CreateLinkedTokenSource(waitOnInitializationCts.Token, _ctsOnDispose.Token);
            }
            
            DelayCompletionTillInitialized(achievementName, cts.Token).Forget();
        }

        private async UniTaskVoid DelayCompletionTillInitialized(AchievementName achievementName, CancellationToken cancellationToken)
        {
            // A cancellation during this wait happens outside the try, so the handlers below do
            // not log it.
            await UniTask.WaitUntil(() => _achievementManager.Initialized, PlayerLoopTiming.TimeUpdate, cancellationToken);

            try
            {
                var readKey = EnumUtility<AchievementName>.GetName(achievementName);
                await _achievementManager.Complete(new AchievementKey(readKey), NativeLocalUserKey.PrimaryUser,
                    cancellationToken);
            }
            catch (InvalidOperationException)
            {
                UnityEngine.Debug.LogError($"Tried to complete achievement {achievementName} which was not configured correctly.");
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError($"Unhandled exception when trying to complete achievement {achievementName}:\n{e.Message}");
            }
        }

        public int CurrentProgress(AchievementName achievementName)
        {
            if (_achievementManager == null || !_achievementManager.Initialized)
                return 0;
            
            var readKey = EnumUtility<AchievementName>.GetName(achievementName);
            return _achievementManager.GetProgress(new AchievementKey(readKey),
                NativeLocalUserKey.PrimaryUser);
        }

        public int GetMaxProgress(AchievementName achievementName)
        {
            // Reports 0 until initialized; after that the definition's MaxProgress is read
            // directly.
            if (_achievementManager == null || !_achievementManager.Initialized)
                return 0;
            
            var readKey = EnumUtility<AchievementName>.GetName(achievementName);
            return _achievementManager.GetAchievement(new AchievementKey(readKey)).MaxProgress;
        }

        public void SetProgress(AchievementName achievementName, int progress)
        {
            if (_achievementManager == null)
                return;

            // Uses the same waiting scheme as Complete, with the 120-second limit applied only
            // when not yet initialized.
            var cts = _ctsOnDispose;
            if (!_achievementManager.Initialized)
            {
                var waitOnInitializationCts = new CancellationTokenSource();
                waitOnInitializationCts.CancelAfterSlim(TimeSpan.FromSeconds(120));
                cts = CancellationTokenSource.CreateLinkedTokenSource(waitOnInitializationCts.Token, _ctsOnDispose.Token);
            }
            
            DelaySetProgressTillInitialized(achievementName, progress, cts.Token).Forget();
        }
        
        private async UniTaskVoid DelaySetProgressTillInitialized(AchievementName achievementName, int progress, CancellationToken cancellationToken)
        {
            await UniTask.WaitUntil(() => _achievementManager.Initialized, PlayerLoopTiming.TimeUpdate, cancellationToken);

            // The key is built before the try, so only the SetProgress call itself is covered by
            // the logging handlers.
            var readKey = EnumUtility<AchievementName>.GetName(achievementName);
            try
            {
                await _achievementManager.SetProgress(new AchievementKey(readKey), NativeLocalUserKey.PrimaryUser, progress, cancellationToken);
            }
            catch (InvalidOperationException)
            {
                UnityEngine.Debug.LogError($"Tried to update progress of achievement {achievementName} which was not configured correctly.");
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError($"Unhandled exception when trying to update progress of achievement {achievementName}:\n{e.Message}");
            }
        }
    }
}
