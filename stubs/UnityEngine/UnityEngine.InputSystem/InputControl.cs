// Stand-in for UnityEngine.InputSystem.InputControl: a named control in a device's tree, reading its value from the device's state.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal readonly List<InputControl> m_Children = new List<InputControl>();
        internal string[] m_Aliases = Array.Empty<string>();

        public string name { get; internal set; }
        public string displayName { get; internal set; }
        public string layout { get; internal set; }
        public InputDevice device { get; internal set; }
        public InputControl parent { get; internal set; }
        public string path => parent == null ? "/" + name : parent.path + "/" + name;
        public abstract Type valueType { get; }

        public abstract object ReadValueAsObject();

        // The actuation of the control in the given state of its device (0 = at rest).
        internal abstract float Magnitude(float[] state);

        internal abstract object Read(float[] state);

        internal virtual void Write(float[] state, object value) =>
            throw new InvalidOperationException($"Control '{path}' is computed from other controls and cannot be set");

        // Builds a child once this control sits in its device's tree.
        internal T Add<T>(string childName, string childLayout, params string[] aliases) where T : InputControl, new()
        {
            var child = new T { name = childName, layout = childLayout, parent = this, device = this as InputDevice ?? device };
            child.displayName = InputControlPath.Humanize(childName);
            child.m_Aliases = aliases;
            m_Children.Add(child);
            child.device.m_Controls.Add(child);
            child.Setup();
            return child;
        }

        internal virtual void Setup()
        {
        }

        public override string ToString() => $"{layout}:{path}";
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public override Type valueType => typeof(TValue);
        public TValue value => ReadValue();

        public TValue ReadValue() => ReadValue(device.state);

        public override object ReadValueAsObject() => ReadValue();

        internal abstract TValue ReadValue(float[] state);

        internal override object Read(float[] state) => ReadValue(state);
    }

    // A list of controls handed out by queries; Dispose releases it.
    public struct InputControlList<TControl> : IReadOnlyList<TControl>, IDisposable where TControl : InputControl
    {
        private List<TControl> m_List;

        public int Count => m_List?.Count ?? 0;

        public TControl this[int index] => m_List == null ? throw new ArgumentOutOfRangeException(nameof(index)) : m_List[index];

        public void Add(TControl control) => (m_List ??= new List<TControl>()).Add(control);

        /// <summary>
        /// Dispose only drops the managed list here. Unity's InputControlList is backed by
        /// unmanaged memory, which Dispose frees.
        /// </summary>
        public void Dispose() => m_List = null;

        public IEnumerator<TControl> GetEnumerator() => (m_List ?? new List<TControl>()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    // Control paths such as "<Keyboard>/space", "/Gamepad1/leftStick/x" or "<Touchscreen>/touch*/press".
    internal static class InputControlPath
    {
        /// <summary>
        /// In this stub only these three mouse buttons get short names. Unity takes each control's
        /// short display name from its layout.
        /// </summary>
        private static readonly Dictionary<string, string> s_ShortNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["leftButton"] = "LMB", ["rightButton"] = "RMB", ["middleButton"] = "MMB"
        };

        internal static string[] Split(string path) => path.TrimStart('/').Split('/');

        // Every control on the devices that the path names.
        internal static List<InputControl> FindControls(string path, IEnumerable<InputDevice> devices)
        {
            var found = new List<InputControl>();
            if (string.IsNullOrEmpty(path))
            {
                return found;
            }
            string[] parts = Split(path);
            foreach (InputDevice device in devices)
            {
                if (MatchesComponent(parts[0], device))
                {
                    Collect(device, parts, 1, found);
                }
            }
            return found;
        }

        private static void Collect(InputControl control, string[] parts, int index, List<InputControl> found)
        {
            if (index == parts.Length)
            {
                found.Add(control);
                return;
            }
            foreach (InputControl child in control.m_Children)
            {
                if (MatchesComponent(parts[index], child))
                {
                    Collect(child, parts, index + 1, found);
                }
            }
        }

        // Whether the path names the control or one of its parents (the control's path starts with it).
        internal static bool MatchesPrefix(string path, InputControl control)
        {
            var chain = new List<InputControl>();
            for (InputControl c = control; c != null; c = c.parent)
            {
                chain.Insert(0, c);
            }
            string[] parts = Split(path);
            if (parts.Length > chain.Count)
            {
                return false;
            }
            for (int i = 0; i < parts.Length; i++)
            {
                if (!MatchesComponent(parts[i], chain[i]))
                {
                    return false;
                }
            }
            return true;
        }

        // One component: an optional <layout> (a device matches its layout's bases too), an optional {usage} (ignored), then a name or wildcard.
        private static bool MatchesComponent(string part, InputControl control)
        {
            string name = part;
            if (name.StartsWith("<"))
            {
                int end = name.IndexOf('>');
                string layoutName = name.Substring(1, end - 1);
                bool layoutMatches = control is InputDevice
                    ? InputSystem.IsFirstLayoutBasedOnSecond(control.layout, layoutName)
                    : string.Equals(control.layout, layoutName, StringComparison.OrdinalIgnoreCase);
                if (!layoutMatches)
                {
                    return false;
                }
                name = name.Substring(end + 1);
            }
            // Whatever follows '{' is cut off, so a usage-only component such as "{Submit}" leaves
            // an empty name and matches any control. Unity instead matches the usage against the
            // control's usages.
            int usage = name.IndexOf('{');
            if (usage >= 0)
            {
                name = name.Substring(0, usage);
            }
            if (name.Length == 0 || name == "*")
            {
                return true;
            }
            if (NameMatches(name, control.name))
            {
                return true;
            }
            foreach (string alias in control.m_Aliases)
            {
                if (NameMatches(name, alias))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool NameMatches(string pattern, string name)
        {
            int star = pattern.IndexOf('*');
            if (star < 0)
            {
                return string.Equals(pattern, name, StringComparison.OrdinalIgnoreCase);
            }
            string head = pattern.Substring(0, star);
            string tail = pattern.Substring(star + 1);
            return name.Length >= head.Length + tail.Length
                && name.StartsWith(head, StringComparison.OrdinalIgnoreCase)
                && name.EndsWith(tail, StringComparison.OrdinalIgnoreCase);
        }

        // "<Gamepad>/dpad/left" gives layout "Gamepad", control path "dpad/left" and the text "Dpad Left".
        internal static string ToHumanReadableString(string path, out string deviceLayoutName, out string controlPath,
            InputBinding.DisplayStringOptions options)
        {
            deviceLayoutName = null;
            controlPath = null;
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            string[] parts = Split(path);
            string device = parts[0];
            if (device.StartsWith("<") && device.IndexOf('>') > 0)
            {
                deviceLayoutName = device.Substring(1, device.IndexOf('>') - 1);
                device = deviceLayoutName;
            }
            if (parts.Length == 1)
            {
                return device;
            }
            controlPath = string.Join("/", parts, 1, parts.Length - 1);
            var names = new List<string>();
            for (int i = 1; i < parts.Length; i++)
            {
                bool useShort = (options & InputBinding.DisplayStringOptions.DontUseShortDisplayNames) == 0;
                names.Add(useShort && s_ShortNames.TryGetValue(parts[i], out string shortName) ? shortName : Humanize(parts[i]));
            }
            string text = string.Join(" ", names);
            return (options & InputBinding.DisplayStringOptions.DontOmitDevice) != 0 ? $"{text} [{device}]" : text;
        }

        // "leftCtrl" -> "Left Ctrl", "a" -> "A", "f1" -> "F1".
        internal static string Humanize(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            var text = new System.Text.StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (i == 0)
                {
                    text.Append(char.ToUpperInvariant(c));
                }
                else
                {
                    if (char.IsUpper(c) && char.IsLower(name[i - 1]))
                    {
                        text.Append(' ');
                    }
                    text.Append(c);
                }
            }
            return text.ToString();
        }
    }
}
