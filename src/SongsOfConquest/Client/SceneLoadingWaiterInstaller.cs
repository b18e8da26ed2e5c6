/*
 * Binds SceneLoadingWaiter as one shared instance under its interfaces and itself, created as soon
 * as the container is installed.
 */
using Zenject;

namespace SongsOfConquest.Client
{
    public class SceneLoadingWaiterInstaller : MonoInstaller<SceneLoadingWaiterInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<SceneLoadingWaiter>().AsSingle().NonLazy();
        }
    }
}
