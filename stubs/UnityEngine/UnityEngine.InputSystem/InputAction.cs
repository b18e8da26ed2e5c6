// Stand-in for UnityEngine.InputSystem.InputAction: an action with its bindings, phases and started/performed/canceled callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public sealed class InputAction
    {
        internal static readonly List<InputAction> s_Enabled = new List<InputAction>();
        // Raised whenever bindings, masks, devices or pairings change, so actions find their controls again.
        internal static int s_Version;

        internal InputBinding[] m_Bindings = Array.Empty<InputBinding>();
        internal InputActionMap m_Map;
        private readonly List<Entry> m_Entries = new List<Entry>();
        private readonly HashSet<InputDevice> m_UsedDevices = new HashSet<InputDevice>();
        private int m_ResolvedVersion = -1;
        private Entry m_Driver;
        private InputControl m_Control;
        private object m_Value;
        private Type m_ValueType;
        private float m_Actuation;
        private double m_StartTime;
        private int m_PressedUpdate = -1;
        private int m_ReleasedUpdate = -1;
        private int m_PerformedUpdate = -1;
        private bool m_InitialCheck;

        public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null,
            string processors = null, string expectedControlType = null)
        {
            this.name = name;
            this.type = type;
            this.expectedControlType = expectedControlType;
            id = Guid.NewGuid();
            if (binding != null)
            {
                // The interactions and processors are stored on the binding, but nothing in this
                // stub applies them. The library runs processors on the value and lets
                // interactions such as Hold or Tap drive the phase.
                m_Bindings = new[] { new InputBinding(binding, name, null, processors, interactions) };
            }
        }

        public string name { get; }
        public InputActionType type { get; }
        public Guid id { get; internal set; }
        public string expectedControlType { get; }
        public InputActionMap actionMap => m_Map;
        public ReadOnlyArray<InputBinding> bindings => m_Bindings;
        private InputBinding? m_BindingMask;

        public InputBinding? bindingMask
        {
            get => m_BindingMask;
            set
            {
                m_BindingMask = value;
                s_Version++;
            }
        }

        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool enabled => phase != InputActionPhase.Disabled;
        public bool triggered => WasPerformedThisFrame();
        public InputControl activeControl => m_Actuation > 0f ? m_Control : null;


        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled)
            {
                return;
            }
            phase = InputActionPhase.Waiting;
            s_Enabled.Add(this);
            m_ResolvedVersion = -1;
            m_Actuation = 0f;
            // Value actions look at their controls' current state at the next update; buttons wait for a new press.
            m_InitialCheck = type == InputActionType.Value;
        }

        // An action in progress is canceled first.
        public void Disable()
        {
            if (!enabled)
            {
                return;
            }
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed)
            {
                m_Actuation = 0f;
                m_Value = null;
                Fire(InputActionPhase.Canceled);
            }
            s_Enabled.Remove(this);
            phase = InputActionPhase.Disabled;
            m_Actuation = 0f;
            m_Value = null;
            m_Driver = null;
            foreach (Entry e in m_Entries)
            {
                e.ConsumedBy = null;
            }
        }

        public bool IsPressed() => enabled && m_Actuation >= ButtonControl.PressPoint;
        public bool WasPressedThisFrame() => m_PressedUpdate == InputSystem.s_UpdateCount;
        public bool WasReleasedThisFrame() => m_ReleasedUpdate == InputSystem.s_UpdateCount;
        public bool WasPerformedThisFrame() => m_PerformedUpdate == InputSystem.s_UpdateCount;

        public TValue ReadValue<TValue>() where TValue : struct => ConvertValue<TValue>(m_Value, m_ValueType, m_Control, this);

        public object ReadValueAsObject() => m_Value;

        public override string ToString() => m_Map != null ? $"{m_Map.name}/{name}" : name;

        internal InputBinding? EffectiveMask => bindingMask ?? m_Map?.bindingMask ?? m_Map?.asset?.bindingMask;

        internal static TValue ConvertValue<TValue>(object value, Type valueType, InputControl control, InputAction action) where TValue : struct
        {
            if (value == null)
            {
                return default;
            }
            if (value is TValue result)
            {
                return result;
            }
            throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from control '{control?.path}' bound to action '{action}' "
                + $"(control is a '{control?.GetType().Name}' with value type '{valueType?.Name}')");
        }

        // Called for every state change of a device: each enabled action whose controls changed finds its new value and phase.
        internal static void OnStateChange(InputDevice device, float[] old, List<ButtonControl> pressed)
        {
            Reevaluate();
            InputAction[] actions = s_Enabled.ToArray();
            if (InputSystem.settings.shortcutKeysConsumeInput && pressed.Count > 0)
            {
                ConsumeShortcutKeys(actions, device, old, pressed);
            }
            foreach (InputAction action in actions)
            {
                if (action.enabled && action.m_UsedDevices.Contains(device) && action.AnyControlChanged(device, old))
                {
                    action.Evaluate(device, old);
                }
            }
        }

        // A key that newly completes bindings of several sizes (S for "S" and for "Ctrl+S") goes only to the largest ones.
        private static void ConsumeShortcutKeys(InputAction[] actions, InputDevice device, float[] old, List<ButtonControl> pressed)
        {
            var fresh = new List<(Entry entry, InputControl control)>();
            foreach (InputAction action in actions)
            {
                foreach (Entry e in action.m_Entries)
                {
                    if (e.ConsumedBy != null || e.Evaluate(device, old, out _, out _, out _) >= ButtonControl.PressPoint)
                    {
                        continue;
                    }
                    if (e.Evaluate(null, null, out _, out _, out InputControl control) >= ButtonControl.PressPoint
                        && control is ButtonControl button && pressed.Contains(button))
                    {
                        fresh.Add((e, control));
                    }
                }
            }
            foreach (var group in fresh.GroupBy(f => f.control))
            {
                int most = group.Max(f => f.entry.Complexity);
                foreach (var f in group.Where(f => f.entry.Complexity < most))
                {
                    f.entry.ConsumedBy = (ButtonControl)f.control;
                }
            }
        }

        internal static void RunInitialStateChecks()
        {
            foreach (InputAction action in s_Enabled.ToArray())
            {
                if (action.m_InitialCheck && action.enabled)
                {
                    action.m_InitialCheck = false;
                    action.EnsureResolved();
                    action.Evaluate(null, null);
                }
            }
        }

        // Actions whose controls changed (a device, mask, pairing or override) find them again; those in progress take their new state.
        internal static void Reevaluate()
        {
            foreach (InputAction action in s_Enabled.ToArray())
            {
                if (action.enabled && action.EnsureResolved() && action.m_Actuation > 0f)
                {
                    action.Evaluate(null, null);
                }
            }
        }

        private bool EnsureResolved()
        {
            if (m_ResolvedVersion == s_Version)
            {
                return false;
            }
            m_ResolvedVersion = s_Version;
            m_Entries.Clear();
            m_UsedDevices.Clear();
            m_Driver = null;
            InputBinding? mask = EffectiveMask;
            IEnumerable<InputDevice> devices = m_Map?.m_Devices ?? m_Map?.asset?.m_Devices ?? (IEnumerable<InputDevice>)InputSystem.s_Devices;
            Entry composite = null;
            for (int i = 0; i < m_Bindings.Length; i++)
            {
                InputBinding b = m_Bindings[i];
                if (b.isComposite)
                {
                    composite = Composites.Create(i, b.effectivePath);
                    if (composite != null)
                    {
                        m_Entries.Add(composite);
                    }
                    continue;
                }
                bool matches = mask == null || mask.Value.Matches(b);
                if (b.isPartOfComposite)
                {
                    if (composite != null && matches)
                    {
                        composite.Parts.Add(b.name ?? string.Empty);
                        composite.Controls.Add(InputControlPath.FindControls(b.effectivePath, devices).ToArray());
                    }
                    continue;
                }
                composite = null;
                if (matches)
                {
                    var entry = new Entry { Index = i };
                    entry.Parts.Add(string.Empty);
                    entry.Controls.Add(InputControlPath.FindControls(b.effectivePath, devices).ToArray());
                    m_Entries.Add(entry);
                }
            }
            m_Entries.RemoveAll(e => e.Controls.Count == 0);
            foreach (InputControl control in m_Entries.SelectMany(e => e.Controls.SelectMany(c => c)))
            {
                m_UsedDevices.Add(control.device);
            }
            return true;
        }

        private bool AnyControlChanged(InputDevice device, float[] old)
        {
            foreach (Entry e in m_Entries)
            {
                if (e.ChangedControl(device, old) != null)
                {
                    return true;
                }
            }
            return false;
        }

        // The most actuated binding drives the action (the current one wins ties); then the phase moves on.
        private void Evaluate(InputDevice device, float[] old)
        {
            Entry best = null;
            float actuation = 0f;
            object value = null;
            Type valueType = null;
            InputControl control = null;
            foreach (Entry e in m_Entries)
            {
                if (e.ConsumedBy != null)
                {
                    if (e.ConsumedBy.isPressed)
                    {
                        continue;
                    }
                    e.ConsumedBy = null;
                }
                float a = e.Evaluate(null, null, out object v, out Type t, out InputControl c);
                if (c != null && (best == null || a > actuation || (a == actuation && e == m_Driver)))
                {
                    best = e;
                    actuation = a;
                    value = v;
                    valueType = t;
                    control = c;
                }
            }
            if (best != null && device != null)
            {
                control = best.ChangedControl(device, old) ?? control;
            }
            Transition(best, actuation, value, valueType, control);
        }

        private void Transition(Entry driver, float actuation, object value, Type valueType, InputControl control)
        {
            float previousActuation = m_Actuation;
            object previousValue = m_Value;
            bool wasPressed = previousActuation >= ButtonControl.PressPoint;
            bool isPressed = actuation >= ButtonControl.PressPoint;
            if (isPressed && !wasPressed)
            {
                m_PressedUpdate = InputSystem.s_UpdateCount;
            }
            if (wasPressed && !isPressed)
            {
                m_ReleasedUpdate = InputSystem.s_UpdateCount;
            }
            m_Actuation = actuation;
            m_Driver = driver;
            m_ValueType = valueType ?? m_ValueType;
            m_Control = control ?? m_Control;
            switch (type)
            {
                case InputActionType.Button:
                    m_Value = isPressed ? value : null;
                    if (isPressed && !wasPressed)
                    {
                        StartAndPerform();
                    }
                    else if (wasPressed && !isPressed)
                    {
                        Fire(InputActionPhase.Canceled);
                    }
                    break;
                case InputActionType.Value:
                    m_Value = actuation > 0f ? value : null;
                    if (actuation > 0f && previousActuation <= 0f)
                    {
                        StartAndPerform();
                    }
                    else if (actuation > 0f && !Equals(value, previousValue))
                    {
                        Fire(InputActionPhase.Performed);
                    }
                    else if (actuation <= 0f && previousActuation > 0f)
                    {
                        Fire(InputActionPhase.Canceled);
                    }
                    break;
                // Pass-through here reports only the strongest binding, and only when its value
                // changes. The library performs on each change of any bound control and does no
                // conflict resolution between bindings.
                default:
                    m_Value = value;
                    if (!Equals(value, previousValue))
                    {
                        Fire(InputActionPhase.Performed);
                    }
                    break;
            }
        }

        private void StartAndPerform()
        {
            Fire(InputActionPhase.Started);
            if (enabled)
            {
                Fire(InputActionPhase.Performed);
            }
        }

        private void Fire(InputActionPhase newPhase)
        {
            phase = newPhase;
            if (newPhase == InputActionPhase.Started)
            {
                m_StartTime = InputSystem.s_EventTime;
            }
            if (newPhase == InputActionPhase.Performed)
            {
                m_PerformedUpdate = InputSystem.s_UpdateCount;
            }
            var context = new CallbackContext(this, m_Control, newPhase, newPhase == InputActionPhase.Canceled ? null : m_Value, m_ValueType,
                m_Actuation, InputSystem.s_EventTime, m_StartTime);
            InputSystem.Notify(newPhase == InputActionPhase.Started ? started : newPhase == InputActionPhase.Performed ? performed : canceled, context);
            InputSystem.Notify(m_Map?.m_ActionTriggered, context);
            if (newPhase == InputActionPhase.Canceled && phase == InputActionPhase.Canceled)
            {
                phase = InputActionPhase.Waiting;
            }
        }

        public struct CallbackContext
        {
            private readonly object m_Value;
            private readonly float m_Magnitude;

            internal CallbackContext(InputAction action, InputControl control, InputActionPhase phase, object value, Type valueType,
                float magnitude, double time, double startTime)
            {
                this.action = action;
                this.control = control;
                this.phase = phase;
                m_Value = value;
                this.valueType = valueType;
                m_Magnitude = magnitude;
                this.time = time;
                this.startTime = startTime;
            }

            public InputAction action { get; }
            public InputControl control { get; }
            public InputActionPhase phase { get; }
            public Type valueType { get; }
            public double time { get; }
            public double startTime { get; }
            public double duration => time - startTime;
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct => ConvertValue<TValue>(m_Value, valueType, control, action);

            public object ReadValueAsObject() => m_Value;

            public bool ReadValueAsButton() => m_Value != null && m_Magnitude >= ButtonControl.PressPoint;

            public override string ToString() => $"{{ action={action} phase={phase} time={time} control={control} value={m_Value} }}";
        }

        // One plain binding, or one composite with its parts, resolved to controls.
        internal sealed class Entry
        {
            public int Index;
            public Composites.Kind Kind;
            public bool Analog;
            public int Complexity = 1;
            public string[] Modifiers;
            public string Main;
            public readonly List<string> Parts = new List<string>();
            public readonly List<InputControl[]> Controls = new List<InputControl[]>();
            public ButtonControl ConsumedBy;

            // The control of this binding on the device whose value differs from the old state.
            public InputControl ChangedControl(InputDevice device, float[] old)
            {
                foreach (InputControl[] controls in Controls)
                {
                    foreach (InputControl c in controls)
                    {
                        if (c.device == device && !Equals(c.Read(old), c.Read(device.state)))
                        {
                            return c;
                        }
                    }
                }
                return null;
            }

            // Actuation, value and the strongest control; the given device is read in the given state, the others as they are now.
            public float Evaluate(InputDevice device, float[] state, out object value, out Type valueType, out InputControl control)
            {
                float[] State(InputControl c) => c.device == device ? state : c.device.state;
                float Part(string part, out InputControl strongest)
                {
                    strongest = null;
                    float most = 0f;
                    for (int i = 0; i < Parts.Count; i++)
                    {
                        if (!string.Equals(Parts[i], part, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        foreach (InputControl c in Controls[i])
                        {
                            float m = c.Magnitude(State(c));
                            if (strongest == null || m > most)
                            {
                                strongest = c;
                                most = m;
                            }
                        }
                    }
                    return most;
                }
                float Digital(float a) => Analog ? a : a >= ButtonControl.PressPoint ? 1f : 0f;
                switch (Kind)
                {
                    case Composites.Kind.Vector2:
                    {
                        var parts = new[] { "up", "down", "left", "right" };
                        var strengths = new float[4];
                        control = null;
                        float most = -1f;
                        for (int i = 0; i < 4; i++)
                        {
                            strengths[i] = Digital(Part(parts[i], out InputControl c));
                            if (c != null && strengths[i] > most)
                            {
                                most = strengths[i];
                                control = c;
                            }
                        }
                        var v = new Vector2(strengths[3] - strengths[2], strengths[0] - strengths[1]);
                        // Every mode other than 2 is normalized here, so mode=1 also gives a unit
                        // vector on diagonals. In the library, mode 1 (Digital) leaves (1, 1)
                        // unnormalized, and only mode 0 (DigitalNormalized) normalizes.
                        if (!Analog && v != Vector2.zero)
                        {
                            v = v.normalized;
                        }
                        value = v;
                        valueType = typeof(Vector2);
                        return v.magnitude;
                    }
                    case Composites.Kind.Axis:
                    {
                        float negative = Part("negative", out InputControl n);
                        float positive = Part("positive", out InputControl p);
                        control = p != null && (n == null || positive >= negative) ? p : n;
                        // When both sides are actuated, this stub gives their difference: positive
                        // 1 and negative 0.5 give 0.5. It also ignores the whichSideWins, minValue
                        // and maxValue parameters. By default, the library's axis composite gives
                        // the midpoint, 0, whenever both sides are actuated.
                        value = positive - negative;
                        valueType = typeof(float);
                        return Math.Abs(positive - negative);
                    }
                    case Composites.Kind.Modifiers:
                    {
                        float actuation = Part(Main, out control);
                        valueType = control?.valueType ?? typeof(float);
                        // Each modifier must be held, and pressed no later than the button itself.
                        foreach (string modifier in Modifiers)
                        {
                            if (Part(modifier, out InputControl m) < ButtonControl.PressPoint
                                || (control is ButtonControl button && m is ButtonControl mb && mb.m_PressSeq > button.m_PressSeq))
                            {
                                actuation = 0f;
                            }
                        }
                        value = actuation > 0f ? control.Read(State(control)) : null;
                        return actuation;
                    }
                    default:
                    {
                        float actuation = Part(string.Empty, out control);
                        value = control?.Read(State(control));
                        valueType = control?.valueType;
                        return actuation;
                    }
                }
            }
        }

        // The composites that bindings may name, their parts and how their display strings read.
        internal static class Composites
        {
            internal enum Kind
            {
                Plain,
                Vector2,
                Axis,
                Modifiers
            }

            private static readonly Dictionary<string, (Kind kind, string format, string[] modifiers, string main)> s_Known =
                new Dictionary<string, (Kind, string, string[], string)>(StringComparer.OrdinalIgnoreCase)
                {
                    ["2DVector"] = (Kind.Vector2, "{up}/{left}/{down}/{right}", null, null),
                    ["Dpad"] = (Kind.Vector2, "{up}/{left}/{down}/{right}", null, null),
                    ["1DAxis"] = (Kind.Axis, "{negative}/{positive}", null, null),
                    ["Axis"] = (Kind.Axis, "{negative}/{positive}", null, null),
                    ["OneModifier"] = (Kind.Modifiers, "{modifier}+{binding}", new[] { "modifier" }, "binding"),
                    ["ButtonWithOneModifier"] = (Kind.Modifiers, "{modifier}+{button}", new[] { "modifier" }, "button"),
                    ["TwoModifiers"] = (Kind.Modifiers, "{modifier1}+{modifier2}+{binding}", new[] { "modifier1", "modifier2" }, "binding"),
                    ["ButtonWithTwoModifiers"] = (Kind.Modifiers, "{modifier1}+{modifier2}+{button}", new[] { "modifier1", "modifier2" }, "button")
                };

            // "2DVector(mode=2)" gives an analog 2D vector; an unknown composite gives null (its parts are then ignored).
            internal static Entry Create(int index, string path)
            {
                if (string.IsNullOrEmpty(path) || !s_Known.TryGetValue(Name(path), out var known))
                {
                    return null;
                }
                return new Entry
                {
                    Index = index,
                    Kind = known.kind,
                    Analog = path.Replace(" ", "").Contains("mode=2"),
                    Modifiers = known.modifiers,
                    Main = known.main,
                    Complexity = 1 + (known.modifiers?.Length ?? 0)
                };
            }

            internal static string Format(string path, List<(string part, string text)> parts)
            {
                string format = path != null && s_Known.TryGetValue(Name(path), out var known) ? known.format : null;
                if (format == null)
                {
                    return string.Join("/", parts.Select(p => p.text));
                }
                foreach (var group in parts.GroupBy(p => p.part, StringComparer.OrdinalIgnoreCase))
                {
                    format = format.Replace("{" + group.Key + "}", string.Join("|", group.Select(p => p.text)));
                }
                return System.Text.RegularExpressions.Regex.Replace(format, "{[^}]*}", string.Empty);
            }

            private static string Name(string path)
            {
                int parameters = path.IndexOf('(');
                return (parameters >= 0 ? path.Substring(0, parameters) : path).Trim();
            }
        }
    }
}
