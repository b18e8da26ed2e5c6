// Stand-in for the engine's media updates: particle systems, audio sources and video players advance once a frame.
using System.Collections.Generic;
using UnityEngine.LowLevel;

namespace UnityEngine
{
    internal interface IMediaClocked
    {
        void Tick();
    }

    internal static class MediaClock
    {
        private static readonly List<Component> s_Items = new List<Component>();

        internal static void Add(Component item) => s_Items.Add(item);

        // Runs in the player loop's PreUpdate.UpdateVideo step; destroyed components drop out.
        internal static void Tick()
        {
            s_Items.RemoveAll(c => !c.IsAlive);
            foreach (Component c in s_Items.ToArray())
            {
                if (c.IsAlive)
                {
                    ((IMediaClocked)c).Tick();
                }
            }
        }

        // Puts Tick into the player loop's empty UpdateVideo step, as the engine registers its own systems at start.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Register()
        {
            PlayerLoopSystem loop = LowLevel.PlayerLoop.GetCurrentPlayerLoop();
            if (Hook(ref loop))
            {
                LowLevel.PlayerLoop.SetPlayerLoop(loop);
            }
        }

        private static bool Hook(ref PlayerLoopSystem system)
        {
            if (system.type == typeof(UnityEngine.PlayerLoop.PreUpdate.UpdateVideo))
            {
                bool empty = system.updateDelegate == null;
                system.updateDelegate ??= Tick;
                return empty;
            }
            for (int i = 0; i < (system.subSystemList?.Length ?? 0); i++)
            {
                if (Hook(ref system.subSystemList[i]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
