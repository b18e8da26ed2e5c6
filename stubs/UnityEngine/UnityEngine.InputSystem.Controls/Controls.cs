// Stand-in for UnityEngine.InputSystem.Controls: axes, buttons, keys, 2D vectors, sticks, d-pads and touches over a device's state.
using System;

namespace UnityEngine.InputSystem.Controls
{
    // A float, kept in one slot of the device state or computed from other controls.
    public class AxisControl : InputControl<float>
    {
        internal int m_Slot = -1;
        internal Func<float[], float> m_Compute;

        internal override void Setup() => m_Slot = device.m_SlotCount++;

        /// <summary>
        /// The slot value is returned raw. Unity's AxisControl applies its clamp, normalize, scale
        /// and invert settings, which have no counterpart here.
        /// </summary>
        internal override float ReadValue(float[] state) => m_Compute != null ? m_Compute(state) : state[m_Slot];

        internal override float Magnitude(float[] state) => Math.Abs(ReadValue(state));

        internal override void Write(float[] state, object value)
        {
            if (m_Compute != null)
            {
                base.Write(state, value);
            }
            if (value is Vector2)
            {
                throw new ArgumentException($"Control '{path}' takes a float, not a {value.GetType().Name}");
            }
            state[m_Slot] = Convert.ToSingle(value);
        }
    }

    public class ButtonControl : AxisControl
    {
        /// <summary>
        /// The press point is fixed at 0.5. Unity's ButtonControl takes it from the control's own
        /// pressPoint or, by default, from InputSystem.settings.defaultButtonPressPoint, which is
        /// 0.5 unless changed.
        /// </summary>
        internal const float PressPoint = 0.5f;
        internal int m_PressSeq;

        public bool isPressed => IsPressed(device.state);
        public bool wasPressedThisFrame => isPressed && !IsPressed(device.previous);
        public bool wasReleasedThisFrame => !isPressed && IsPressed(device.previous);

        internal bool IsPressed(float[] state) => ReadValue(state) >= PressPoint;
    }

    public class KeyControl : ButtonControl
    {
        public Key keyCode { get; internal set; }
    }

    public class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; internal set; }
        public AxisControl y { get; internal set; }

        internal override void Setup()
        {
            x = Add<AxisControl>("x", "Axis");
            y = Add<AxisControl>("y", "Axis");
        }

        internal override Vector2 ReadValue(float[] state) => new Vector2(x.ReadValue(state), y.ReadValue(state));

        internal override float Magnitude(float[] state) => ReadValue(state).magnitude;

        internal override void Write(float[] state, object value)
        {
            if (!(value is Vector2 v))
            {
                throw new ArgumentException($"Control '{path}' takes a Vector2, not a {value.GetType().Name}");
            }
            x.Write(state, v.x);
            y.Write(state, v.y);
        }
    }

    // A stick: x and y in state; up/down/left/right are buttons read from them.
    public class StickControl : Vector2Control
    {
        public ButtonControl up { get; private set; }
        public ButtonControl down { get; private set; }
        public ButtonControl left { get; private set; }
        public ButtonControl right { get; private set; }

        internal override void Setup()
        {
            base.Setup();
            up = Half("up", s => y.ReadValue(s));
            down = Half("down", s => -y.ReadValue(s));
            left = Half("left", s => -x.ReadValue(s));
            right = Half("right", s => x.ReadValue(s));
        }

        private ButtonControl Half(string direction, Func<float[], float> read)
        {
            var button = Add<ButtonControl>(direction, "Button");
            button.m_Compute = s => Math.Max(read(s), 0f);
            return button;
        }
    }

    // A d-pad: four buttons in state; x and y are read from them.
    public class DpadControl : Vector2Control
    {
        public ButtonControl up { get; private set; }
        public ButtonControl down { get; private set; }
        public ButtonControl left { get; private set; }
        public ButtonControl right { get; private set; }

        internal override void Setup()
        {
            up = Add<ButtonControl>("up", "Button");
            down = Add<ButtonControl>("down", "Button");
            left = Add<ButtonControl>("left", "Button");
            right = Add<ButtonControl>("right", "Button");
            // The vector is not normalized. Up and right together read (1, 1) here, where Unity's
            // DpadControl gives about (0.707, 0.707) for a diagonal.
            x = Add<AxisControl>("x", "Axis");
            x.m_Compute = s => right.ReadValue(s) - left.ReadValue(s);
            y = Add<AxisControl>("y", "Axis");
            y.m_Compute = s => up.ReadValue(s) - down.ReadValue(s);
        }

        internal override void Write(float[] state, object value)
        {
            if (!(value is Vector2 v))
            {
                throw new ArgumentException($"Control '{path}' takes a Vector2, not a {value.GetType().Name}");
            }
            right.Write(state, Math.Max(v.x, 0f));
            left.Write(state, Math.Max(-v.x, 0f));
            up.Write(state, Math.Max(v.y, 0f));
            down.Write(state, Math.Max(-v.y, 0f));
        }
    }

    // One finger on a touchscreen: its press and position; the value is the position.
    public class TouchControl : InputControl<Vector2>
    {
        internal int m_TouchId;
        internal Vector2 m_StartPosition;

        public ButtonControl press { get; private set; }
        public Vector2Control position { get; private set; }

        internal override void Setup()
        {
            press = Add<ButtonControl>("press", "Button");
            position = Add<Vector2Control>("position", "Vector2");
        }

        /// <summary>
        /// The value is only the position. Unity's TouchControl has a TouchState value that carries
        /// the touch id, phase, position, delta and more.
        /// </summary>
        internal override Vector2 ReadValue(float[] state) => position.ReadValue(state);

        internal override float Magnitude(float[] state) => press.ReadValue(state);
    }
}
