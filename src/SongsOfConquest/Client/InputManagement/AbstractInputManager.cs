using System;
using System.Collections.Generic;
using SongsOfConquest.Client.InputManagement.Screen;
using UnityEngine;
using Fennelia.Utilities;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.Pool;

namespace SongsOfConquest.Client.InputManagement
{
  /// <summary>
  /// This abstract class contains the other platform-agnostic data and methods of our input system.
  /// It is expected to be extended to inject an input manager based on input method (keyboard & mouse or gamepad).
  /// </summary>
#pragma warning disable 0618 // Suppress Zenject Obsolete
  public abstract class AbstractInputManager : IInputManager, Zenject.IInitializable, IDisposable, Zenject.ITickable
#pragma warning restore 0618 // Restore Zenject Obsolete
  {
    /// <summary>
    /// The constructor fills every input level with empty lists and sets before anything can
    /// register, so the indexers on these dictionaries never throw for a defined level.
    /// </summary>
    protected AbstractInputManager(IScreenInput screenInput)
    {
      _screenInput = screenInput;
      _uiInputDetector = new UIInputDetector();
      // This string is only used as an identity marker for polls that the manager makes for
      // itself. It is kept registered at the Always level.
      _internalInputAlwaysPoller = "Internal_InputAlwaysPoller";

      var inputLevels = EnumUtility<InputLevel>.Values;
      _callbacks = new(inputLevels.Length);
      _tickCallbacks = new(inputLevels.Length);
      _inputPollers = new(inputLevels.Length);
      foreach (var level in inputLevels)
      {
        _callbacks[level] = new();
        _tickCallbacks[level] = new();
        _inputPollers[level] = new();
      }

      // This handler is subscribed for the whole lifetime of the manager and is removed only in
      // Dispose.
      UnityEngine.SceneManagement.SceneManager.activeSceneChanged += HandleSceneChanged;
      // This registration makes the Always level non-empty from the start, so the manager's own
      // tick polls pass the IsPollerAtCurrentInputLevel check.
      RegisterAsButtonPoller(_internalInputAlwaysPoller, InputLevel.Always);
    }

    /// <summary>
    /// The current input mode (Mouse keyboard or gamepad).
    /// </summary>
    public InputMode CurrentInputMode { get; protected set; }

    public virtual GamepadType CurrentGamepadType => GamepadType.None;

    /// <summary>
    /// Supplies screen sizes, resolutions, and information related to screens where UI is overlaid.
    /// </summary>
    public IScreenInput Screen => _screenInput;

    private readonly IScreenInput _screenInput;

    /// <summary>
    /// Set the categories as appropriate for the new scene.
    /// </summary>
    private void HandleSceneChanged(Scene oldScene, Scene newScene)
    {
      // Scene names are matched as exact strings. A renamed scene falls to the default branch and
      // gets only the UI, Gamepad and Trailer categories.
      switch (newScene.name)
      {
        case "AdventureScene":
          SetCategoriesForNewScene("Common", "Adventure", "Camera", "UI", "Gamepad", "Trailer");
          break;
        case "BattleScene":
          SetCategoriesForNewScene("Common", "Battle", "UI", "Gamepad", "Trailer");
          break;
        case "LevelEditorScene":
        case "MapEditorScene":
          SetCategoriesForNewScene("Camera", "UI", "Trailer", "MapEditor");
          break;
        case "MainMenuScene":
        case "MainMenuStartScene":
          SetCategoriesForNewScene("UI", "Gamepad", "Trailer");
          break;
        case "AOLoadingScreenScene":
        case "AdventureLobbyScene":
        case "ModsScene":
        case "BattleOnlyQuickPlayScene":
        case "BattleOnlyArmyCreatorScene":
        case "OnlineGameListScene":
        case "CreditsScene":
        case "CampaignSelectScene":
        case "CustomCampaignSelectScene":
        case "CampaignMapSelectScene":
        case "SplashScene":
          SetCategoriesForNewScene("UI", "Gamepad", "Trailer");
          break;
        default:
          Debug.LogWarning("AbstractInputManager.HandleSceneChanged did not recognize the scene called " + newScene.name + " and will revert to default settings.");
          SetCategoriesForNewScene("UI", "Gamepad", "Trailer");
          break;
      }
    }

    /// <summary>
    /// Sets the categories for a new scene and sets scene-specific sets to disabled.
    /// </summary>
    protected abstract void SetCategoriesForNewScene(params string[] categories);

#region Override API
    public abstract bool TryGetOverride(ActionReference action, out BindingContainer bindingContainer);
    public abstract Async<RebindingResponse> AddOverride(ActionReference action);
    public abstract Async<RebindingResponse> RemoveOverride(ActionReference action);
    public abstract List<BindingContainer> GetAllOverrideableActions();
    public abstract Async<bool> SaveOverrides();
    public abstract Async<bool> LoadOverrides();
    public abstract void ClearAllOverrides();
#endregion Override API

#region Button names API
    public abstract string GetMappedButtonName(ActionReference actionReference, bool addParenthesisForKeyboard = false);
    public abstract bool TryGetMappedButtonName(ActionReference actionReference, out string buttonName, bool addParenthesisForKeyboard = false);
    public abstract string AppendMappedButtonName(string str, ActionReference actionReference);
    public abstract bool IsAnyInputHeld(object poller);
    public abstract bool PollAnyInput(object poller, bool onlyPressedThisFrame, InputSourceMask inputSources);
#endregion Button names API

#region Key API
    public abstract bool IsKeyDown(object poller, ActionReference action);
    public abstract bool IsKeyDown(object poller, Key keyCode);
    public abstract bool IsKeyUp(object poller, ActionReference action);
    public abstract bool IsKeyUp(object poller, Key keyCode);
    public abstract bool IsKeyHeld(object poller, ActionReference action);
    public abstract bool IsKeyHeld(object poller, Key keyCode);
    public abstract int? GetKeyPressId(ActionReference action);
    public abstract bool IsCtrlHeld();
    public abstract bool IsShiftHeld();
    public abstract bool IsAltHeld();
    public abstract bool IsOSFunctionHeld();
#endregion Key API

#region Mouse API
    public abstract bool IsMouseButtonDown(object poller, MouseButton button);
    public abstract bool IsMouseButtonUp(object poller, MouseButton button);
    public abstract bool IsMouseButtonHeld(object poller, MouseButton button);
#endregion Mouse API

#region Gamepad API
    public abstract float GetAxis(object poller, ActionReference action);
    public abstract Vector2 GetStick(object poller, ActionReference action);
#endregion Gamepad API

#region Metadata API
    public abstract bool TryGetBindingMetadata(ActionReference action, out BindingMetadata metadata);
    public abstract bool TryGetBindingMetadata(ActionReference action, out IReadOnlyList<BindingMetadata> metadata);
    public abstract string TryGetControlSpriteName(GamepadControl control);
    public abstract void SquelchBoundButtonUntilEndOfFrame(ActionReference action);
    public abstract void SquelchUIEventsNextTick();
#endregion

    public abstract int GetConnectedGamepadCount();

    // each dictionary here matches an input level.
    private readonly Dictionary<InputLevel, List<IInputEventCallback>> _callbacks;
    private readonly Dictionary<InputLevel, List<IInputTickableCallback>> _tickCallbacks;

    // The values here are all whatever object data the user wants it to be to make debugging easier, but they
    // are used as unique markers to distinguish between objects that are input.
    // Hence the HashSet and not just a list, since it needs to search for a hashcode
    private readonly Dictionary<InputLevel, HashSet<object>> _inputPollers;
    protected readonly UIInputDetector _uiInputDetector;
    protected readonly object _internalInputAlwaysPoller;

    public event Action OnControlsChanged;

    /// <summary>
    /// This holds the Time.frameCount at which _frameCallbacks was last filled. The value -1 forces
    /// a fill on the first call.
    /// </summary>
    protected int LastCallbackCacheTime = -1;
    private List<IInputEventCallback> _frameCallbacks = new(32);
    private List<IInputTickableCallback> _frameTickableCallbacks = new(32);
    private List<IInputTickableCallback> _frameAlwaysTickableCallbacks = new(32);
    private InputLevel _frameInputLevel;

    /// <inheritdoc />
    public void AddInputCallback(ActionReference reference, Action callback)
    {
      // Callbacks registered without a level go to InputLevel.Default. That is the lowest level,
      // so any higher level that has listeners blocks them.
      AddInputCallback(InputLevel.Default, 
        new BasicCallback(reference, callback, InputPhase.Down));
    }

    public void AddInputCallback(InputLevel level, ActionReference reference, Action callback)
    {
      AddInputCallback(level, 
        new BasicCallback(reference, callback, InputPhase.Down));
    }

    /// <inheritdoc />
    public void AddInputCallback(InputLevel level, params IInputCallback[] newCallbacks)
    {
      // A callback that implements neither interface is silently dropped. One that implements both
      // is stored only as an event callback.
      foreach (var newCallback in newCallbacks)
      {
        // Event callbacks and tickable callbacks are stored in separate lists
        if (newCallback is IInputEventCallback eventCallback)
        {
          _callbacks[level].Add(eventCallback);
        }
        else if (newCallback is IInputTickableCallback tickCallback)
        {
          _tickCallbacks[level].Add(tickCallback);
        }
      }
    }

    public void AddInputCallback(InputLevel level, IInputTickableCallback callback)
    {
      _tickCallbacks[level].Add(callback);
    }

    public void RegisterAsButtonPoller(object poller, InputLevel level)
    {
      _inputPollers[level].Add(poller);
    }

    public void FindHighestRegisteredObjects(List<object> objects)
    {
      // The set stops one target from being listed twice when it is registered as a poller and
      // also owns callbacks. Objects are added in the order pollers, event callbacks, tick
      // callbacks.
      using var unusedPoolKey = HashSetPool<object>.Get(out var found);

      var inputLevel = CurrentInputLevel;
      foreach (var poller in _inputPollers[inputLevel])
      {
        if (found.Add(poller))
        {
          objects.Add(poller);
        }
      }

      foreach (var callback in _callbacks[inputLevel])
      {
        if (found.Add(callback.CallbackTarget))
        {
          objects.Add(callback.CallbackTarget);
        }
      }

      foreach (var callback in _tickCallbacks[inputLevel])
      {
        if (found.Add(callback.CallbackTarget))
        {
          objects.Add(callback.CallbackTarget);
        }
      }
    }

    public void Unregister(object callbackTarget, InputLevel inputLevel)
    {
      var callbacks = _callbacks[inputLevel];
      // The index advances only when nothing is removed, so adjacent matches are not skipped. For
      // example, with targets [A, A, B], removing A leaves [B].
      for (var i = 0; i < callbacks.Count;)
      {
        // This compares by reference. For delegate callbacks the target is the delegate's Target,
        // which is null for static methods. Unregistering null therefore removes every
        // static-method callback at that level.
        if (callbacks[i].CallbackTarget == callbackTarget)
        {
          callbacks.RemoveAt(i);
        }
        else
        {
          ++i;
        }
      }

      var tickCallbacks = _tickCallbacks[inputLevel];
      for (var i = 0; i < tickCallbacks.Count;)
      {
        if (tickCallbacks[i].CallbackTarget == callbackTarget)
        {
          tickCallbacks.RemoveAt(i);
        }
        else
        {
          ++i;
        }
      }

      _inputPollers[inputLevel].Remove(callbackTarget);
    }

    public void Unregister(object callbackTarget)
    {
      var inputLevels = EnumUtility<InputLevel>.Values;
      foreach (var inputLevel in inputLevels)
      {
        Unregister(callbackTarget, inputLevel);
      }
    }

    public void UnregisterAll()
    {
      var inputLevels = EnumUtility<InputLevel>.Values;
      foreach (var inputLevel in inputLevels)
      {
        _inputPollers[inputLevel].Clear();
        _callbacks[inputLevel].Clear();
        _tickCallbacks[inputLevel].Clear();
      }

      // Clearing every level also removes the internal poller, so it is registered again here to
      // keep the Always level active.
      RegisterAsButtonPoller(_internalInputAlwaysPoller, InputLevel.Always);
    }

    public virtual void Tick()
    {
      _uiInputDetector.Tick();
      // While UI is taking input, no tickable callback runs, including those at the Always level.
      if (_uiInputDetector.IsUIReceivingInput)
        return;
      
      // Copy the tickable callbacks of the current input level so that callbacks
      // may register or unregister while being ticked
      _frameTickableCallbacks.Clear();
      _frameTickableCallbacks.AddRange(_tickCallbacks[CurrentInputLevel]);
      foreach (var callback in _frameTickableCallbacks)
      {
        // The internal poller is passed instead of each callback's target. Because it is
        // registered at Always, these polls are not rejected by the level check.
        callback.TickInput(this, _internalInputAlwaysPoller);
      }
      
      // also do always callbacks after regular ones
      _frameAlwaysTickableCallbacks.Clear();

      // The OperatingSystem level blocks even Always callbacks. Every other level lets them run
      // after the current level's callbacks.
      if (CurrentInputLevel != InputLevel.OperatingSystem)
      {
        _frameAlwaysTickableCallbacks.AddRange(_tickCallbacks[InputLevel.Always]);
        foreach (var callback in _frameAlwaysTickableCallbacks)
        {
          callback.TickInput(this, _internalInputAlwaysPoller);
        }
      }
    }

    /// <summary>
    /// Get what callbacks are currently active for use by this input poll.
    /// Callbacks register at a level, which is way of blocking input to other screens.
    /// Technically it's a stack.
    /// </summary>
    protected IEnumerable<IInputEventCallback> GetCurrentCallbacks()
    {
      // This caches the level and the list once per frame. Callbacks added or removed later in the
      // same frame are not seen until the next frame.
      if(LastCallbackCacheTime != Time.frameCount)
      {
        _frameInputLevel = CurrentInputLevel;
        _frameCallbacks.Clear();
        _frameCallbacks.AddRange(_callbacks[_frameInputLevel]);
        LastCallbackCacheTime = Time.frameCount;
      }
      return _frameCallbacks;
    }

    protected IEnumerable<IInputEventCallback> GetCallbacks(InputLevel inputLevel)
    {
      // A copy, so that callbacks may register or unregister while being called.
      return _callbacks[inputLevel].ToArray();
    }

    /// <summary>
    /// Return whether the poller is registered as being at the current input level.
    /// Return false if the game is between input levels such that there
    /// is not an input level for them.
    /// </summary>
    protected bool IsPollerAtCurrentInputLevel(object poller)
    {
      if (_uiInputDetector.IsUIReceivingInput)
        return false;
      
      // This call only refreshes _frameInputLevel for the current frame; its return value is not
      // needed.
      GetCurrentCallbacks();

      if (_inputPollers[_frameInputLevel].Contains(poller))
        return true;

      // A poller at the Always level passes at every input level.
      if(_inputPollers[InputLevel.Always].Contains(poller))
        return true;

      return false;
    }
    
    /// <summary>
    /// Return the highest level of active input at the frame.
    /// We can't cache the results because the input level is used early in
    /// the frame and the callbacks are registered at different times.
    /// </summary>
    public InputLevel CurrentInputLevel
    {
      get
      {
        bool HasInput(InputLevel level)
        {
          // A level counts as active if it has any event callback, poller or tick callback
          // registered.
          return _callbacks[level].Count > 0 || _inputPollers[level].Count > 0 || _tickCallbacks[level].Count > 0;
        }
        
        // The checks run in priority order, from highest to lowest. Only the first level with
        // anything registered receives input, and every level below it is blocked. The Always
        // level is never returned here.
        if(HasInput(InputLevel.OperatingSystem)) return InputLevel.OperatingSystem;
        if (HasInput(InputLevel.BugReporterUIElement)) return InputLevel.BugReporterUIElement;
        if (HasInput(InputLevel.BugReporter)) return InputLevel.BugReporter;
        if (HasInput(InputLevel.GamepadDebug)) return InputLevel.GamepadDebug;
        if (HasInput(InputLevel.Tutorial)) return InputLevel.Tutorial;
        if (HasInput(InputLevel.PopupInPopupUIElement)) return InputLevel.PopupInPopupUIElement;
        if (HasInput(InputLevel.PopupInPopup)) return InputLevel.PopupInPopup;
        if (HasInput(InputLevel.PauseMenu)) return InputLevel.PauseMenu;
        if (HasInput(InputLevel.PopupUIElement)) return InputLevel.PopupUIElement;
        if (HasInput(InputLevel.Popup)) return InputLevel.Popup;
        if (HasInput(InputLevel.KingdomHUD)) return InputLevel.KingdomHUD;
        if (HasInput(InputLevel.Chat)) return InputLevel.Chat;
        if (HasInput(InputLevel.AdventureMapHUD)) return InputLevel.AdventureMapHUD;
        return InputLevel.Default;
      }
    }

    /// <summary>
    /// Notifies the statically registered control change handlers, then the subscribers of OnControlsChanged.
    /// </summary>
    protected void InvokeOnControlsChanged()
    {
      // Static handlers run before the instance event.
      InputManagerStaticAccessUnsafe.InvokeControlsChanged();
      OnControlsChanged?.Invoke();
    }

    /// <summary>
    /// Invoked to notify listeners that the binding of an action has changed.
    /// </summary>
    public Action<ActionReference> OnBindingChanged { get; set; }
    public virtual void Initialize()
    {
      // The active scene is passed as both the old and new scene so the categories for the
      // starting scene are set. Scene loads before Initialize would otherwise be missed.
      HandleSceneChanged(SceneManager.GetActiveScene(), SceneManager.GetActiveScene());
    }

    public virtual void Dispose()
    {
      UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= HandleSceneChanged;
    }
  }
}
