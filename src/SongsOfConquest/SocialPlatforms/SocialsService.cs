/*
 * Keeps one activity presence for the player and pushes it to every injected social manager that
 * supports presence and has a signed-in user. A background loop started in the constructor keeps
 * trying to sign each signed-out manager in. Each failed attempt sets a growing delay, and the
 * manager is given up on after a fixed number of failures. Connectivity and process-state events
 * reset those retry counters and replace the cancellation source used by activity updates, so
 * updates still in flight from an older state are cancelled. On suspend, every signed-in manager
 * is signed out through tasks handed back to the caller. Dispose stops the loop and unhooks all
 * event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Bitwave;
using Bitwave.Platform;
using Fennelia.Utilities;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace SongsOfConquest.SocialPlatforms
{
    public class SocialsService : IDisposable, IActivityManager
    {
        /// <summary>
        /// Per-manager retry state: a countdown in unscaled seconds until the next sign-in attempt,
        /// and how many attempts have failed since the last reset.
        /// </summary>
        private class SocialManagerData
        {
            public ISocialManager Manager;
            public double ReconnectTimer;
            public int ReconnectAttempts;
        }

        /// <summary>
        /// The backoff grows linearly: the delay is the failed-attempt count times this value, so
        /// 30 s after the first failure and 60 s after the second.
        /// </summary>
        private const double REATTEMPT_RATE_SECONDS = 30d;
        /// <summary>
        /// Each sign-in attempt is cancelled after this many unscaled seconds and counts as a
        /// failure.
        /// </summary>
        private const double TIMEOUT_SECONDS = 5d;
        private const int MAX_RECONNECT_ATTEMPTS = 3;
        
        private readonly ActivityManifest _activityManifest;
        private readonly SocialManagerData[] _socialManagers;
        private readonly IConnectivityManager _connectivityManager;
        private readonly IProcessLifetimeManager _processLifetimeManager;
        
        private IActivityDefinition _currentActivity;
        private DynamicActivityData _currentDynamicActivityData;
        /// <summary>
        /// Passed to every activity update; OnConnectivityChanged and OnProcessStateChanged cancel
        /// it and swap in a new source.
        /// </summary>
        private CancellationTokenSource _ctsConnectivityOrProcessState;
        /// <summary>
        /// Cancelled only by Dispose, which ends the monitoring loop.
        /// </summary>
        private CancellationTokenSource _ctsOnDispose;
        private bool _disposed;

        public SocialsService(
            ActivityManifest activityManifest,
            IConnectivityManager connectivityManager,
            IProcessLifetimeManager processLifetimeManager,
            [InjectOptional] ISocialManager[] socialManagers)
        {
            if(activityManifest == null) throw new ArgumentNullException(nameof(activityManifest));
            _activityManifest = activityManifest;
            _connectivityManager = connectivityManager ?? throw new ArgumentNullException(nameof(connectivityManager));
            _processLifetimeManager = processLifetimeManager ?? throw new ArgumentNullException(nameof(processLifetimeManager));
            
            // A missing optional injection becomes an empty array, so loops over managers do
            // nothing and the monitor is never started.
            _socialManagers = socialManagers?.Select(s => new SocialManagerData{Manager = s}).ToArray() ?? Array.Empty<SocialManagerData>();
            
            _connectivityManager.OnConnectivityChanged += OnConnectivityChanged;
            _processLifetimeManager.OnStateChanged += OnProcessStateChanged;
            _processLifetimeManager.OnWillSuspend += OnWillSuspend;

            _ctsConnectivityOrProcessState = new CancellationTokenSource();

            _ctsOnDispose = new CancellationTokenSource();

            if (_socialManagers.Length > 0)
            {
                ResetConnectionAttempts();
                // Fire-and-forget; the loop runs until Dispose cancels its token.
                MonitorSocialManagersTask(_ctsOnDispose.Token).Forget();
            }
        }

        public void Dispose()
        {
            // Repeated calls do nothing. The public methods also check this flag first, because
            // both token sources are nulled here.
            if (_disposed) return;
            _disposed = true;
            
            _ctsOnDispose?.Cancel();
            _ctsOnDispose = null;

            _ctsConnectivityOrProcessState?.Cancel();
            _ctsConnectivityOrProcessState = null;

            _connectivityManager.OnConnectivityChanged -= OnConnectivityChanged;
            _processLifetimeManager.OnStateChanged -= OnProcessStateChanged;
            _processLifetimeManager.OnWillSuspend -= OnWillSuspend;
        }

        public void SetActivity(ActivityName name, in DynamicActivityData activityData = default)
        {
            if (_disposed) return;
            
            var stringName = EnumUtility<ActivityName>.GetName(name);
            // First throws if no manifest asset has the enum's name.
            var newActivity = _activityManifest.Assets.First(activity => activity.Name == stringName);
            
            // Nothing is sent when the same activity with equal data is set again.
            if (newActivity == _currentActivity && activityData == _currentDynamicActivityData)
            {
                return;
            }

            _currentActivity = newActivity;
            _currentDynamicActivityData = activityData;
            // A null result marks this as a set rather than a stop.
            TryRefreshActivity(null, _ctsConnectivityOrProcessState.Token).Forget();
        }

        public void StopCurrentActivity(ActivityResult result)
        {
            if (_disposed) return;
            
            _currentActivity = null;
            _currentDynamicActivityData = default;
            TryRefreshActivity(result, _ctsConnectivityOrProcessState.Token).Forget();
        }

        private void OnWillSuspend(List<UniTask> tasks, CancellationToken cancellationToken)
        {
            // Counters are cleared so that after resume each manager gets its full set of sign-in
            // attempts again.
            ResetConnectionAttempts();
            
            foreach (var managerData in _socialManagers)
            {
                var manager = managerData.Manager;
                if (manager.SignedInUser != null)
                {
                    // The sign-out tasks are only collected here; the caller awaits them before
                    // suspending.
                    tasks.Add(manager.SignOut(cancellationToken));
                }
            }
        }

        private void OnProcessStateChanged(ProcessState state)
        {
            // Only a move to Background cancels in-flight updates; other states leave the current
            // token in place.
            if (state == ProcessState.Background)
            {
                ResetConnectionAttempts();

                _ctsConnectivityOrProcessState?.Cancel();
                _ctsConnectivityOrProcessState = new CancellationTokenSource();
            }
        }

        private void OnConnectivityChanged(NetworkConnectivityStatus newStatus)
        {
            if (newStatus == NetworkConnectivityStatus.Reachable)
            {
                ResetConnectionAttempts();
            }

            // Every connectivity change cancels pending updates, but only a change to Reachable
            // re-enables sign-in for managers that had given up.
            _ctsConnectivityOrProcessState?.Cancel();
            _ctsConnectivityOrProcessState = new CancellationTokenSource();
        }

        private void ResetConnectionAttempts()
        {
            foreach (var managerData in _socialManagers)
            {
                managerData.ReconnectAttempts = 0;
                managerData.ReconnectTimer = 0;
            }
        }

        private async UniTask TryRefreshActivity(ActivityResult? result, CancellationToken cancellationToken)
        {
            // While backgrounded or offline nothing is sent. The stored activity stays and is
            // pushed again to a manager when the monitor loop next signs it in.
            if (_processLifetimeManager.ProcessState != ProcessState.Foreground
                && _processLifetimeManager.ProcessState != ProcessState.Gamescope)
            {
                return;
            }
            
            if (_connectivityManager.Status != NetworkConnectivityStatus.Reachable)
            {
                return;
            }
            
            if (_currentActivity is not null)
            {
                PlatformLogger.LogVerbose($"Setting activity to {_currentActivity.Name}", Domain.UX);
            }
            else
            {
                PlatformLogger.LogVerbose($"Stopping current activity", Domain.UX);
            }

            // The pooled list goes back to the pool when the method exits, which is after all
            // per-manager tasks finish.
            using var _ = UnityEngine.Pool.ListPool<UniTask>.Get(out var setActivityTasks);
            foreach (var managerData in _socialManagers)
            {
                setActivityTasks.Add(TryRefreshActivity(managerData.Manager, result, cancellationToken));
            }
            
            await UniTask.WhenAll(setActivityTasks);
        }

        private async UniTask TryRefreshActivity(ISocialManager socialManager, ActivityResult? result, CancellationToken cancellationToken)
        {
            if (!socialManager.SupportsFeature(SocialManagerFeature.ActivityPresence))
            {
                return;
            }
            
            // Don't try to change the activity or stop the activity if the user isn't signed in.
            if (socialManager.SignedInUser == null)
            {
                return;
            }

            // Failures are caught per manager, so one manager's error never faults WhenAll for the
            // others. Cancellation from the token is also an Exception and gets logged here as an
            // error.
            try
            {
                if (_currentActivity is not null)
                {
                    await socialManager.SetActivity(_currentActivity, _currentDynamicActivityData, cancellationToken);
                }
                else
                {
                    // Only called with a non-null result when no activity is set;
                    // StopCurrentActivity always supplies one.
                    await socialManager.StopCurrentActivity(result.Value, cancellationToken);
                }
            }
            catch (Exception e)
            {
                PlatformLogger.LogError($"Failed to update activity for {socialManager.GetType().Name}: {e.Message}");
            }
        }

        private async UniTask MonitorSocialManagersTask(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                // Wait until we're online and in a valid state
                if (_connectivityManager.Status != NetworkConnectivityStatus.Reachable
                    || (_processLifetimeManager.ProcessState != ProcessState.Foreground && _processLifetimeManager.ProcessState != ProcessState.Gamescope))
                {
                    await UniTask.NextFrame(cancellationToken);
                    continue;
                }

                foreach (var managerData in _socialManagers)
                {
                    var manager = managerData.Manager;
                    // Managers that used up their attempts are skipped until
                    // ResetConnectionAttempts runs again on Reachable, suspend or Background.
                    if (manager.SignedInUser == null && managerData.ReconnectAttempts < MAX_RECONNECT_ATTEMPTS)
                    {
                        if (managerData.ReconnectTimer > 0)
                        {
                            // Decremented by unscaled frame time, so time scale changes such as
                            // pause do not stretch the backoff.
                            managerData.ReconnectTimer -= Time.unscaledDeltaTime;
                        }
                        else
                        {
                            var timeoutCts = new CancellationTokenSource();
                            timeoutCts.CancelAfterSlim(TimeSpan.FromSeconds(TIMEOUT_SECONDS), DelayType.UnscaledDeltaTime, PlayerLoopTiming.Update);
                            // Linking makes the attempt end on either the timeout or Dispose.
                            using var cts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, cancellationToken);
                            try
                            {
                                PlatformLogger.LogVerbose($"Attempting to sign in to {manager.GetType().Name}...", Domain.UX);
                                await manager.SignInPrimary(false, cts.Token);
                                PlatformLogger.LogInfo($"Signed in to {manager.GetType().Name}", Domain.UX);

                                if (_currentActivity is not null)
                                {
                                    // Only the manager that just signed in gets the current
                                    // activity; the others already have it.
                                    TryRefreshActivity(manager, null, _ctsConnectivityOrProcessState.Token).Forget();
                                }
                                // A success skips the failure counting below and moves on to the
                                // next manager.
                                continue;
                            }
                            catch (OperationCanceledException)
                            {
                                // A timeout counts as a failed attempt. Any other cancellation
                                // comes from Dispose and is rethrown, which ends the loop.
                                if (timeoutCts.IsCancellationRequested)
                                {
                                    PlatformLogger.LogVerbose($"Sign in attempt to {manager.GetType().Name} timed out", Domain.UX);
                                }
                                else
                                {
                                    throw;
                                }
                            }
                            catch (Exception e)
                            {
                                PlatformLogger.LogInfo($"Failed to sign in to {manager.GetType().Name}: {e.Message}");
                            }

                            // For example, the first failure gives attempts 1 and a 30 s delay,
                            // the second gives 2 and 60 s, and the third reaches 3 and stops
                            // retrying.
                            if (++managerData.ReconnectAttempts >= MAX_RECONNECT_ATTEMPTS)
                            {
                                PlatformLogger.LogInfo($"Abandoning reconnect attempts for {manager.GetType().Name} after {MAX_RECONNECT_ATTEMPTS}");
                                continue;
                            }

                            var delay = managerData.ReconnectAttempts * REATTEMPT_RATE_SECONDS;
                            PlatformLogger.LogInfo($"Rescheduling reconnect attempt ({managerData.ReconnectAttempts}/{MAX_RECONNECT_ATTEMPTS}) " +
                                                   $"for {manager.GetType().Name} in {delay} seconds.");
                            managerData.ReconnectTimer = delay;
                        }
                    }
                }

                await UniTask.NextFrame(cancellationToken);
            }
        }

        
        /// <summary>
        /// The explicit interface member forwards to the public method, keeping its disposed check
        /// and duplicate check.
        /// </summary>
        void IActivityManager.SetActivity(ActivityName name, in DynamicActivityData activityData)
            => SetActivity(name, activityData);
    }
}
