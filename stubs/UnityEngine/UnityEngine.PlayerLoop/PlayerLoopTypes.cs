// Stand-in for UnityEngine.PlayerLoop: marker types naming the player loop's phases and the engine steps inside them.
namespace UnityEngine.PlayerLoop
{
    /// <summary>
    /// Each phase here declares only the steps the stub loop uses. Unity declares many more step
    /// types under each phase.
    /// </summary>
    public struct TimeUpdate
    {
        public struct WaitForLastPresentationAndUpdateTime { }
    }

    public struct Initialization
    {
        public struct PlayerUpdateTime { }
    }

    public struct EarlyUpdate
    {
        public struct UpdatePreloading { }
    }

    public struct FixedUpdate
    {
        public struct ScriptRunBehaviourFixedUpdate { }
        public struct ScriptRunDelayedFixedFrameRate { }
    }

    public struct PreUpdate
    {
        public struct UpdateVideo { }
    }

    public struct Update
    {
        public struct ScriptRunBehaviourUpdate { }
        public struct ScriptRunDelayedDynamicFrameRate { }
        public struct ScriptRunDelayedTasks { }
    }

    public struct PreLateUpdate
    {
        public struct ScriptRunBehaviourLateUpdate { }
    }

    public struct PostLateUpdate
    {
        public struct FinishFrameRendering { }
    }
}
