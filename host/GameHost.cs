// The start: plays the engine's part in booting the client, as Unity would load the first scene
// and run the project context's installers. The program and the tests boot through this class.
using System;
using System.Collections.Generic;
using System.Reflection;
using Bitwave.Platform;
using Client.Settings;
using Cysharp.Threading.Tasks;
using ModIOBrowser;
using SongsOfConquest.Client;
using SongsOfConquest.SocialPlatforms;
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
            StartPlatform();
            Context = new ProjectContext();
            var installers = new GameObject("ProjectContextInstallers");
            Object.DontDestroyOnLoad(installers);
            Install(installers.AddComponent<ClientProjectInstaller>());
            Install(Resources.Load<NeutralArmySettingsInstaller>(nameof(NeutralArmySettingsInstaller)));
            // The scene installers, as a scene would hold them.
            Install(new GameObject("SceneContextInstallers").AddComponent<SceneLoadingWaiterInstaller>());
            Context.Start();
        }

        /// <summary>
        /// Loads the platform manifest and awaits PlatformInstaller.Initialize, running frames
        /// meanwhile. The store credentials stay encrypted: the manifest gets its settings wrapper
        /// without them, as the stand-in platforms need none.
        /// </summary>
        private static void StartPlatform()
        {
            var manifest = Resources.Load<PlatformManifest>(nameof(PlatformManifest));
            typeof(PlatformManifest).GetField("_platformSettingsWrapper", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(manifest, new PlatformManifest.PlatformSettingsWrapper(false, null, null, null, ScriptableObject.CreateInstance<PlatformSettings>()));
            manifest.ModIOBrowserPrefab = new GameObject("ModIOBrowser", typeof(Browser));
            Object.DontDestroyOnLoad(manifest.ModIOBrowserPrefab);

            var initialize = PlatformInstaller.Initialize(manifest);
            while (initialize.Status == UniTaskStatus.Pending)
            {
                FrameDriver.RunFrame();
            }
            initialize.GetAwaiter().GetResult();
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
