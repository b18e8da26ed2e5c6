// Stand-in for the engine's main loop: the host and tests call it to run frames, quit, or start over.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.LowLevel;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class FrameDriver
    {
        private static readonly string[] s_LoadOrder =
            { "SubsystemRegistration", "AfterAssembliesLoaded", "BeforeSplashScreen", "BeforeSceneLoad", "AfterSceneLoad" };

        private static bool s_Initialized;

        public static float DeltaTime { get; set; } = 1f / 60f;

        // One frame: advance Time, run the player loop's systems (fixed steps as many times as they are due), then the destroy queue.
        public static void RunFrame()
        {
            EnsureInitialized();
            // A target frame rate makes a quicker frame wait for its turn.
            int fixedSteps = Time.Advance(Application.targetFrameRate > 0 ? Math.Max(DeltaTime, 1f / Application.targetFrameRate) : DeltaTime);
            foreach (PlayerLoopSystem phase in LowLevel.PlayerLoop.Current.subSystemList ?? Array.Empty<PlayerLoopSystem>())
            {
                if (phase.type == typeof(UnityEngine.PlayerLoop.FixedUpdate))
                {
                    for (int i = 0; i < fixedSteps; i++)
                    {
                        Time.BeginFixedStep();
                        Run(phase);
                        Time.s_InFixedStep = false;
                    }
                }
                else
                {
                    Run(phase);
                }
            }
            Engine.ProcessDestroyQueue();
        }

        public static void Quit()
        {
            Engine.Quit();
            Application.RaiseQuitting();
        }

        // For tests: every object destroyed now, pending work dropped, one new empty active scene, clocks at zero.
        public static void Reset()
        {
            Engine.DestroyAll();
            Coroutines.Clear();
            Invokes.Clear();
            SceneManager.Reset();
            Time.Reset();
            Application.targetFrameRate = -1;
        }

        private static void Run(PlayerLoopSystem system)
        {
            try
            {
                system.updateDelegate?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            foreach (PlayerLoopSystem sub in system.subSystemList ?? Array.Empty<PlayerLoopSystem>())
            {
                Run(sub);
            }
        }

        // Before the first object or frame, as Unity does at start: every [RuntimeInitializeOnLoadMethod] in load-type order.
        internal static void EnsureInitialized()
        {
            if (s_Initialized)
            {
                return;
            }
            s_Initialized = true;
            var methods = new List<(int order, MethodInfo method)>();
            foreach (Assembly assembly in ScriptAssemblies())
            {
                foreach (Type type in LoadableTypes(assembly))
                {
                    if (type.ContainsGenericParameters)
                    {
                        continue;
                    }
                    foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attribute != null && m.GetParameters().Length == 0)
                        {
                            methods.Add((Array.IndexOf(s_LoadOrder, attribute.loadType.ToString()), m));
                        }
                    }
                }
            }
            foreach ((int _, MethodInfo m) in methods.OrderBy(x => x.order))
            {
                try
                {
                    m.Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        // The loaded assemblies and those they reference (loaded now, as .NET loads lazily) that build on this engine.
        private static IEnumerable<Assembly> ScriptAssemblies()
        {
            Assembly engine = typeof(Object).Assembly;
            string engineName = engine.GetName().Name;
            var seen = new Dictionary<string, Assembly>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                Assembly a = queue.Dequeue();
                if (a.IsDynamic || !seen.TryAdd(a.FullName, a))
                {
                    continue;
                }
                foreach (AssemblyName r in a.GetReferencedAssemblies())
                {
                    if (!seen.ContainsKey(r.FullName) && !IsFramework(r.Name))
                    {
                        try
                        {
                            queue.Enqueue(Assembly.Load(r));
                        }
                        catch (Exception)
                        {
                            // A reference that is not shipped cannot hold script code for this engine.
                        }
                    }
                }
            }
            return seen.Values.Where(a => a == engine || a.GetReferencedAssemblies().Any(r => r.Name == engineName));
        }

        private static bool IsFramework(string name) =>
            name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal)
            || name == "netstandard" || name == "mscorlib";

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
