// The start's entry point: boots the client, runs frames until a frame count or the end of
// standard input, reports, shuts down. Usage: Host [--frames N] [--data DIR]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Zenject;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // -1 means no frame count was given, so the host runs frames until standard input
            // ends. "--frames 0" runs no frames at all.
            var frames = -1;
            // The loop stops one short of the end so each flag has a value after it. A flag given
            // as the last argument is ignored, and a repeated flag keeps its last value.
            for (var i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--frames")
                {
                    // int.Parse throws on a value that is not a whole number.
                    frames = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--data")
                {
                    // The directory is made absolute against the current directory before it goes
                    // into the process environment, and this happens before the host boots.
                    Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.GetFullPath(args[i + 1]));
                }
            }

            // Disposing quits the frame driver and disposes the context, even if running frames
            // throws.
            using (var host = new GameHost())
            {
                Console.WriteLine($"Installed: {string.Join(", ", host.Installed)}");
                Console.WriteLine($"Initialized: {Names(host.Container.ResolveAll<IInitializable>())}");
                Console.WriteLine($"Ticking: {Names(host.Container.ResolveAll<ITickable>())}");
                Console.WriteLine($"Disposed at the end: {Names(host.Container.ResolveAll<IDisposable>())}");
                if (frames >= 0)
                {
                    host.RunFrames(frames);
                }
                else
                {
                    // One frame each 1/60 s until standard input ends.
                    var ended = false;
                    // ReadToEnd blocks, so it runs on a background thread that does not keep the
                    // process alive. Volatile makes the flag's change visible to the frame loop on
                    // the main thread.
                    new Thread(() => { Console.In.ReadToEnd(); Volatile.Write(ref ended, true); }) { IsBackground = true }.Start();
                    while (!Volatile.Read(ref ended))
                    {
                        host.RunFrames(1);
                        // The 16 ms pause gives about 60 frames a second, minus the time each
                        // frame itself takes.
                        Thread.Sleep(16);
                    }
                }

                Console.WriteLine($"Ran {host.FramesRun} frames.");
                Console.WriteLine($"Data: {Application.persistentDataPath}");
                Console.WriteLine($"Logs: {Path.Combine(Application.persistentDataPath, "Logs")}");
            }

            return 0;
        }

        /// <summary>
        /// Distinct lists each type name once, even when several resolved instances share a type.
        /// </summary>
        private static string Names<T>(IEnumerable<T> services) => string.Join(", ", services.Select(s => s.GetType().Name).Distinct());
    }
}
