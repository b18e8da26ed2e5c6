// Stand-in for Bitwave.Platform's process lifetime: the foreground/background state of the game process and the warning before it is suspended.
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Bitwave.Platform
{
    /// <summary>Active, Run and Foreground are names of one state from different library versions.</summary>
    public enum ProcessState
    {
        Background,
        PartiallyAccessible,
        Foreground,
        Active = Foreground,
        Run = Foreground,
        Gamescope
    }

    public interface IProcessLifetimeManager
    {
        ProcessState ProcessState { get; }

        event Action<ProcessState> OnStateChanged;

        /// <summary>Listeners add the work that must finish before the process is suspended.</summary>
        event Action<List<UniTask>, CancellationToken> OnWillSuspend;
    }

    /// <summary>Follows Unity's focus and pause messages; a desktop process starts in the foreground.</summary>
    public class UnityProcessLifetimeManager : MonoBehaviour, IProcessLifetimeManager
    {
        public ProcessState ProcessState { get; private set; } = ProcessState.Foreground;

        public event Action<ProcessState> OnStateChanged;

        public event Action<List<UniTask>, CancellationToken> OnWillSuspend;

        private void OnApplicationFocus(bool hasFocus)
        {
            SetState(hasFocus ? ProcessState.Foreground : ProcessState.PartiallyAccessible);
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                var tasks = new List<UniTask>();
                OnWillSuspend?.Invoke(tasks, CancellationToken.None);
                UniTask.WhenAll(tasks).Forget();
            }
            SetState(paused ? ProcessState.Background : ProcessState.Foreground);
        }

        private void SetState(ProcessState state)
        {
            if (state == ProcessState)
            {
                return;
            }
            ProcessState = state;
            OnStateChanged?.Invoke(state);
        }
    }
}
