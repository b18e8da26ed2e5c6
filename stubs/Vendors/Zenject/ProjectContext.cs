// Stand-in for Zenject.ProjectContext: the root container that the host installs, starts, ticks (by frames) and disposes.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public sealed class ProjectContext : IDisposable
    {
        private readonly GameObject _gameObject;
        private readonly ContextKernel _kernel;

        // Makes the container and a DontDestroyOnLoad "ProjectContext" GameObject whose kernel ticks after Start.
        public ProjectContext()
        {
            Container = new DiContainer();
            _gameObject = new GameObject("ProjectContext");
            Object.DontDestroyOnLoad(_gameObject);
            _kernel = _gameObject.AddComponent<ContextKernel>();
            Instance = this;
        }

        // The live project context; GameObjectContexts that were not injected use it as their parent.
        public static ProjectContext Instance { get; private set; }

        public DiContainer Container { get; }

        public void Install(Action<DiContainer> install) => install(Container);

        // A MonoInstaller, a ScriptableObjectInstaller or an InstallerBase instance: injected, then InstallBindings.
        public void Install(IInstaller installer)
        {
            Container.Inject(installer);
            installer.InstallBindings();
        }

        // Makes the NonLazy bindings and every lifecycle object, calls Initialize; ticks run from the next frame's Update.
        public void Start() => _kernel.Boot(Container);

        // Calls Dispose on everything bound as IDisposable (reverse binding order) and destroys the context's GameObject.
        public void Dispose()
        {
            _kernel.TearDown();
            if (_gameObject != null)
            {
                Object.DestroyImmediate(_gameObject);
            }
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
