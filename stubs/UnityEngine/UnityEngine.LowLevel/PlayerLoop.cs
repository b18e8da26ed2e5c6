// Stand-in for UnityEngine.LowLevel: the player loop (a tree of systems run in order each frame) that UniTask extends.
using System;
using System.Collections.Generic;
using UnityEngine.PlayerLoop;

namespace UnityEngine.LowLevel
{
    public struct PlayerLoopSystem
    {
        public delegate void UpdateFunction();

        public Type type;
        public PlayerLoopSystem[] subSystemList;
        public UpdateFunction updateDelegate;
        public IntPtr updateFunction;
        public IntPtr loopConditionFunction;

        public override string ToString() => type?.Name;
    }

    /// <summary>
    /// This stub's default loop has one to three steps per phase, and each engine step runs through
    /// updateDelegate. Unity's default loop has many more steps, and its engine steps have a null
    /// updateDelegate and run through native updateFunction pointers.
    /// </summary>
    public static class PlayerLoop
    {
        private static PlayerLoopSystem s_Current = GetDefaultPlayerLoop();

        internal static PlayerLoopSystem Current => s_Current;

        // The engine's own steps sit in the systems where Unity runs them.
        public static PlayerLoopSystem GetDefaultPlayerLoop() => Phase(null,
            Phase(typeof(TimeUpdate), Step(typeof(TimeUpdate.WaitForLastPresentationAndUpdateTime), null)),
            Phase(typeof(Initialization), Step(typeof(Initialization.PlayerUpdateTime), null)),
            Phase(typeof(EarlyUpdate), Step(typeof(EarlyUpdate.UpdatePreloading), SceneManagement.SceneManager.ProcessLoads)),
            Phase(typeof(FixedUpdate),
                Step(typeof(FixedUpdate.ScriptRunBehaviourFixedUpdate), Engine.RunFixedUpdate),
                Step(typeof(FixedUpdate.ScriptRunDelayedFixedFrameRate), () => Coroutines.Run(Coroutine.Wait.Fixed))),
            Phase(typeof(PreUpdate), Step(typeof(PreUpdate.UpdateVideo), null)),
            Phase(typeof(Update),
                Step(typeof(Update.ScriptRunBehaviourUpdate), Engine.RunUpdate),
                Step(typeof(Update.ScriptRunDelayedDynamicFrameRate), () => Coroutines.Run(Coroutine.Wait.NextFrame)),
                Step(typeof(Update.ScriptRunDelayedTasks), Invokes.Run)),
            Phase(typeof(PreLateUpdate), Step(typeof(PreLateUpdate.ScriptRunBehaviourLateUpdate), Engine.RunLateUpdate)),
            Phase(typeof(PostLateUpdate),
                Step(typeof(PostLateUpdate.FinishFrameRendering), () =>
                {
                    Camera.RenderAll();
                    Coroutines.Run(Coroutine.Wait.EndOfFrame);
                })));

        public static PlayerLoopSystem GetCurrentPlayerLoop() => Copy(s_Current);

        public static void SetPlayerLoop(PlayerLoopSystem loop) => s_Current = Copy(loop);

        private static PlayerLoopSystem Phase(Type type, params PlayerLoopSystem[] steps) =>
            new PlayerLoopSystem { type = type, subSystemList = steps };

        private static PlayerLoopSystem Step(Type type, PlayerLoopSystem.UpdateFunction update) =>
            new PlayerLoopSystem { type = type, updateDelegate = update };

        private static PlayerLoopSystem Copy(PlayerLoopSystem system)
        {
            if (system.subSystemList != null)
            {
                var list = new List<PlayerLoopSystem>();
                foreach (PlayerLoopSystem sub in system.subSystemList)
                {
                    list.Add(Copy(sub));
                }
                system.subSystemList = list.ToArray();
            }
            return system;
        }
    }
}
