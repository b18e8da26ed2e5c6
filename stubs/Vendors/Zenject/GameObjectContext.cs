// Stand-in for Zenject.GameObjectContext: a sub-container for one GameObject hierarchy, filled by its MonoInstallers.
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public class GameObjectContext : MonoBehaviour
    {
        private DiContainer _parentContainer;

        public IEnumerable<MonoInstaller> Installers { get; set; } = System.Array.Empty<MonoInstaller>();

        public DiContainer Container { get; private set; }

        [Inject]
        private void Construct(DiContainer parentContainer) => _parentContainer = parentContainer;

        // Installs, injects the MonoBehaviours below (nested contexts themselves, not their contents), then starts the lifecycle;
        // the sub-container is disposed when this GameObject is destroyed.
        public void Run()
        {
            if (Container != null)
            {
                return;
            }
            Container = new DiContainer(_parentContainer ?? ProjectContext.Instance?.Container ?? new DiContainer())
            {
                DefaultParent = transform,
            };
            foreach (MonoInstaller installer in Installers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (!(behaviour is MonoInstaller) && Owner(behaviour) == this)
                {
                    Container.Inject(behaviour);
                }
            }
            gameObject.AddComponent<ContextKernel>().Boot(Container);
        }

        // The closest GameObjectContext, other than the component itself, on its GameObject or above it.
        internal static GameObjectContext Owner(Component component)
        {
            for (Transform t = component.transform; t != null; t = t.parent)
            {
                var context = t.GetComponent<GameObjectContext>();
                if (context != null && context != component)
                {
                    return context;
                }
            }
            return null;
        }
    }
}
