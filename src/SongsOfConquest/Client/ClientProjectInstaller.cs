/*
 * Registers the client's long-lived services in the project container: most are singletons bound
 * by interface, a few manifests are assets loaded from Resources by their type name, and the UI,
 * sound, cutscene and popup objects are built in code as minimal GameObjects kept across scene
 * loads. InstallBindings runs every step in a fixed order. InstallUIWidgets creates the hidden
 * root _widgetPrefabs, which Widget and Holding parent every widget to, so it must run before
 * InstallSound, which also calls Widget. Holding and the time entry fill private fields through
 * reflection, so renaming one of those fields breaks the boot at run time, not at compile time.
 */
using System;
using System.Reflection;
using Fennelia.Client.InputManagement;
using Fennelia.GameConfig;
using Fennelia.Selection;
using Fennelia.Sound;
using Fennelia.Utilities;
using RenderHeads.Media.AVProVideo;
using SongsOfConquest.Addons;
using SongsOfConquest.Client.Audio;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Client.View.Effects;
using SongsOfConquest.Common;
using SongsOfConquest.Common.Details;
using SongsOfConquest.Common.Localization;
using SongsOfConquest.Common.Map;
using SongsOfConquest.Common.Utilities;
using SongsOfConquest.Modding;
using SongsOfConquest.SocialPlatforms;
using SongsOfConquest.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SongsOfConquest.Client
{
    /// <summary>
    /// The project context's installer: the services that live for the whole run of the client.
    /// </summary>
    public class ClientProjectInstaller : MonoInstaller<ClientProjectInstaller>
    {
        /// <summary>
        /// The hidden root that every Widget is parented to; it is null until InstallUIWidgets
        /// runs, so Widget and Holding can only be called after that.
        /// </summary>
        private GameObject _widgetPrefabs;

        /// <summary>
        /// BindInterfacesTo binds a class only under the interfaces it implements, so asking for
        /// the class itself fails to resolve unless the binding also names it, as the gamepad
        /// hotkeys and AVPro bindings do.
        /// </summary>
        public override void InstallBindings()
        {
            // These three take the container and add their own bindings, instead of being bound as
            // services themselves.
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
            // The asset is found in a Resources folder under the type's name and bound as one
            // shared instance; the language and effects manifests follow the same pattern.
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
            Container.BindInterfacesTo<GameConfig>().AsSingle();
            Container.BindInterfacesTo<PlatformUtility>().AsSingle();
            Container.BindInterfacesTo<LocalRelationshipDatabase>().AsSingle();
            Container.BindInterfacesTo<UserRelationshipManager>().AsSingle();
            Container.BindInterfacesTo<VirtualKeyboard>().AsSingle();
            Container.BindInterfacesTo<FileSystemManager>().AsSingle();
            // Also resolvable as its own class, not only through its interfaces.
            Container.BindInterfacesAndSelfTo<GamepadGlobalHotkeys>().AsSingle();
            InstallUIWidgets();
            // Special effects: the manifest of effect blueprints, the manager that plays them, and the signal relay.
            Container.Bind<ISpecialEffectsManifest>().FromInstance(Resources.Load<SpecialEffectsManifest>(nameof(SpecialEffectsManifest)));
            Container.BindInterfacesTo<SpecialEffectsManager>().AsSingle();
            // Bound only under its own class, with no interfaces.
            Container.Bind<SpecialAffectSignals>().AsSingle();
            // The selection outline thickness goes to the shaders each frame.
            Container.BindInterfacesTo<OutlineUpdaterProvider>().AsSingle();
            Container.BindInterfacesTo<OutlineUpdater>().AsSingle();
            // Display: the screen wrapper and the resolution lists. Cutscenes: Unity's player (the IVideoPlayer) drawing
            // into a raw image of its own, and AVPro's player, by its own type, on a media player beside it.
            Container.BindInterfacesTo<UnityScreen>().AsSingle();
            Container.BindInterfacesTo<ResolutionRetriever>().AsSingle();
            var cutscene = new GameObject("CutscenePlayer");
            // DontDestroyOnLoad keeps this object, and with it both components handed to the
            // players, alive across scene loads.
            DontDestroyOnLoad(cutscene);
            Container.BindInterfacesTo<UnityVideoPlayer>().AsSingle().WithArguments(cutscene.AddComponent<RawImage>());
            // Listing the three contracts in one AsSingle binding gives them one shared instance;
            // IInitializable and IDisposable make Zenject call its Initialize at start and Dispose
            // at teardown, while its other interfaces stay unbound.
            Container.Bind(typeof(AVProVideoPlayer), typeof(IInitializable), typeof(IDisposable)).To<AVProVideoPlayer>().AsSingle()
                .WithArguments(cutscene.AddComponent<MediaPlayer>());
            // Camera requests, and saves: JSON through the platform file system, GZip-packed (the "Fast" level writes).
            Container.BindInterfacesTo<CameraSignals>().AsSingle();
            Container.BindInterfacesTo<UnityJsonSerializer>().AsSingle();
            // A request for ICompressionUtility without an Id gets the smallest-size packer; only
            // a request marked with Id "Fast" gets the fastest one.
            Container.Bind<ICompressionUtility>().To<GZipCompressionUtility>().AsSingle();
            Container.Bind<ICompressionUtility>().WithId("Fast").To<FastGZipCompressionUtility>().AsSingle();
            Container.BindInterfacesTo<LocalFileSerializer>().AsSingle();
            Container.BindInterfacesTo<ObjectSerializer>().AsSingle();
            InstallSystemPopups();
            InstallSound();
        }

        /// <summary>
        /// The sound manager with its emitter pool, debug markers and mod sounds, the music, and the listener: an
        /// object of its own that the listener controller moves, with a blank debug sprite.
        /// </summary>
        private void InstallSound()
        {
            // The emitter pool instantiates copies of this widget, which carries only a
            // RectTransform and the WwiseGameObject.
            Container.BindMemoryPool<WwiseGameObject, WwiseGameObject.Pool>().FromComponentInNewPrefab(Widget(typeof(WwiseGameObject)));
            // Holding puts the UITextMesh in the debug behaviour's _debugText, on the same object.
            Container.BindMemoryPool<WwiseEventControllerDebugBehaviour, WwiseEventControllerDebugBehaviour.Pool>()
                .FromComponentInNewPrefab(Holding(typeof(WwiseEventControllerDebugBehaviour), typeof(UITextMesh), "_debugText"));
            Container.BindInterfacesTo<WwiseGameObjectManager>().AsSingle();
            Container.BindInterfacesTo<CustomSoundProvider>().AsSingle();
            Container.BindInterfacesTo<SoundManager>().AsSingle();
            Container.BindInterfacesTo<MusicManager>().AsSingle();

            var listener = new GameObject("AudioListener");
            DontDestroyOnLoad(listener);
            // AudioListenerController receives this bound instance; the sprite prefab sits under
            // the inactive widget root, so the template itself never renders.
            Container.BindInstance(new AudioListenerController.Settings
            {
                ListenerTransform = listener.AddComponent<UnityTransform>(),
                DebugSpritePrefab = Widget(typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()
            });
            Container.BindInterfacesTo<AudioListenerController>().AsSingle();
        }

        /// <summary>
        /// The UI factories and pools make their widgets from the plainest prefabs: the widget and its parts, kept
        /// hidden.
        /// </summary>
        private void InstallUIWidgets()
        {
            _widgetPrefabs = new GameObject("UIWidgetPrefabs");
            _widgetPrefabs.SetActive(false);
            DontDestroyOnLoad(_widgetPrefabs);

            // plain and label are each one prefab shared by a factory and by pools below, so any
            // change to either reaches both.
            var plain = Widget(typeof(UITransform));
            var label = Widget(typeof(UIText), typeof(UITextMesh));
            Container.BindFactory<IUITransform, UITransformFactory>().FromComponentInNewPrefab(plain);
            Container.BindFactory<IUIText, UITextFactory>().FromComponentInNewPrefab(label);
            Container.BindFactory<IUITextMesh, UITextMeshFactory>().FromComponentInNewPrefab(Widget(typeof(UITextMesh)));
            Container.BindFactory<IUIImage, UIImageFactory>().FromComponentInNewPrefab(Widget(typeof(UIImage)));
            // The toggle and the text-mesh dropdown hold their label on a child, and the text-mesh field its keyboard settings, as
            // the prefab would.
            var toggle = Widget(typeof(UIToggle), typeof(Toggle));
            // Widget first parents the label to the hidden root; SetParent with worldPositionStays
            // false moves it under the toggle while keeping its local layout.
            Widget(typeof(UITextMesh)).transform.SetParent(toggle.transform, false);
            Container.BindFactory<IUIToggle, UIToggleFactory>().FromComponentInNewPrefab(toggle);
            var dropdown = Widget(typeof(UIDropdown), typeof(Dropdown));
            // The UGUI Dropdown builds its option list from its template, so the dropdown gets a
            // child RectTransform to point it at.
            var template = Widget(typeof(RectTransform)).GetComponent<RectTransform>();
            template.SetParent(dropdown.transform, false);
            dropdown.GetComponent<Dropdown>().template = template;
            Container.BindFactory<IUIDropdown, UIDropdownFactory>().FromComponentInNewPrefab(dropdown);
            var meshDropdown = Widget(typeof(UITextMeshDropdown), typeof(TMP_Dropdown));
            Widget(typeof(UITextMesh)).transform.SetParent(meshDropdown.transform, false);
            Container.BindFactory<IUITextMeshDropdown, UITextMeshDropdownFactory>().FromComponentInNewPrefab(meshDropdown);
            var field = Widget(typeof(UITextMeshInputField), typeof(TMP_InputField));
            // A fresh settings object, so the field's keyboard settings are not null.
            field.GetComponent<UITextMeshInputField>().VirtualKeyboardSettings = new InputFieldVirtualKeyboardSettings();
            Container.BindFactory<IUITextMeshInputField, UITextMeshInputFieldFactory>().FromComponentInNewPrefab(field);
            Container.BindFactory<IUIInputField, UIInputFieldFactory>().FromComponentInNewPrefab(Widget(typeof(UIInputField), typeof(InputField)));
            Container.BindMemoryPoolCustomInterface<IUITransform, UIPool<IUITransform>, IUIPool<IUITransform>>().FromComponentInNewPrefab(plain);
            Container.BindMemoryPoolCustomInterface<IUITransform, UITransformPool, IUITransformPool>().FromComponentInNewPrefab(plain);
            Container.BindMemoryPoolCustomInterface<IUIText, UITextPool, IUITextPool>().FromComponentInNewPrefab(label);

            // The time entry holds its two fields, the gamepad slider and the gamepad label on children, as the prefab would.
            var time = Widget(typeof(UITimeInputField));
            // The two time fields share this list of parts, but Widget runs once per slot, so each
            // field gets its own object.
            var entry = new[] { typeof(UITextMeshInputField), typeof(TMP_InputField) };
            var slots = new[] { ("_minutesInputfield", entry), ("_secondsInputfield", entry), ("_gamepadSlider", new[] { typeof(Slider) }),
                ("_gamepadLabel", new[] { typeof(UITextMesh) }) };
            foreach (var (slot, parts) in slots)
            {
                var part = Widget(parts);
                part.transform.SetParent(time.transform, false);
                // The private field gets the component of parts[0]: for the minutes and seconds
                // slots that is the UITextMeshInputField, not the TMP_InputField beside it, and
                // for "_gamepadSlider" it is the Slider. A renamed field makes GetField return
                // null, and this line throws.
                typeof(UITimeInputField).GetField(slot, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(time.GetComponent<UITimeInputField>(), part.GetComponent(parts[0]));
            }
            Container.BindFactory<IUITimeInputField, UITimeInputFieldFactory>().FromComponentInNewPrefab(time);

            // The details drawer and its parts; the divider and the space hold their part as the prefab would.
            Container.BindFactory<IDetailsImageDivider, DetailsImageDividerFactory>().FromComponentInNewPrefab(
                Holding(typeof(DetailsImageDivider), typeof(Image), "_dividerImage"));
            Container.BindFactory<IDetailsEmptySpace, DetailsEmptySpaceFactory>().FromComponentInNewPrefab(
                Holding(typeof(DetailsEmptySpace), typeof(LayoutElement), "_layoutElement"));
            Container.BindMemoryPool<DetailsBehaviour, DetailsBehaviour.Pool>().FromComponentInNewPrefab(Widget(typeof(DetailsBehaviour)));
            // Transient, so each resolve builds a new DetailsDrawer.
            Container.Bind<IDetailsDrawer>().To<DetailsDrawer>().AsTransient();
        }

        /// <summary>
        /// parts[0] names the object, so at least one type is required; an empty call fails on the
        /// index. The RectTransform is added before the parts, and each call makes a new object
        /// under _widgetPrefabs.
        /// </summary>
        private GameObject Widget(params Type[] parts)
        {
            var widget = new GameObject(parts[0].Name);
            widget.transform.SetParent(_widgetPrefabs.transform, false);
            widget.AddComponent<RectTransform>();
            foreach (var part in parts)
            {
                widget.AddComponent(part);
            }
            return widget;
        }

        /// <summary>
        /// Makes a widget carrying both components and stores the part in the widget's named
        /// non-public instance field. GetField searches only the widget type itself, so a private
        /// field declared on a base class is not found and the call throws.
        /// </summary>
        private GameObject Holding(Type widget, Type part, string field)
        {
            var made = Widget(widget, part);
            widget.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(made.GetComponent(widget), made.GetComponent(part));
            return made;
        }

        /// <summary>
        /// The popup views live under the popup canvas, which hides itself until a popup shows.
        /// </summary>
        private void InstallSystemPopups()
        {
            // The canvas object is created with a Canvas component, and the three views are added
            // as its children before any binding uses them.
            var canvas = new GameObject(nameof(SystemPopupCanvas), typeof(Canvas));
            DontDestroyOnLoad(canvas);
            Container.BindInterfacesTo<SystemPopupBlocker>().FromInstance(AddView<SystemPopupBlocker>(canvas));
            Container.BindInterfacesTo<SystemPopup>().FromInstance(AddView<SystemPopup>(canvas));
            Container.BindInterfacesTo<EULAPopup>().FromInstance(AddView<EULAPopup>(canvas));
            // SystemPopupCanvas goes on the canvas object itself, after the three views have been
            // attached as its children.
            Container.BindInterfacesTo<SystemPopupCanvas>().FromInstance(canvas.AddComponent<SystemPopupCanvas>());
            Container.BindInterfacesTo<SystemPopupManager>().AsSingle();
        }

        /// <summary>
        /// Each view gets its own child object; SetParent with false keeps the child's local
        /// transform instead of its world position.
        /// </summary>
        private static T AddView<T>(GameObject canvas) where T : Component
        {
            var view = new GameObject(typeof(T).Name);
            view.transform.SetParent(canvas.transform, false);
            return view.AddComponent<T>();
        }
    }
}
