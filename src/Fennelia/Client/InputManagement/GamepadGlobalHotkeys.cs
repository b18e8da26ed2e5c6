/*
 * Keeps gamepad hotkey input registered with the input manager and turns two held buttons into
 * change events. The constructor subscribes to scene changes and sets the static Current handle.
 * Initialize registers for the scene that is already active and listens for control changes, and
 * Dispose reverses all of it. Registration always goes through ReregisterInput, which reruns on a
 * new scene, on a controls change, or when Tick sees the debug modifier flip.
 */
using System;
using System.Linq;
using InputActions;
using Fennelia.Utilities;
using ModestTree;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.Common.Localization;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.SceneManagement;
using Zenject;

namespace Fennelia.Client.InputManagement
{
    /// <summary>
    /// Set by the constructor and reset to null by Dispose.
    /// </summary>
    public static class GamepadGlobalHotkeysStaticAccessUnsafe
    {
        public static GamepadGlobalHotkeys Current { get; internal set; }
    }
    
    public class GamepadGlobalHotkeys : IInitializable, IDisposable, ITickable
    {
        public event ModifierChangeHandler OnDebugModifierDownChanged;
        public event ModifierChangeHandler OnExpandedTooltipsActiveChanged;
        public delegate void ModifierChangeHandler(bool modifierDown);

        public bool ExpandedTooltipsActive { get; private set; }

        private readonly IClientSettings _clientSettings;
        private readonly IInputManager _inputManager;
        private readonly ILocalizationHandler _localizationHandler;

        /// <summary>
        /// Scene path the current registration belongs to; a scene change to the same path skips
        /// re-registering.
        /// </summary>
        private string _registeredInScenePath;
        private bool _lastDebugModifierDown;
        private bool _lastExpandedTooltipsDown;
        
        [Preserve]
        public GamepadGlobalHotkeys(IClientSettings clientSettings, IInputManager inputManager, ILocalizationHandler localizationHandler)
        {
            _clientSettings = clientSettings;
            _inputManager = inputManager;
            _localizationHandler = localizationHandler;
            
            // The constructor subscribes here, and Dispose removes this handler.
            SceneManager.activeSceneChanged += HandleSceneChanged;
            GamepadGlobalHotkeysStaticAccessUnsafe.Current = this;
        }
        
        public void Initialize()
        {
            // Only the new scene is read, so the active scene fills both arguments; no path is
            // recorded yet, so this always registers.
            HandleSceneChanged(SceneManager.GetActiveScene(), SceneManager.GetActiveScene());
            _inputManager.OnControlsChanged += HandleControlsChanged;
        }


        public void Dispose()
        {
            SceneManager.activeSceneChanged -= HandleSceneChanged;
            _inputManager.OnControlsChanged -= HandleControlsChanged;
            _inputManager.Unregister(this);
            GamepadGlobalHotkeysStaticAccessUnsafe.Current = null;
        }

        public void Tick()
        {
            var debugModifierDown = _inputManager.IsKeyHeld(this, Gamepad.DebugModifier);
            if (_lastDebugModifierDown != debugModifierDown)
            {
                _lastDebugModifierDown = debugModifierDown;
                // Re-registering before the event means the GamepadDebug level has already been
                // added or dropped when listeners run.
                ReregisterInput();
                OnDebugModifierDownChanged?.Invoke(debugModifierDown);
            }

            // Read every frame; the event below fires only when the value differs from the
            // previous frame's.
            ExpandedTooltipsActive = _inputManager.IsKeyHeld(this, Gamepad.ExpandTooltips);
            if (_lastExpandedTooltipsDown != ExpandedTooltipsActive)
            {
                _lastExpandedTooltipsDown = ExpandedTooltipsActive;
                OnExpandedTooltipsActiveChanged?.Invoke(ExpandedTooltipsActive);
            }
        }

        void HandleControlsChanged()
        {
            ReregisterInput();
        }

        void HandleSceneChanged(Scene oldScene, Scene newScene)
        {
            if (string.IsNullOrEmpty(_registeredInScenePath) || _registeredInScenePath != newScene.path)
            {
                _registeredInScenePath = newScene.path;
                ReregisterInput();
            }
        }


        private void ReregisterInput()
        {
            // Each call starts from no registration, so outside Gamepad mode the object is left
            // unregistered.
            _inputManager.Unregister(this);

            if (_inputManager.CurrentInputMode != InputMode.Gamepad)
            {
                return;
            }
            
            _inputManager.RegisterAsButtonPoller(this, InputLevel.Always);

            if (!_lastDebugModifierDown)
            {
                return;
            }

            // Added only while the debug modifier is held, as last recorded by Tick.
            _inputManager.RegisterAsButtonPoller(this, InputLevel.GamepadDebug);
        }

        private void ToggleDevConsole()
        {
            Debug.developerConsoleVisible = !Debug.developerConsoleVisible;
        }

        private void CycleLargeFont()
        {
            _clientSettings.UISize = EnumUtility<UISize>.Cycle(_clientSettings.UISize);
        }

        private static readonly SystemLanguage[] Languages =
        {
            SystemLanguage.English,
            SystemLanguage.German,
            SystemLanguage.Italian,
            SystemLanguage.Russian
        };

        private void CycleLanguages()
        {
            var currentLanguage = _localizationHandler.CurrentLanguage.Language;

            // IndexOf gives -1 for a language not in the list, and that case and stepping past the
            // end both wrap to English. Example: Italian at 2 moves to Russian at 3; Russian at 3
            // gives 4, which equals Length, so it becomes 0.
            var cycleTo = Languages.IndexOf(currentLanguage);
            if (cycleTo == -1 || (cycleTo += 1) >= Languages.Length)
            {
                cycleTo = 0;
            }

            var cycleToLanguage = Languages[cycleTo];
            // First throws if the content profile offers no definition for that language.
            var cycleToLanguageDefinition = _localizationHandler.GetAllLanguages(_clientSettings.Debug.ContentProfile).First(lang => lang.Language == cycleToLanguage);
            
            _localizationHandler.SetCurrentLanguage(cycleToLanguageDefinition);
        }
    }
}
