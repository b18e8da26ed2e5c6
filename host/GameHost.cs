// The start: plays the engine's part in booting the client, as Unity would load the first scene
// and run the project context's installers. The program and the tests boot through this class.
using System;
using System.Collections.Generic;
using System.Reflection;
using Bitwave.Platform;
using Client.Settings;
using Cysharp.Threading.Tasks;
using Fennelia.Sound;
using ModIOBrowser;
using SongsOfConquest.Client;
using SongsOfConquest.Client.Menu;
using SongsOfConquest.SocialPlatforms;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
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
            Install(LoadInputProjectInstaller());
            Install(Resources.Load<NeutralArmySettingsInstaller>(nameof(NeutralArmySettingsInstaller)));
            // The scene installers, as a scene would hold them.
            var scene = new GameObject("SceneContextInstallers");
            Install(scene.AddComponent<SceneLoadingWaiterInstaller>());
            Install(scene.AddComponent<SoundBankSceneLoaderInstaller>());
            Context.Start();
        }

        /// <summary>
        /// Loads the platform manifest and awaits PlatformInstaller.Initialize, running frames
        /// meanwhile. The store credentials stay encrypted: the manifest gets its settings wrapper
        /// without them, as the stand-in platforms need none.
        /// </summary>
        private static void StartPlatform()
        {
            // Each boot starts the platform over, as a new process (or the engine's domain reload) would.
            foreach (var field in typeof(PlatformInstaller).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsLiteral && !field.IsInitOnly)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
            var manifest = Resources.Load<PlatformManifest>(nameof(PlatformManifest));
            SetField(manifest, "_platformSettingsWrapper",
                new PlatformManifest.PlatformSettingsWrapper(false, null, null, null, ScriptableObject.CreateInstance<PlatformSettings>()));
            manifest.ModIOBrowserPrefab = new GameObject("ModIOBrowser", typeof(Browser));
            Object.DontDestroyOnLoad(manifest.ModIOBrowserPrefab);

            var initialize = PlatformInstaller.Initialize(manifest);
            while (initialize.Status == UniTaskStatus.Pending)
            {
                FrameDriver.RunFrame();
            }
            initialize.GetAwaiter().GetResult();
        }

        /// <summary>
        /// The input installer asset with the references that the engine would deserialize: the
        /// actions asset read from its JSON, and the event system prefab. The machine's keyboard
        /// and mouse are there before the game starts.
        /// </summary>
        private static InputProjectInstaller LoadInputProjectInstaller()
        {
            if (Keyboard.current == null)
            {
                InputSystem.AddDevice<Keyboard>();
                InputSystem.AddDevice<Mouse>();
            }

            var installer = Resources.Load<InputProjectInstaller>(nameof(InputProjectInstaller));
            var actions = InputActionAsset.FromJson(Resources.Load<TextAsset>("InputActions").text);
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            Object.DontDestroyOnLoad(prefabs);
            var eventSystem = new GameObject("EventSystem", typeof(EventSystem), typeof(InputSystemUIInputModule));
            eventSystem.transform.SetParent(prefabs.transform);
            SetField(installer, "_inputActions", actions);
            SetField(installer, "_eventSystemPrefab", eventSystem.GetComponent<EventSystem>());
            return installer;
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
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
