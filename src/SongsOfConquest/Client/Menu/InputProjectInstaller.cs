/*
 * Sets up project-wide input: it creates a persistent "Input" object holding an instance of the
 * event system prefab, then registers the input manager, the touch, mouse and dynamic screen-input
 * services, and the icon settings. The UI input module and the action asset are bound only for
 * injection into UnityInputManager. Touch and mouse input tick ahead of default-order tickables.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using SongsOfConquest.Client.InputManagement;
using Zenject;
using SongsOfConquest.Client.InputManagement.Screen;
using SongsOfConquest.Client.InputManagement.Icons;

namespace SongsOfConquest.Client.Menu
{
    [CreateAssetMenu(fileName = "InputProjectInstaller", menuName = "Commanders/Installers/Input ProjectInstaller")]
    public class InputProjectInstaller : ScriptableObjectInstaller<InputProjectInstaller>
    {
        [SerializeField] private InputActionAsset _inputActions;
        [SerializeField] private EventSystem _eventSystemPrefab;

        /// <summary>
        /// Icon settings to be used for numerous visual elements that display input icons.
        /// </summary>
        [SerializeField] private InputIconSettings _iconSettings;
        public override void InstallBindings()
        {
            GameObject eventSystemContainer = new GameObject("Input");
            Transform transform = eventSystemContainer.transform;
            transform.SetParent(Container.DefaultParent);
            Object.DontDestroyOnLoad(transform);

            // The prefab is expected to carry an InputSystemUIInputModule on its root object,
            // since GetComponent looks only at that object.
            var eventSystem = Object.Instantiate(_eventSystemPrefab, transform);

            var module = eventSystem.GetComponent<InputSystemUIInputModule>();

            Container.Bind<InputSystemUIInputModule>()
                .FromInstance(module)
                .AsSingle()
                .WhenInjectedInto<UnityInputManager>();
            
            Container.Bind<InputActionAsset>().FromInstance(_inputActions).AsSingle().WhenInjectedInto<UnityInputManager>();

            Container.BindInterfacesAndSelfTo<UnityInputManager>().AsSingle();
            Container.Bind<ScreenInputTouch, IInitializable, System.IDisposable, ITickable>().To<ScreenInputTouch>().AsSingle();
            Container.Bind<ScreenInputMouse, ITickable>().To<ScreenInputMouse>().AsSingle();
            // NonLazy makes Zenject create ScreenInputDynamic when the container starts, even if
            // nothing requests it.
            Container.BindInterfacesAndSelfTo<ScreenInputDynamic>().AsSingle().NonLazy();

            // Order -10 runs these Tick calls before tickables left at Zenject's default order of
            // 0.
            Container.BindTickableExecutionOrder<ScreenInputTouch>(-10);
            Container.BindTickableExecutionOrder<ScreenInputMouse>(-10);

            Container.Bind<IInputIconSettings>().FromInstance(_iconSettings).AsSingle();
        }
    }
}
