// The start: plays the engine's part in booting the client, as Unity would load the first scene
// and run the project context's installers. The program and the tests boot through this class.
using System;
using System.Collections.Generic;
using SongsOfConquest.Client;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Host
{
    public sealed class GameHost : IDisposable
    {
        public ProjectContext Context { get; }

        public DiContainer Container => Context.Container;

        /// <summary>
        /// The installers that ran, in order.
        /// </summary>
        public List<string> Installed { get; } = new List<string>();

        public int FramesRun { get; private set; }

        public GameHost()
        {
            Context = new ProjectContext();
            var installers = new GameObject("ProjectContextInstallers");
            Object.DontDestroyOnLoad(installers);
            Install(installers.AddComponent<ClientProjectInstaller>());
            Context.Start();
        }

        private void Install(IInstaller installer)
        {
            Context.Install(installer);
            Installed.Add(installer.GetType().Name);
        }

        public T Resolve<T>() => Container.Resolve<T>();

        public void RunFrames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                FrameDriver.RunFrame();
                FramesRun++;
            }
        }

        public void Dispose()
        {
            FrameDriver.Quit();
            Context.Dispose();
            FrameDriver.RunFrame();
        }
    }
}
