using Fennelia.Sound;
using Fennelia.Utilities;
using SongsOfConquest.Addons;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.SocialPlatforms;
using SongsOfConquest.Utilities;
using UnityEngine;
using Zenject;

namespace SongsOfConquest.Client
{
    /// <summary>
    /// The project context's installer: the services that live for the whole run of the client.
    /// </summary>
    public class ClientProjectInstaller : MonoInstaller<ClientProjectInstaller>
    {
        public override void InstallBindings()
        {
            LogInstaller.Install(Container);
            PlatformInstaller.Install(Container);
            AddonInstaller.Install(Container);

            Container.BindInterfacesTo<UnityPlayerPrefs>().AsSingle();
            Container.BindInterfacesTo<UnityTime>().AsSingle();
            Container.BindInterfacesTo<AsyncTaskProcessor>().AsSingle();
            Container.BindInterfacesTo<CameraLookup>().AsSingle();
            Container.Bind<IWwiseSoundBankManifest>().FromInstance(Resources.Load<WwiseSoundBankManifest>(nameof(WwiseSoundBankManifest)));
            Container.BindInterfacesTo<WwiseSoundBankLoader>().AsSingle();

            Container.BindInterfacesTo<CommandLineArgumentsProvider>().AsSingle();
            Container.BindInterfacesTo<LaunchSettings>().AsSingle();
            Container.BindInterfacesTo<ClientCheats>().AsSingle();
            Container.BindInterfacesTo<ClientDebugSettings>().AsSingle();
            // The gamepad settings stay locked on this platform.
            Container.BindInterfacesTo<ClientSettings>().AsSingle().WithArguments(false);
        }
    }
}
