/*
 * Turns Unity Input System activity into the game's input API: one input user is paired with the
 * devices the platform allows, action callbacks become InputEvents for the registered callbacks,
 * and polling queries are answered from the actions or from a per-frame snapshot. Tick must run
 * once per frame. It refreshes press ids and the any-input snapshot, shows or hides the cursor,
 * and switches between gamepad and keyboard/mouse mode from this frame's presses. Gamepad button
 * icons are cached per gamepad type, and keyboard display strings per action. Both caches are
 * cleared when the user's controls change. Keyboard rebinding overrides are saved to and loaded
 * from a JSON file for the primary user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Fennelia.Utilities;
using ControlScheme = InputActions.ControlScheme;
using Platform = SongsOfConquest.SocialPlatforms.Platform;
using SongsOfConquest.Client.InputManagement.Icons;
using SongsOfConquest.Client.InputManagement.Screen;
using SongsOfConquest.Client.Settings;
using SongsOfConquest.SocialPlatforms;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.EnhancedTouch;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem.Users;
using UnityEngine.Pool;
using UnityEngine.UI;
using Zenject;

namespace SongsOfConquest.Client.InputManagement
{
	/// <summary>
	/// Initialize must be called before Tick or any query that uses the input user. Dispose undoes
	/// its subscriptions and the unpaired-device listener count.
	/// </summary>
	public class UnityInputManager : AbstractInputManager
	{
		// Types
		#region Types
		private struct AnyInputState
		{
			// Fields
			#region Fields
			private InputSourceMask _mask;
			private byte _pressedMask;
			/// <summary>
			/// Gamepad whose button was found held in this frame's scan, or null when no gamepad
			/// button was held.
			/// </summary>
			public Gamepad LastUsedGamepad;
			#endregion

			// Methods
			#region Methods
			public bool HadInput(InputSource source, out bool pressedThisFrame)
			{
				// For example, source 2 tests bit 1 << 2 = 4 in both masks.
				pressedThisFrame = (_pressedMask & (1 << (int)source)) != 0;
				return (_mask & (InputSourceMask)(1 << (int)source)) != 0;
			}

			/// <summary>
			/// Bits are only ever set, never cleared. A fresh state comes from assigning default at
			/// the start of each CacheAnyInputState.
			/// </summary>
			public void SetHadInput(InputSource source, bool pressedThisFrame)
			{
				_mask |= (InputSourceMask)(1 << (int)source);
				if (pressedThisFrame)
					_pressedMask |= (byte)(1 << (int)source);
			}
			#endregion
		}

		/// <summary>
		/// ToArray takes a copy, so the pooled buffer passed in can be cleared and reused for the
		/// next action.
		/// </summary>
		private readonly struct GamepadCompositeMetadata
		{
			// Constructors
			#region Constructors
			public GamepadCompositeMetadata(IEnumerable<BindingMetadata> bindings) => Bindings = bindings.ToArray();
			#endregion

			// Fields
			#region Fields
			public readonly BindingMetadata[] Bindings;
			#endregion
		}

		/// <summary>
		/// Lazily built cache from each action to the icon metadata of its bindings for one gamepad
		/// type. It is rebuilt on the first lookup after construction or after ClearCachedBindings.
		/// </summary>
		private class GamepadBindings
		{
			// Constructors
			#region Constructors
			public GamepadBindings(GamepadType gamepadType, InputActionAsset actions, IInputIconSettings inputIconSettings)
			{
				if (actions == null)
					throw new ArgumentNullException(nameof(actions));

				if (inputIconSettings == null)
					throw new ArgumentNullException(nameof(inputIconSettings));

				_gamepadType = gamepadType;
				_actions = actions;
				_inputIconSettings = inputIconSettings;
				_actionToBindingComposite = new Dictionary<ActionReference, GamepadCompositeMetadata>();

				_bindingsDirty = true;
			}
			#endregion

			// Methods
			#region Methods
			public bool TryGetBindingMetadata(ActionReference action, out IReadOnlyList<BindingMetadata> metadata)
			{
				// Rebuilds the whole cache before the lookup if it was marked dirty, so callers
				// never see stale entries.
				CacheBindingsIfDirty();

				if (_actionToBindingComposite.TryGetValue(action, out GamepadCompositeMetadata composite))
				{
					metadata = composite.Bindings;
					return true;
				}

				metadata = null;
				return false;
			}

			/// <summary>
			/// Only marks the cache for rebuild; the binding walk happens on the next
			/// TryGetBindingMetadata.
			/// </summary>
			public void ClearCachedBindings()
			{
				_actionToBindingComposite.Clear();
				_bindingsDirty = true;
			}

			public override string ToString() =>
				$"{_gamepadType} ({_actionToBindingComposite.Count} bindings)";

			private void CacheBindingsIfDirty()
			{
				if (!_bindingsDirty)
					return;

				_actionToBindingComposite.Clear();

				// Only bindings whose groups match the control scheme for this gamepad type pass
				// the mask.
				InputBinding mask = new InputBinding
				{
					groups = ControlScheme.ForGamepadType(_gamepadType)
				};

				using PooledObject<List<BindingMetadata>> bindingsBufferPooled = ListPool<BindingMetadata>.Get(out List<BindingMetadata> bindingsBuffer);

				// One pooled list is shared across all actions and cleared before each action's
				// walk.
				foreach (InputAction action in _actions)
				{
					bindingsBuffer.Clear();
					CacheBindings(mask, action, bindingsBuffer);
				}

				_bindingsDirty = false;
			}

			/// <summary>
			/// Collects the matching bindings of one action, either a single plain binding or a
			/// composite header followed by its parts. For example, a matching composite with four
			/// matching parts yields five entries: the header, which sets isComposite, then each
			/// part, stopping at the first matching binding that is not a part. A matching plain
			/// binding yields one entry and ends the walk at once.
			/// </summary>
			private void CacheBindings(InputBinding mask, InputAction action, List<BindingMetadata> bindingsBuffer)
			{
				bool isComposite = false;
				foreach (InputBinding binding in action.bindings)
				{
					if (!mask.Matches(binding))
						continue;

					if (isComposite && !binding.isPartOfComposite)
					{
						// We matched all the individual parts
						break;
					}

					binding.ToDisplayString(out string _, out string iconName);
					bindingsBuffer.Add(new BindingMetadata(iconName, _inputIconSettings.GetSprite(iconName, _gamepadType), _inputIconSettings.GetSpriteName(iconName, _gamepadType)));

					if (binding.isComposite)
					{
						// Include the next `binding`` string, which is the first part of the composite
						isComposite = true;
					}
					else if (!binding.isPartOfComposite)
					{
						break; // Just one in this case!
					}
				}

				// Actions with no matching binding get no entry, so every stored composite has at
				// least one binding.
				if (bindingsBuffer.Count > 0)
					_actionToBindingComposite[new ActionReference(action.name)] = new GamepadCompositeMetadata(bindingsBuffer);
			}
			#endregion

			// Fields
			#region Fields
			private readonly GamepadType _gamepadType;
			private readonly InputActionAsset _actions;
			private readonly IInputIconSettings _inputIconSettings;
			private readonly Dictionary<ActionReference, GamepadCompositeMetadata> _actionToBindingComposite;
			private bool _bindingsDirty;
			#endregion
		}
		#endregion

		// Properties
		#region Properties
		public override GamepadType CurrentGamepadType => CurrentInputMode != InputMode.Gamepad || _lastUsedGamepad == null ? GamepadType.None : _lastUsedGamepadType;
		#endregion

		/// <summary>
		/// Safe cast because the constructor hands the ScreenInputDynamic to the base class as its
		/// screen.
		/// </summary>
		private ScreenInputDynamic Screen => (ScreenInputDynamic)base.Screen;

		// Constructors
		#region Constructors
		[Inject]
		public UnityInputManager(
			InputActionAsset actions,
			InputSystemUIInputModule inputModule,
			IPlatformManager platformManager,
			PlatformInformation platformInformation,
			IFileSystemManager fileSystemManager,
			ScreenInputDynamic screenInput,
			IInputIconSettings inputIconSettings,
			IClientSettings clientSettings) : base(screenInput)
		{
			_actions = actions;
			_inputModule = inputModule;
			_platformManager = platformManager;
			_platformInformation = platformInformation;
			_fileSystemManager = fileSystemManager;
			_inputIconSettings = inputIconSettings;
			_clientSettings = clientSettings;

			_squelchedBindingPaths = new HashSet<string>();
			_gamepadTypeToBindings = new Dictionary<GamepadType, GamepadBindings>();
			// Sized up front to the number of known input actions, since each may get one cached
			// keyboard display string.
			_actionToBindingString = new Dictionary<string, string>(InputActions.Utils.AllInputActions.Length);

			_actionToPressIdIndex = new Dictionary<ActionReference, int>();
			_trackActionPressIds = new List<ActionReference>();
			_currentActionPressIds = new List<int>();
		}
		#endregion

		// Methods
		#region Methods
		public override void Initialize()
		{
			// Registers this instance for static access only when no other instance is registered,
			// and Dispose clears it only if it is still this one.
			if (InputManagerStaticAccessUnsafe.Current == null)
				InputManagerStaticAccessUnsafe.Current = this;

			base.Initialize();

			// The user starts with no devices, and each allowed device is then paired one by one.
			// If several gamepads are present, the last one enumerated becomes the last used
			// gamepad.
			_inputUser = InputUser.CreateUserWithoutPairedDevices();
			_inputUser.AssociateActionsWithUser(_actions);

			foreach (InputDevice device in InputSystem.devices)
			{
				if (!ShouldPairDeviceForCurrentPlatform(device))
					continue;

				_inputUser = InputUser.PerformPairingWithDevice(device, _inputUser);
				if (device is Gamepad gamepad)
					_lastUsedGamepad = gamepad;
			}

			if (_lastUsedGamepad != null)
				_lastUsedGamepadType = GamepadTypeFromGamepad(_lastUsedGamepad);

			InputUser.onChange += OnInputUserChange;

			InputUser.onUnpairedDeviceUsed += OnUnpairedDeviceUsed;
			// A counter in the Input System, so it is decremented again in Dispose to keep other
			// listeners' counts balanced.
			InputUser.listenForUnpairedDeviceActivity++;

			foreach (InputActionMap actionMap in _actions.actionMaps)
				actionMap.actionTriggered += HandleInputActionTriggered;

			_platformManager.AssociateInputUser(_inputUser);

			// Starts loading saved keyboard overrides from the file system; the returned Async is
			// not awaited here.
			LoadOverrides();

			// Gamepad mode is chosen at start only when gamepad input is unlocked and either the
			// platform is a console or Steam Deck, or Big Picture mode is active with a paired
			// gamepad.
			InputMode inputMode = InputMode.KeyboardMouse;

			if (_clientSettings.Gamepad.Unlocked)
			{
				if (PlatformMask.Consoles.Includes(_platformInformation.Platform) ||
				    _platformInformation.Platform == Platform.SteamDeck)
				{
					inputMode = InputMode.Gamepad;
				}
				else if (_platformInformation.IsInBigPictureMode &&
				         _lastUsedGamepad != null)
				{
					inputMode = InputMode.Gamepad;
				}
			}

			// Forced so the cursor, UI and control-scheme side effects are applied even when the
			// mode equals the current value.
			SetCurrentInputMode(inputMode, forced: true);
		}

		public override void Dispose()
		{
			foreach (InputActionMap actionMap in _actions.actionMaps)
				actionMap.actionTriggered -= HandleInputActionTriggered;

			InputUser.onChange -= OnInputUserChange;

			InputUser.onUnpairedDeviceUsed -= OnUnpairedDeviceUsed;
			InputUser.listenForUnpairedDeviceActivity--;

			base.Dispose();

			if (ReferenceEquals(InputManagerStaticAccessUnsafe.Current, this))
				InputManagerStaticAccessUnsafe.Current = null;
		}

		/// <summary>
		/// The snapshot must be built first, because the mode checks below and any later
		/// PollAnyInput calls this frame read _frameAnyInputState.
		/// </summary>
		public override void Tick()
		{
			TrackPressIds();
			CacheAnyInputState();

			// Button paths squelched since the previous Tick stop blocking actions from here on.
			_squelchedBindingPaths.Clear();

			if (Mouse.current != null)
			{
				// Any mouse movement restarts a two-second window in which the cursor stays
				// visible even in gamepad mode. The first Tick only records the position, so the
				// starting position does not count as movement.
				Vector2 mousePosition = Mouse.current.position.value;

				if (_lastMousePosition == null)
				{
					_lastMousePosition = mousePosition;
				}
				else if (Vector2.SqrMagnitude(_lastMousePosition.Value - mousePosition) > float.Epsilon)
				{
					_lastMousePosition = mousePosition;
					_showCursorTimer = 2f;
				}
			}

			// In the editor, an enabled touch simulation also keeps the cursor shown.
			bool showCursor = CurrentInputMode != InputMode.Gamepad || (Application.isEditor && TouchSimulation.instance is { enabled: true }) || _showCursorTimer > 0f;
			if (Cursor.visible != showCursor)
			{
				Cursor.visible = showCursor;
				// The cursor is locked only when hidden and touch simulation is not enabled;
				// showing it always unlocks it.
				Cursor.lockState = !showCursor && TouchSimulation.instance is not { enabled: true } ? CursorLockMode.Locked : CursorLockMode.None;
			}

			if (_showCursorTimer > 0f)
				_showCursorTimer -= Time.unscaledDeltaTime;

			bool invokeOnControlsChanged = false;

			InputMode updatedInputMode = CurrentInputMode;
			if (_clientSettings.Gamepad.Unlocked)
			{
				// Only a gamepad press that started this frame switches modes, so a button merely
				// held does not flip back to gamepad.
				if (_frameAnyInputState.HadInput(InputSource.Gamepad, out bool pressedThisFrame) && pressedThisFrame)
				{
					updatedInputMode = InputMode.Gamepad;
				}
			}

			// Keyboard and mouse checks come after the gamepad check, so if both start a press in
			// the same frame, keyboard/mouse mode wins. They are skipped while the UI is receiving
			// input.
			if (!_uiInputDetector.IsUIReceivingInput)
			{
				if (_frameAnyInputState.HadInput(InputSource.Keyboard, out bool pressedThisFrame) && pressedThisFrame)
				{
					updatedInputMode = InputMode.KeyboardMouse;
				}
				else if (_frameAnyInputState.HadInput(InputSource.Mouse, out pressedThisFrame) && pressedThisFrame)
				{
					updatedInputMode = InputMode.KeyboardMouse;
				}
			}

			// A different gamepad was used: its type drives the control scheme and icons, and the
			// switch forces gamepad mode.
			if (_frameAnyInputState.LastUsedGamepad != null && _frameAnyInputState.LastUsedGamepad != _lastUsedGamepad)
			{
				_lastUsedGamepad = _frameAnyInputState.LastUsedGamepad;
				_lastUsedGamepadType = GamepadTypeFromGamepad(_lastUsedGamepad);

				if (TryRefreshGamepadControlScheme())
				{
					updatedInputMode = InputMode.Gamepad;
					invokeOnControlsChanged = true;
				}
			}

			if (updatedInputMode != CurrentInputMode)
			{
				SetCurrentInputMode(updatedInputMode, forced: false);
				// SetCurrentInputMode raises the controls-changed event itself, so the flag is
				// dropped to avoid raising it twice.
				invokeOnControlsChanged = false;
			}

			if (invokeOnControlsChanged)
				InvokeOnControlsChanged();

			base.Tick();
		}

		/// <summary>
		/// Each tracked action has a press id that is positive while held and negative after
		/// release, keeping its magnitude. A new press takes the magnitude plus one and wraps past
		/// 10 back to 1. For example, -1 becomes 2 on press and -2 on release, and the press after
		/// -10 becomes 1.
		/// </summary>
		private void TrackPressIds()
		{
			int pressIdCount = _trackActionPressIds.Count;
			for (int i = 0; i < pressIdCount; i++)
			{
				InputAction action = _actions[_trackActionPressIds[i].Identifier];
				bool isPressed = action.IsPressed();
				int pressId = _currentActionPressIds[i];
				bool wasPressed = pressId > 0;
				// Ids change only on press/release transitions, so a steady hold keeps the same id
				// across frames.
				if (isPressed == wasPressed)
					continue;

				if (isPressed)
				{
					pressId = Mathf.Abs(pressId) + 1;
					if (pressId > 10)
						pressId = 1;
				}
				else
				{
					pressId = -pressId;
				}

				_currentActionPressIds[i] = pressId;
			}
		}

		/// <summary>
		/// Rebuilds the any-input snapshot from the current device state. Each source is recorded
		/// only when one of its buttons is held this frame.
		/// </summary>
		private void CacheAnyInputState()
		{
			_frameAnyInputState = default;

			if (Mouse.current != null && ShouldPairDeviceForCurrentPlatform(Mouse.current))
			{
				_ = RecordButtonInput(InputSource.Mouse, ref _frameAnyInputState, Mouse.current.leftButton);
				_ = RecordButtonInput(InputSource.Mouse, ref _frameAnyInputState, Mouse.current.rightButton);
				_ = RecordButtonInput(InputSource.Mouse, ref _frameAnyInputState, Mouse.current.middleButton);
			}

			if (Keyboard.current != null && ShouldPairDeviceForCurrentPlatform(Keyboard.current))
			{
				_ = RecordButtonInput(InputSource.Keyboard, ref _frameAnyInputState, Keyboard.current.anyKey);
			}

			// Touch counts as input whenever the primary screen input is active; it counts as
			// pressed this frame only on the frame it became active.
			if (Screen.Primary.IsActive)
				_frameAnyInputState.SetHadInput(InputSource.Touchscreen, Screen.Primary.BecameActiveThisFrame);

			if (_clientSettings.Gamepad.Unlocked)
			{
				foreach (Gamepad gamepad in Gamepad.all)
				{
					if (!ShouldPairDeviceForCurrentPlatform(gamepad))
						break;

					foreach (InputControl control in gamepad.allControls)
					{
						// Scanning a gamepad stops at its first held button, which also makes it
						// the frame's last used gamepad. A later gamepad with a held button
						// overrides an earlier one.
						if (control is ButtonControl button && RecordButtonInput(InputSource.Gamepad, ref _frameAnyInputState, button))
						{
							_frameAnyInputState.LastUsedGamepad = gamepad;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Pairs every allowed unpaired device, not only the one that produced the input.
		/// </summary>
		private void OnUnpairedDeviceUsed(InputControl control, InputEventPtr eventPtr)
		{
			using InputControlList<InputDevice> unpairedInputDevices = InputUser.GetUnpairedInputDevices();

			foreach (InputDevice deviceInUse in unpairedInputDevices)
			{
				if (!ShouldPairDeviceForCurrentPlatform(deviceInUse))
					continue;

				_inputUser = InputUser.PerformPairingWithDevice(deviceInUse, _inputUser);
			}
		}

		private void OnInputUserChange(InputUser user, InputUserChange change, InputDevice device)
		{
			// Changes of other input users are ignored.
			if (user != _inputUser)
				return;

			Debug.Log($"{nameof(OnInputUserChange)}: {change} | {device}");

			switch (change)
			{
				// Creates a bindings cache for each gamepad type on the first change and marks
				// every cache dirty. _gamepadTypeToBindings is filled only here, so gamepad icon
				// lookups fail until the first ControlsChanged arrives.
				case InputUserChange.ControlsChanged:
					foreach (GamepadType type in EnumUtility<GamepadType>.Values)
					{
						if (!_gamepadTypeToBindings.TryGetValue(type, out GamepadBindings bindings))
						{
							bindings = new GamepadBindings(type, _actions, _inputIconSettings);
							_gamepadTypeToBindings[type] = bindings;
						}

						bindings.ClearCachedBindings();
					}

					_actionToBindingString.Clear();

					InvokeOnControlsChanged();

					break;
				case InputUserChange.Added:
				case InputUserChange.Removed:
				case InputUserChange.DevicePaired:
				case InputUserChange.DeviceUnpaired:
				case InputUserChange.DeviceLost:
				case InputUserChange.DeviceRegained:
				case InputUserChange.AccountChanged:
				case InputUserChange.AccountNameChanged:
				case InputUserChange.AccountSelectionInProgress:
				case InputUserChange.AccountSelectionCanceled:
				case InputUserChange.AccountSelectionComplete:
				case InputUserChange.ControlSchemeChanged:
					break;
				default:
					// Any change kind not listed above throws, so newly added enum values surface
					// at once.
					throw new ArgumentOutOfRangeException(nameof(change), change, null);
			}
		}

		/// <summary>
		/// Picks the gamepad control scheme and pairs the remaining devices. It returns false only
		/// when no gamepad has been used yet. The Switch platform always uses the Switch scheme.
		/// Elsewhere a Switch-type pad gets the Switch scheme, the Steam Deck platform its own
		/// scheme, and anything else the generic gamepad scheme.
		/// </summary>
		private bool TryRefreshGamepadControlScheme()
		{
			if (_lastUsedGamepad == null)
				return false;

			string nextControlScheme;
			if (_platformInformation.Platform == Platform.Switch)
			{
				nextControlScheme = ControlScheme.GamepadSwitch;
			}
			else
			{
				GamepadType gamepadType = GamepadTypeFromGamepad(_lastUsedGamepad);
				bool isSwitch = gamepadType is GamepadType.SwitchNPad or GamepadType.SwitchProController;
				nextControlScheme = isSwitch ? ControlScheme.GamepadSwitch : _platformInformation.Platform == Platform.SteamDeck ? ControlScheme.GamepadSteamDeck : ControlScheme.Gamepad;
			}

			_inputUser
				.ActivateControlScheme(nextControlScheme)
				.AndPairRemainingDevices();

			return true;
		}

		private void SetCurrentInputMode(InputMode inputMode, bool forced)
		{
			// Unforced calls are no-ops when the mode is unchanged, which keeps Tick from redoing
			// the side effects every frame.
			if (forced == false && inputMode == CurrentInputMode)
				return;

			CurrentInputMode = inputMode;
			if (CurrentInputMode == InputMode.Gamepad)
			{
				if (_platformInformation.Platform == Platform.SteamDeck)
					TouchSimulation.Enable();

				Screen.SetInputMode(InputMode.Gamepad);

				Selectable.SetSelectedVisualsEnabled(true);
				// In gamepad mode, shortcut keys do not consume input; in keyboard/mouse mode they
				// do.
				InputSystem.settings.shortcutKeysConsumeInput = false;

				TryRefreshGamepadControlScheme();
			}
			else
			{
				if (_platformInformation.Platform == Platform.SteamDeck)
					TouchSimulation.Disable();

				Screen.SetInputMode(InputMode.KeyboardMouse);

				Selectable.SetSelectedVisualsEnabled(false);
				InputSystem.settings.shortcutKeysConsumeInput = true;
				
				_inputUser.ActivateControlScheme(ControlScheme.KeyboardMouse).AndPairRemainingDevices();
			}

			InvokeOnControlsChanged();
		}

		private void HandleInputActionTriggered(InputAction.CallbackContext context)
		{
			// Action events are dropped entirely while the OS-level input level is active.
			if (CurrentInputLevel == InputLevel.OperatingSystem)
				return;

			// A button action is dropped if any of its bindings shares an effective path with a
			// squelched binding. For example, after squelching an action bound to
			// <Keyboard>/enter, another button action bound to enter is ignored until the next
			// Tick.
			if (context.action.type == InputActionType.Button && _squelchedBindingPaths.Count > 0)
			{
				bool anyBound = false;
				foreach (InputBinding binding in context.action.bindings)
				{
					foreach (string effectivePath in _squelchedBindingPaths)
					{
						if (binding.effectivePath == effectivePath)
						{
							anyBound = true;
							break;
						}
					}

					if (anyBound)
						break;
				}

				if (anyBound)
					return;
			}

			ActionReference actionReference = new ActionReference(context.action.name);
			InputSource inputSource = InputSource.Unknown;
			// Devices of other kinds leave the source as Unknown.
			switch (context.control.device)
			{
				case Gamepad _:
					inputSource = InputSource.Gamepad;
					break;
				case Keyboard _:
					inputSource = InputSource.Keyboard;
					break;
				case Mouse _:
					inputSource = InputSource.Mouse;
					break;
				case Touchscreen _:
					inputSource = InputSource.Touchscreen;
					break;
			}

			InputPhase phase = context.phase switch
			{
				InputActionPhase.Started => InputPhase.Down,
				InputActionPhase.Performed => InputPhase.Held,
				InputActionPhase.Canceled => InputPhase.Up,
				_ => InputPhase.Unknown
			};


			InputEvent inputEvent;

			// Vector2 actions carry a 2D value; every other value type is read as a float.
			if (context.valueType == typeof(Vector2))
			{
				inputEvent = new InputEvent(actionReference, inputSource, phase, context.ReadValue<Vector2>());
			}
			else
			{
				inputEvent = new InputEvent(actionReference, inputSource, phase, context.ReadValue<float>());
			}

			// Callbacks of the current level get the event first, then those registered at the
			// Always level.
			foreach (IInputEventCallback callback in GetCurrentCallbacks())
			{
				callback.CheckInput(inputEvent);
			}

			foreach (IInputEventCallback callback in GetCallbacks(InputLevel.Always))
			{
				callback.CheckInput(inputEvent);
			}
		}

		/// <summary>
		/// Enables exactly the action maps whose names are in the list and disables all others.
		/// </summary>
		protected override void SetCategoriesForNewScene(params string[] categories)
		{
			foreach (InputActionMap map in _actions.actionMaps)
			{
				if (categories.Contains(map.name))
				{
					map.Enable();
				}
				else
				{
					map.Disable();
				}
			}
		}

		public override string GetMappedButtonName(ActionReference actionReference, bool addParenthesisForKeyboard = false)
		{
			if (!TryGetMappedButtonName(actionReference, out string buttonName, addParenthesisForKeyboard))
				return "<NOT BOUND>";

			return buttonName;
		}

		/// <summary>
		/// In gamepad mode the name is a sprite tag for the first binding's icon. Otherwise a
		/// keyboard string is built once per action and cached until controls change. The fallback
		/// order is the full binding display string, then composite keyboard parts, then plain
		/// keyboard keys. Once an action is found the keyboard branch returns true even if the
		/// string is empty, because string.Join never yields null.
		/// </summary>
		public override bool TryGetMappedButtonName(ActionReference actionReference, out string buttonName, bool addParenthesisForKeyboard = false)
		{
			buttonName = null;

			if (CurrentInputMode == InputMode.Gamepad)
			{
				if (!TryGetBindingMetadata(actionReference, out BindingMetadata binding))
					return false;

				if (binding.IconSpriteName == null)
					return false;

				buttonName = UIStringCache.GetSpriteTag(binding.IconSpriteName);
			}
			else
			{
				if (!_actionToBindingString.TryGetValue(actionReference.Identifier, out buttonName))
				{
					InputAction inputAction = _actions.FindAction(actionReference.Identifier);
					if (inputAction == null)
						return false;

					buttonName = inputAction.GetBindingDisplayString();

					if (string.IsNullOrEmpty(buttonName))
					{
						// For example, composite parts <Keyboard>/ctrl and <Keyboard>/s give "Ctrl
						// + S".
						buttonName = GetModifierShortcutKeys(inputAction);
					}

					if (string.IsNullOrEmpty(buttonName))
					{
						buttonName = GetKeyboardDisplayString(inputAction);
					}

					_actionToBindingString[actionReference.Identifier] = buttonName;
				}

				if (buttonName != null && addParenthesisForKeyboard)
					buttonName = "(" + buttonName + ")";
			}

			return buttonName != null;
		}
		
		/// <summary>
		/// Plain keyboard bindings are joined with no separator, each key name having its first
		/// letter upper-cased; for example &lt;Keyboard&gt;/space gives "Space".
		/// </summary>
		private string GetKeyboardDisplayString(InputAction inputAction)
		{
			IEnumerable<string> keyboardKeys = inputAction.bindings
				.Where(binding => !binding.isPartOfComposite && binding.path.StartsWith("<Keyboard>/"))
				.Select(binding => binding.path.Substring("<Keyboard>/".Length))
				.Select(CapitalizeFirstLetter);

			return string.Join("", keyboardKeys);
		}

		private string GetModifierShortcutKeys(InputAction inputAction)
		{
			if (inputAction == null)
			{
				return "";
			}

			IEnumerable<string> keyboardKeys = inputAction.bindings
				.Where(binding => binding.isPartOfComposite && binding.path.StartsWith("<Keyboard>/"))
				.Select(binding => binding.path.Substring("<Keyboard>/".Length))
				.Select(CapitalizeFirstLetter);

			return string.Join(" + ", keyboardKeys);
		}

		/// <summary>
		/// Only the first character is upper-cased and the rest is left as is.
		/// </summary>
		private static string CapitalizeFirstLetter(string str)
		{
			string firstLetter = str[0].ToString().ToUpper();
			if (str.Length > 1)
			{
				firstLetter += str.Substring(1);
			}

			return firstLetter;
		}

		/// <summary>
		/// Gamepad mode puts the icon tag before the text; keyboard mode puts the uncached binding
		/// display string in parentheses after it. If nothing is found, the text is returned
		/// unchanged.
		/// </summary>
		public override string AppendMappedButtonName(string str, ActionReference actionReference)
		{
			if (CurrentInputMode == InputMode.Gamepad)
			{
				if (TryGetBindingMetadata(actionReference, out BindingMetadata binding))
				{
					string spriteTag = UIStringCache.GetSpriteTag(binding.IconSpriteName);
					return $"{spriteTag} {str}";
				}
			}
			else
			{
				InputAction inputAction = _actions.FindAction(actionReference.Identifier);
				string bindingText = inputAction?.GetBindingDisplayString();
				if (bindingText != null)
				{
					return $"{str} ({bindingText})";
				}
			}

			return str;
		}

		public override bool IsAnyInputHeld(object poller) =>
			PollAnyInput(poller, onlyPressedThisFrame: false, inputSources: InputSourceMask.Any);

		/// <summary>
		/// Reads only the snapshot built at the start of Tick, so results reflect this frame's
		/// scan, not live device state. Mask bit 1 &lt;&lt; (int)source selects which sources
		/// count.
		/// </summary>
		public override bool PollAnyInput(object poller, bool onlyPressedThisFrame, InputSourceMask inputSources)
		{
			if (!IsPollerAtCurrentInputLevel(poller))
				return false;

			foreach (InputSource inputSource in EnumUtility<InputSource>.Values)
			{
				if (inputSource == InputSource.Unknown)
					continue;

				InputSourceMask mask = (InputSourceMask)(1 << (int)inputSource);
				if ((inputSources & mask) == 0)
					continue;

				if (_frameAnyInputState.HadInput(inputSource, out bool pressedThisFrame) == false)
					continue;

				if (onlyPressedThisFrame && !pressedThisFrame)
					continue;

				return true;
			}

			return false;
		}

		public override bool IsKeyDown(object poller, ActionReference action) =>
			IsPollerAtCurrentInputLevel(poller) && _actions[action.Identifier].WasPressedThisFrame();

		public override bool IsKeyDown(object poller, Key key) =>
			IsPollerAtCurrentInputLevel(poller) && Keyboard.current != null && Keyboard.current[key].wasPressedThisFrame;

		public override bool IsKeyUp(object poller, ActionReference action) =>
			IsPollerAtCurrentInputLevel(poller) && _actions[action.Identifier].WasReleasedThisFrame();

		public override bool IsKeyUp(object poller, Key key) =>
			IsPollerAtCurrentInputLevel(poller) && Keyboard.current != null && Keyboard.current[key].wasReleasedThisFrame;

		public override bool IsKeyHeld(object poller, ActionReference action) =>
			IsPollerAtCurrentInputLevel(poller) && _actions[action.Identifier].IsPressed();

		public override bool IsKeyHeld(object poller, Key key) =>
			IsPollerAtCurrentInputLevel(poller) && Keyboard.current != null && Keyboard.current[key].isPressed;

		/// <summary>
		/// The first request for an action starts tracking it, seeding 1 if held or -1 if not;
		/// after that, TrackPressIds updates it each Tick. Callers get null while the action is
		/// released, so comparing ids tells a new press from a continued hold.
		/// </summary>
		public override int? GetKeyPressId(ActionReference action)
		{
			if (!_actionToPressIdIndex.TryGetValue(action, out int index))
			{
				index = _trackActionPressIds.Count;
				_trackActionPressIds.Add(action);
				bool isPressed = _actions[action.Identifier].IsPressed();
				_currentActionPressIds.Add(isPressed ? 1 : -1);
				_actionToPressIdIndex.Add(action, index);
			}

			int pressId = _currentActionPressIds[index];
			return pressId > 0 ? pressId : null;
		}

		public override bool IsCtrlHeld() =>
			Keyboard.current != null && Keyboard.current.ctrlKey.isPressed;

		public override bool IsShiftHeld() =>
			Keyboard.current != null && Keyboard.current.shiftKey.isPressed;

		public override bool IsAltHeld() =>
			Keyboard.current != null && Keyboard.current.altKey.isPressed;

		public override bool IsOSFunctionHeld()
		{
			if (Keyboard.current == null)
				return false;

			if (Keyboard.current.leftWindowsKey.isPressed || Keyboard.current.rightWindowsKey.isPressed)
				return true;

			return false;
		}

		/// <summary>
		/// Returns true only while the button is held; whether it started this frame is stored as
		/// the pressed flag.
		/// </summary>
		private static bool RecordButtonInput(InputSource source, ref AnyInputState state, ButtonControl control)
		{
			if (!control.isPressed)
				return false;

			state.SetHadInput(source, control.wasPressedThisFrame);
			return true;
		}

		public override float GetAxis(object poller, ActionReference action) =>
			IsPollerAtCurrentInputLevel(poller) ? _actions[action.Identifier].ReadValue<float>() : 0f;

		public override Vector2 GetStick(object poller, ActionReference action) =>
			IsPollerAtCurrentInputLevel(poller) ? _actions[action.Identifier].ReadValue<Vector2>() : Vector2.zero;

		public override bool IsMouseButtonDown(object poller, MouseButton button) =>
			IsPollerAtCurrentInputLevel(poller) && InputResponseFromMouseButton(button).BecameActiveThisFrame;

		public override bool IsMouseButtonUp(object poller, MouseButton button) =>
			IsPollerAtCurrentInputLevel(poller) && InputResponseFromMouseButton(button).BecameInactiveThisFrame;

		public override bool IsMouseButtonHeld(object poller, MouseButton button) =>
			IsPollerAtCurrentInputLevel(poller) && InputResponseFromMouseButton(button).IsActive;

		/// <summary>
		/// Left, right and middle map to the screen's primary, secondary and tertiary responses;
		/// any other value throws.
		/// </summary>
		private IScreenInputResponse InputResponseFromMouseButton(MouseButton button) =>
			button switch
			{
				MouseButton.Left => Screen.Primary,
				MouseButton.Right => Screen.Secondary,
				MouseButton.Middle => Screen.Tertiary,
				_ => throw new ArgumentOutOfRangeException(nameof(button), button, $"Unrecognized mouse button {button}")
			};

		/// <summary>
		/// Clears the action's existing overrides and starts an interactive rebind limited to
		/// keyboard controls. The returned Async completes only when the rebind operation calls
		/// OnComplete.
		/// </summary>
		public override Async<RebindingResponse> AddOverride(ActionReference action)
		{
			InputAction inputAction = _actions.FindAction(action.Identifier);

			if (inputAction == null)
				return Async<RebindingResponse>.MakePrecompleted(new RebindingResponse(action, RebindingResult.Error, "Action not found"));

			Async<RebindingResponse> result = new Async<RebindingResponse>();
			inputAction.RemoveAllBindingOverrides();
			bool inputWasEnabled = inputAction.enabled;

			// The action is disabled for the duration of the rebind and re-enabled on completion
			// only if it was enabled before.
			if (inputWasEnabled)
				inputAction.Disable();

			// The target binding index defaults to 0 when the action has no keyboard composite
			// part named "binding".
			int targetBindingIndex = 0;
			// Picks the first composite part named "binding" with a keyboard path, so a modifier
			// composite rebinds its key part and not the modifier.
			for (int i = 0; i < inputAction.bindings.Count; i++)
			{
				InputBinding binding = inputAction.bindings[i];
				if (binding.isPartOfComposite && binding.name == "binding" && binding.path.Contains("Keyboard"))
				{
					targetBindingIndex = i;
					break;
				}
			}

			inputAction
				.PerformInteractiveRebinding()
				.WithControlsHavingToMatchPath("Keyboard")
				.WithTargetBinding(targetBindingIndex)
				.OnComplete(operation =>
				{
					if (inputWasEnabled)
						inputAction.Enable();

					operation.Dispose();

					OnBindingChanged.SafeInvoke(action);
					result.Complete(new RebindingResponse(action, RebindingResult.Success));
				})
				.Start();

			return result;
		}

		public override Async<RebindingResponse> RemoveOverride(ActionReference action)
		{
			InputAction inputAction = _actions.FindAction(action.Identifier);
			if (inputAction == null)
				return Async<RebindingResponse>.MakePrecompleted(new RebindingResponse(action, RebindingResult.Error, "Action not found"));

			inputAction.RemoveAllBindingOverrides();
			OnBindingChanged.SafeInvoke(action);

			return Async.MakePrecompleted(new RebindingResponse(action, RebindingResult.Success));
		}

		public override bool TryGetOverride(ActionReference action, out BindingContainer bindingContainer)
		{
			bindingContainer = null;
			InputAction inputAction = _actions.FindAction(action.Identifier);
			if (inputAction == null)
				return false;

			bindingContainer = ContainerFromAction(inputAction);

			return true;
		}

		/// <summary>
		/// Lists button actions only, leaving out the Gamepad, Trailer and Camera maps.
		/// </summary>
		public override List<BindingContainer> GetAllOverrideableActions()
		{
			return _actions
				.Where(a => a.type == InputActionType.Button && a.actionMap.name != "Gamepad" && a.actionMap.name != "Trailer" && a.actionMap.name != "Camera")
				.Select(a => ContainerFromAction(a))
				.ToList();
		}

		private static BindingContainer ContainerFromAction(InputAction action)
		{
			// The default text joins the display strings of all keyboard bindings with " | ",
			// ignoring overrides. The current override is the display string of the first
			// overridden keyboard binding, or null when none exists.
			string keyboardBindings = string.Join(" | ", action.bindings.Where(ib => ib.path.Contains("<Keyboard>")).Select(ib => ib.ToDisplayString(InputBinding.DisplayStringOptions.IgnoreBindingOverrides)));
			string currentOverride = null;
			foreach (InputBinding binding in action.bindings)
			{
				if (binding.hasOverrides && binding.path.Contains("<Keyboard>"))
				{
					currentOverride = binding.ToDisplayString();
					break;
				}
			}

			return new BindingContainer
			{
				action = new ActionReference(action.name),
				categoryName = action.actionMap.name,
				subCategoryName = TryGetSubCategoryName(action.name),
				defaultBinding = keyboardBindings,
				currentOverride = currentOverride
			};
		}

		/// <summary>
		/// Checks are made in this order and the first match wins; names that match none get an
		/// empty subcategory.
		/// </summary>
		private static string TryGetSubCategoryName(string actionName)
		{
			if(actionName.Contains("BuildMenu")) return "BuildMenu";
			if(actionName.Contains("KingdomOverview")) return "KingdomOverview";
			if(actionName.Contains("SplitTroopSize")) return "SplitTroopSize";
			return string.Empty;
		}

		public override Async<bool> SaveOverrides() => Async.FromUniTask(SaveOverridesTask);

		/// <summary>
		/// Empty override JSON deletes any existing file, so stale overrides are not loaded later.
		/// The task always reports true.
		/// </summary>
		private async UniTask<bool> SaveOverridesTask()
		{
			FileSystemPath path = FileSystemPath.ForPrimaryUser(StoredOverridesFilename);
			string json = _actions.SaveBindingOverridesAsJson();
			if (!string.IsNullOrEmpty(json))
			{
				await _fileSystemManager.WriteText(path, json);
			}
			else if (await _fileSystemManager.Exists(path))
			{
				await _fileSystemManager.Delete(path);
			}

			return true;
		}

		public override Async<bool> LoadOverrides() => Async.FromUniTask(LoadOverridesTask());

		/// <summary>
		/// Returns false without touching the actions when no override file exists.
		/// </summary>
		private async UniTask<bool> LoadOverridesTask()
		{
			FileSystemPath path = FileSystemPath.ForPrimaryUser(StoredOverridesFilename);
			if (!await _fileSystemManager.Exists(path))
				return false;

			string json = await _fileSystemManager.LoadText(path);
			_actions.LoadBindingOverridesFromJson(json);

			return true;
		}

		public override void ClearAllOverrides()
		{
			_actions.RemoveAllBindingOverrides();
		}

		public override bool TryGetBindingMetadata(ActionReference action, out BindingMetadata bindingMetadata)
		{
			if (TryGetBindingMetadata(action, out IReadOnlyList<BindingMetadata> compositeMetadata))
			{
				// The list is never empty, because GamepadBindings stores only non-empty
				// composites. For a composite, element 0 is its header binding.
				bindingMetadata = compositeMetadata[0];
				return true;
			}

			bindingMetadata = default;
			return false;
		}

		/// <summary>
		/// Looks up the cache of the current gamepad type; this fails outside gamepad mode and
		/// before the first ControlsChanged creates the caches.
		/// </summary>
		public override bool TryGetBindingMetadata(ActionReference action, out IReadOnlyList<BindingMetadata> bindingMetadata)
		{
			bindingMetadata = null;

			GamepadType currentGamepadType = CurrentGamepadType;
			if (currentGamepadType == GamepadType.None)
				return false;

			if (!_gamepadTypeToBindings.TryGetValue(currentGamepadType, out GamepadBindings bindings))
				return false;

			return bindings.TryGetBindingMetadata(action, out bindingMetadata);
		}

		public override string TryGetControlSpriteName(GamepadControl control)
		{
			GamepadType currentGamepadType = CurrentGamepadType;
			if (currentGamepadType == GamepadType.None)
				return null;

			return _inputIconSettings.GetSpriteName(control, currentGamepadType);
		}

		/// <summary>
		/// The Steam Deck platform wins over the pad's layout. DualShock-derived layouts map to
		/// PlayStation, Switch Pro HID layouts to the Switch Pro type, and everything else to Xbox
		/// One.
		/// </summary>
		private GamepadType GamepadTypeFromGamepad(Gamepad gamepad)
		{
			if (_platformInformation.Platform == Platform.SteamDeck)
				return GamepadType.SteamDeck;

			if (InputSystem.IsFirstLayoutBasedOnSecond(gamepad.layout, "DualShockGamepad"))
				return GamepadType.PlayStation;

			if (InputSystem.IsFirstLayoutBasedOnSecond(gamepad.layout, "SwitchProControllerHID"))
				return GamepadType.SwitchProController;

			return GamepadType.XboxOne;
		}

		public override void SquelchUIEventsNextTick()
		{
			if (_inputModule != null)
				_inputModule.IgnoreInputEventsNextProcess();
		}

		/// <summary>
		/// Adds the effective path of each binding of a button action; HandleInputActionTriggered
		/// then drops matching button actions until the next Tick clears the set. Non-button
		/// actions are ignored.
		/// </summary>
		public override void SquelchBoundButtonUntilEndOfFrame(ActionReference action)
		{
			InputAction actionInstance = _actions[action.Identifier];
			if (actionInstance == null || actionInstance.type != InputActionType.Button)
				return;

			foreach (InputBinding binding in actionInstance.bindings)
				_squelchedBindingPaths.Add(binding.effectivePath);
		}

		public override int GetConnectedGamepadCount() => Gamepad.all.Count;

		/// <summary>
		/// On console platforms only gamepads are paired or scanned; on every other platform all
		/// devices are allowed.
		/// </summary>
		private bool ShouldPairDeviceForCurrentPlatform(InputDevice device)
		{
			if (!PlatformMask.Consoles.Includes(_platformInformation.Platform))
				return true;

			return device is Gamepad;
		}
		#endregion

		// Fields
		#region Fields
		private const string StoredOverridesFilename = "UnityInputOverrides.json";

		private readonly InputActionAsset _actions;
		private readonly InputSystemUIInputModule _inputModule;
		private readonly IPlatformManager _platformManager;
		private readonly PlatformInformation _platformInformation;
		private readonly IFileSystemManager _fileSystemManager;
		private readonly IInputIconSettings _inputIconSettings;
		private readonly IClientSettings _clientSettings;
		private readonly HashSet<string> _squelchedBindingPaths;

		private readonly Dictionary<GamepadType, GamepadBindings> _gamepadTypeToBindings;
		/// <summary>
		/// Keyed by action identifier, holding keyboard display strings; cleared on
		/// ControlsChanged.
		/// </summary>
		private readonly Dictionary<string, string> _actionToBindingString;

		/// <summary>
		/// These three collections run in parallel. The dictionary gives each tracked action's
		/// index into the two lists, which hold the action and its current press id.
		/// </summary>
		private readonly Dictionary<ActionReference, int> _actionToPressIdIndex;
		private readonly List<ActionReference> _trackActionPressIds;
		private readonly List<int> _currentActionPressIds;

		private Gamepad _lastUsedGamepad; // We don't want to clear this out just because the user is "using the keyboard", but some props may be dependent on it, so we keep track of this separately from "new" input from Tick()
		private GamepadType _lastUsedGamepadType;
		/// <summary>
		/// Rebuilt from scratch at the start of each Tick.
		/// </summary>
		private AnyInputState _frameAnyInputState;
		private InputUser _inputUser;
		/// <summary>
		/// Seconds the cursor stays visible after mouse movement, counted down in unscaled time.
		/// </summary>
		private float _showCursorTimer;
		/// <summary>
		/// Null until the first Tick that finds a mouse, so the first reading is not treated as
		/// movement.
		/// </summary>
		private Vector2? _lastMousePosition;
		#endregion
	}
}
