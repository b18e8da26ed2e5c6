// Stand-in for UnityEngine.InputSystem's devices: InputDevice, Keyboard (with Key), Pointer, Mouse, Gamepad and Touchscreen.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl
    {
        internal readonly List<InputControl> m_Controls = new List<InputControl>();
        internal readonly List<InputControl> m_ResetEachUpdate = new List<InputControl>();
        internal int m_SlotCount;
        private float[] m_State;
        private float[] m_Previous;

        public InputDevice()
        {
            device = this;
            layout = GetType().Name;
            name = layout;
            displayName = layout;
        }

        // The current state, and the state at the start of the current input update.
        internal float[] state => m_State ??= new float[m_SlotCount];
        internal float[] previous => m_Previous ??= new float[m_SlotCount];

        public int deviceId { get; internal set; }
        public bool added => InputSystem.s_Devices.Contains(this);
        public ReadOnlyArray<InputControl> allControls => m_Controls.ToArray();
        /// <summary>
        /// The library's InputDevice reports byte[] as its value type, because its state is raw
        /// memory; this stub keeps float slots and gives a float[] copy instead.
        /// </summary>
        public override Type valueType => typeof(float[]);

        public override object ReadValueAsObject() => state.Clone();

        internal override object Read(float[] s) => s.Clone();

        internal override float Magnitude(float[] s) => m_Controls.Count == 0 ? 0f : m_Controls.Max(c => c.Magnitude(s));

        private static readonly Dictionary<Type, InputDevice> s_Current = new Dictionary<Type, InputDevice>();

        // The device of each kind that was last added or used: Keyboard.current, Mouse.current…
        internal static T Current<T>() where T : InputDevice => s_Current.TryGetValue(typeof(T), out InputDevice d) ? (T)d : null;

        public void MakeCurrent()
        {
            for (Type t = GetType(); t != typeof(InputDevice); t = t.BaseType)
            {
                s_Current[t] = this;
            }
        }

        internal void OnRemoved()
        {
            foreach (Type t in s_Current.Where(p => p.Value == this).Select(p => p.Key).ToList())
            {
                s_Current.Remove(t);
            }
        }
    }

    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete,
        CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        OEM1, OEM2, OEM3, OEM4, OEM5,
        LeftWindows = LeftMeta, RightWindows = RightMeta, LeftApple = LeftMeta, RightApple = RightMeta,
        LeftCommand = LeftMeta, RightCommand = RightMeta, AltGr = RightAlt
    }

    public class Keyboard : InputDevice
    {
        private readonly KeyControl[] m_Keys;

        public Keyboard()
        {
            var keys = new List<KeyControl>();
            for (Key k = Key.Space; k <= Key.OEM5; k++)
            {
                // LeftMeta, RightMeta and RightAlt share their values with aliases, so their names are spelled out.
                string text = k == Key.LeftMeta ? "LeftMeta" : k == Key.RightMeta ? "RightMeta" : k == Key.RightAlt ? "RightAlt" : k.ToString();
                string keyName = k >= Key.Digit1 && k <= Key.Digit0 ? text.Substring(5)
                    : char.ToLowerInvariant(text[0]) + text.Substring(1);
                string[] aliases = k == Key.LeftMeta ? new[] { "leftWindows", "leftCommand", "leftApple" }
                    : k == Key.RightMeta ? new[] { "rightWindows", "rightCommand", "rightApple" }
                    : k == Key.RightAlt ? new[] { "altGr" }
                    : Array.Empty<string>();
                KeyControl key = Add<KeyControl>(keyName, "Key", aliases);
                key.keyCode = k;
                keys.Add(key);
            }
            m_Keys = keys.ToArray();
            anyKey = Computed("anyKey", s => m_Keys.Max(key => key.ReadValue(s)));
            shiftKey = Computed("shift", s => Math.Max(this[Key.LeftShift].ReadValue(s), this[Key.RightShift].ReadValue(s)));
            altKey = Computed("alt", s => Math.Max(this[Key.LeftAlt].ReadValue(s), this[Key.RightAlt].ReadValue(s)));
            ctrlKey = Computed("ctrl", s => Math.Max(this[Key.LeftCtrl].ReadValue(s), this[Key.RightCtrl].ReadValue(s)));
        }

        public static Keyboard current => Current<Keyboard>();

        public KeyControl this[Key key] => key > Key.None && key <= Key.OEM5
            ? m_Keys[(int)key - 1]
            : throw new ArgumentOutOfRangeException(nameof(key));

        public ButtonControl anyKey { get; }
        public ButtonControl shiftKey { get; }
        public ButtonControl altKey { get; }
        public ButtonControl ctrlKey { get; }
        public KeyControl leftWindowsKey => this[Key.LeftWindows];
        public KeyControl rightWindowsKey => this[Key.RightWindows];

        private ButtonControl Computed(string controlName, Func<float[], float> read)
        {
            var button = Add<ButtonControl>(controlName, "Button");
            button.m_Compute = read;
            return button;
        }


    }

    public class Pointer : InputDevice
    {
        public Pointer()
        {
            position = Add<Vector2Control>("position", "Vector2");
            delta = Add<Vector2Control>("delta", "Vector2");
            press = Add<ButtonControl>("press", "Button");
            m_ResetEachUpdate.Add(delta);
        }

        public static Pointer current => Current<Pointer>();

        public Vector2Control position { get; }
        public Vector2Control delta { get; }
        public ButtonControl press { get; }


    }

    public class Mouse : Pointer
    {
        public Mouse()
        {
            leftButton = Add<ButtonControl>("leftButton", "Button");
            rightButton = Add<ButtonControl>("rightButton", "Button");
            middleButton = Add<ButtonControl>("middleButton", "Button");
            forwardButton = Add<ButtonControl>("forwardButton", "Button");
            backButton = Add<ButtonControl>("backButton", "Button");
            scroll = Add<Vector2Control>("scroll", "Vector2");
            m_ResetEachUpdate.Add(scroll);
            press.m_Compute = s => leftButton.ReadValue(s);
        }

        public static new Mouse current => Current<Mouse>();

        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
        public ButtonControl forwardButton { get; }
        public ButtonControl backButton { get; }
        public Vector2Control scroll { get; }


    }

    public class Gamepad : InputDevice
    {
        private static Gamepad[] s_All = Array.Empty<Gamepad>();

        public Gamepad()
        {
            buttonWest = Add<ButtonControl>("buttonWest", "Button", "x", "square");
            buttonNorth = Add<ButtonControl>("buttonNorth", "Button", "y", "triangle");
            buttonSouth = Add<ButtonControl>("buttonSouth", "Button", "a", "cross");
            buttonEast = Add<ButtonControl>("buttonEast", "Button", "b", "circle");
            leftStickButton = Add<ButtonControl>("leftStickPress", "Button");
            rightStickButton = Add<ButtonControl>("rightStickPress", "Button");
            startButton = Add<ButtonControl>("start", "Button");
            selectButton = Add<ButtonControl>("select", "Button");
            dpad = Add<DpadControl>("dpad", "Dpad");
            leftShoulder = Add<ButtonControl>("leftShoulder", "Button");
            rightShoulder = Add<ButtonControl>("rightShoulder", "Button");
            leftStick = Add<StickControl>("leftStick", "Stick");
            rightStick = Add<StickControl>("rightStick", "Stick");
            leftTrigger = Add<ButtonControl>("leftTrigger", "Button");
            rightTrigger = Add<ButtonControl>("rightTrigger", "Button");
        }

        public static Gamepad current => Current<Gamepad>();
        public static ReadOnlyArray<Gamepad> all => s_All;

        public ButtonControl buttonWest { get; }
        public ButtonControl buttonNorth { get; }
        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl leftStickButton { get; }
        public ButtonControl rightStickButton { get; }
        public ButtonControl startButton { get; }
        public ButtonControl selectButton { get; }
        public DpadControl dpad { get; }
        public ButtonControl leftShoulder { get; }
        public ButtonControl rightShoulder { get; }
        public StickControl leftStick { get; }
        public StickControl rightStick { get; }
        public ButtonControl leftTrigger { get; }
        public ButtonControl rightTrigger { get; }


        internal static void Refresh() => s_All = InputSystem.s_Devices.OfType<Gamepad>().ToArray();

    }

    public class Touchscreen : Pointer
    {
        /// <summary>
        /// Only five touch slots exist here; the library's touchscreen layout has ten, touch0 to
        /// touch9.
        /// </summary>
        private readonly TouchControl[] m_Touches = new TouchControl[5];

        public Touchscreen()
        {
            for (int i = 0; i < m_Touches.Length; i++)
            {
                m_Touches[i] = i == 0 ? Add<TouchControl>("touch0", "Touch", "primaryTouch") : Add<TouchControl>("touch" + i, "Touch");
            }
            position.x.m_Compute = s => primaryTouch.position.x.ReadValue(s);
            position.y.m_Compute = s => primaryTouch.position.y.ReadValue(s);
            press.m_Compute = s => primaryTouch.press.ReadValue(s);
        }

        public static new Touchscreen current => Current<Touchscreen>();

        public TouchControl primaryTouch => m_Touches[0];
        public ReadOnlyArray<TouchControl> touches => m_Touches;


    }

    public enum TouchPhase
    {
        None,
        Began,
        Moved,
        Ended,
        Canceled,
        Stationary
    }
}
