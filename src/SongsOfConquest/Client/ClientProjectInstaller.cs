using Fennelia.Sound;
using Fennelia.Utilities;
using SongsOfConquest.Addons;
using SongsOfConquest.Common.Localization;
using SongsOfConquest.Modding;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.Client.UI;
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
            Container.BindInterfacesTo<PlatformManager>().AsSingle();
            Container.BindInterfacesTo<UserPrivilegeManager>().AsSingle();
            Container.BindInterfacesTo<UISelectionLayerStack>().AsSingle();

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
            // Gamepads are unlocked, so a pad's button switches the input to gamepad mode.
            Container.BindInterfacesTo<ClientSettings>().AsSingle().WithArguments(true);

            Container.Bind<ILanguageManifest>().FromInstance(Resources.Load<LanguageManifest>(nameof(LanguageManifest)));
            Container.BindInterfacesTo<LocalizationManifest>().AsSingle();
            Container.BindInterfacesTo<I2LocalizationHandler>().AsSingle();
            Container.BindInterfacesTo<ModReloader>().AsSingle();
            Container.BindInterfacesTo<Fennelia.GameConfig.GameConfig>().AsSingle();
            Container.BindInterfacesTo<PlatformUtility>().AsSingle();
            Container.BindInterfacesTo<LocalRelationshipDatabase>().AsSingle();
            Container.BindInterfacesTo<UserRelationshipManager>().AsSingle();
            Container.BindInterfacesTo<VirtualKeyboard>().AsSingle();
            Container.BindInterfacesTo<FileSystemManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Fennelia.Client.InputManagement.GamepadGlobalHotkeys>().AsSingle();
            InstallSystemPopups();
        }

        /// <summary>
        /// The popup views live under the popup canvas, which hides itself until a popup shows.
        /// </summary>
        private void InstallSystemPopups()
        {
            var canvas = new GameObject(nameof(SystemPopupCanvas), typeof(Canvas));
            DontDestroyOnLoad(canvas);
            Container.BindInterfacesTo<SystemPopupBlocker>().FromInstance(AddView<SystemPopupBlocker>(canvas));
            Container.BindInterfacesTo<SystemPopup>().FromInstance(AddView<SystemPopup>(canvas));
            Container.BindInterfacesTo<EULAPopup>().FromInstance(AddView<EULAPopup>(canvas));
            Container.BindInterfacesTo<SystemPopupCanvas>().FromInstance(canvas.AddComponent<SystemPopupCanvas>());
            Container.BindInterfacesTo<SystemPopupManager>().AsSingle();
        }

        private static T AddView<T>(GameObject canvas) where T : Component
        {
            var view = new GameObject(typeof(T).Name);
            view.transform.SetParent(canvas.transform, false);
            return view.AddComponent<T>();
        }
    }
}
