using Fennelia.Utilities;
using SongsOfConquest.Client.InputManagement.Screen;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace SongsOfConquest.Client.InputManagement
{
    public enum RebindingResult
    {
        Success,
        Cancelled,
        Conflict,
        Timeout,
        Error
    }

    public interface IInputManager
    {
        event Action OnControlsChanged;

        InputMode CurrentInputMode { get; }

        GamepadType CurrentGamepadType { get; }

        IScreenInput Screen { get; }

        /// <summary>
        /// addParenthesisForKeyboard wraps keyboard key names in parentheses.
        /// </summary>
        string GetMappedButtonName(ActionReference actionReference, bool addParenthesisForKeyboard = false);

        bool TryGetMappedButtonName(ActionReference actionReference, out string buttonName, bool addParenthesisForKeyboard = false);

        string AppendMappedButtonName(string str, ActionReference actionReference);

        void AddInputCallback(ActionReference reference, Action callback);
        /// <summary>
        /// Overload that registers the callback at a given input level instead of the default.
        /// </summary>
        void AddInputCallback(InputLevel level, ActionReference reference, Action callback);

        void AddInputCallback(InputLevel level, params IInputCallback[] newCallbacks);

        void AddInputCallback(InputLevel level, IInputTickableCallback callback);

        /// <summary>
        /// Polling queries such as IsKeyDown take a poller registered here, so they answer only for
        /// that poller's level.
        /// </summary>
        void RegisterAsButtonPoller(object poller, InputLevel level);

        /// <summary>
        /// Removes the target's callbacks on every level; the overload below limits removal to one
        /// level.
        /// </summary>
        void Unregister(object callbackTarget);

        void Unregister(object callbackTarget, InputLevel level);

        /// <summary>
        /// Highest level that currently receives input.
        /// </summary>
        InputLevel CurrentInputLevel { get; }

        bool IsAnyInputHeld(object poller);

        /// <summary>
        /// onlyPressedThisFrame ignores inputs that are merely held; inputSources restricts which
        /// devices are checked.
        /// </summary>
        bool PollAnyInput(object poller, bool onlyPressedThisFrame, InputSourceMask inputSources);

        bool IsKeyDown(object poller, ActionReference action);

        bool IsKeyDown(object poller, Key keyCode);

        bool IsKeyUp(object poller, ActionReference action);

        bool IsKeyUp(object poller, Key keyCode);

        bool IsKeyHeld(object poller, ActionReference action);
        
        bool IsKeyHeld(object poller, Key keyCode);
        
        /// <summary>
        /// Returns the key press ID if one exists for the given action.<br/>
        /// Key presses are regenerated after each clear, and so can be used to cache the knowledge that the nth press of an action has been processed.
        /// </summary>
        int? GetKeyPressId(ActionReference action);

        bool IsCtrlHeld();

        bool IsShiftHeld();

        bool IsAltHeld();

        /// <summary>
        /// Checks the platform's system modifier key.
        /// </summary>
        bool IsOSFunctionHeld();

        bool IsMouseButtonDown(object poller, MouseButton button);
        
        bool IsMouseButtonUp(object poller, MouseButton button);
        
        bool IsMouseButtonHeld(object poller, MouseButton button);

        /// <summary>
        /// Returns the action's one-dimensional axis value.
        /// </summary>
        float GetAxis(object poller, ActionReference action);

        Vector2 GetStick(object poller, ActionReference action);

        void UnregisterAll();

        // Bindings Override related:
        bool TryGetOverride(ActionReference action, out BindingContainer bindingContainer);

        /// <summary>
        /// Begins interactive rebinding; RebindingResult reports success, cancel, conflict, timeout
        /// or error.
        /// </summary>
        Async<RebindingResponse> AddOverride(ActionReference action);

        Async<RebindingResponse> RemoveOverride(ActionReference action);
        

        List<BindingContainer> GetAllOverrideableActions();

        /// <summary>
        /// Raised with the action whose binding has changed.
        /// </summary>
        Action<ActionReference> OnBindingChanged { get; set; }
        
        /// <summary>
        /// Persists the current overrides to disk.
        /// </summary>
        Async<bool> SaveOverrides();

        /// <summary>
        /// Loads the overrides from disk and applies them to the current bindings; discards any current overrides. If overrides cannot be loaded, any current overrides will be retained, and this method will return false.
        /// </summary>
        Async<bool> LoadOverrides();
        
        /// <summary>
        /// Drops every override currently applied.
        /// </summary>
        void ClearAllOverrides();

        bool TryGetBindingMetadata(ActionReference action, out BindingMetadata metadata);
        
        /// <summary>
        /// Overload for actions that carry several bindings.
        /// </summary>
        bool TryGetBindingMetadata(ActionReference action, out IReadOnlyList<BindingMetadata> metadata);

        string TryGetControlSpriteName(GamepadControl control);

        /// <summary>
        /// Suppresses UI events for the next tick.
        /// </summary>
        void SquelchUIEventsNextTick();
        /// <summary>
        /// Keeps the bound button from being read again until the frame ends.
        /// </summary>
        void SquelchBoundButtonUntilEndOfFrame(ActionReference action);

        /// <summary>
        /// Fills the given list with the objects registered at the highest active level.
        /// </summary>
        void FindHighestRegisteredObjects(List<object> objects);

        int GetConnectedGamepadCount();
    }
}
