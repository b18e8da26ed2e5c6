// Stand-in for UnityEngine.InputSystem.InputSystem: the devices, the queue of state events, and the input update that the player loop runs each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.EnhancedTouch;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.LowLevel;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// This stub's InputSettings is a plain class with one setting. Unity's InputSettings is a
    /// ScriptableObject with many more options, such as updateMode.
    /// </summary>
    public class InputSettings
    {
        // When on, a press that completes a binding with modifiers (Ctrl+S) is not also seen by simpler bindings of the same key (S).
        public bool shortcutKeysConsumeInput { get; set; }
    }

    public static class InputSystem
    {
        // Each known layout and the layout it is based on.
        private static readonly Dictionary<string, string> s_BaseLayouts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["Keyboard"] = null, ["Pointer"] = null, ["Gamepad"] = null, ["Mouse"] = "Pointer", ["Touchscreen"] = "Pointer",
            ["DualShockGamepad"] = "Gamepad", ["DualShock4GamepadHID"] = "DualShockGamepad", ["DualSenseGamepadHID"] = "DualShockGamepad",
            ["XInputController"] = "Gamepad", ["XInputControllerWindows"] = "XInputController", ["SwitchProControllerHID"] = "Gamepad"
        };

        internal static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        private static readonly List<(InputDevice device, Action<float[]> write, double time)> s_Queue = new List<(InputDevice, Action<float[]>, double)>();
        private static int s_LastDeviceId;
        internal static int s_UpdateCount;
        internal static int s_PressSeq;
        internal static double s_EventTime;

        static InputSystem()
        {
            AddToPlayerLoop();
        }

        public static InputSettings settings { get; set; } = new InputSettings();
        public static ReadOnlyArray<InputDevice> devices => s_Devices.ToArray();

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice =>
            (TDevice)Add(Activator.CreateInstance<TDevice>(), typeof(TDevice).Name, name);

        // A device of a known layout, e.g. "Keyboard", "Gamepad" or "DualShock4GamepadHID" (a Gamepad whose layout says so).
        public static InputDevice AddDevice(string layout, string name = null)
        {
            for (string l = layout; l != null; l = s_BaseLayouts.TryGetValue(l, out string b) ? b : null)
            {
                Type type = typeof(InputDevice).Assembly.GetType("UnityEngine.InputSystem." + l, false, true);
                if (type != null && typeof(InputDevice).IsAssignableFrom(type))
                {
                    return Add((InputDevice)Activator.CreateInstance(type), layout, name);
                }
            }
            throw new ArgumentException($"Cannot find layout '{layout}'", nameof(layout));
        }

        private static InputDevice Add(InputDevice device, string layout, string name)
        {
            for (Type t = device.GetType(); t != typeof(InputDevice) && !s_BaseLayouts.ContainsKey(t.Name); t = t.BaseType)
            {
                s_BaseLayouts[t.Name] = t.BaseType == typeof(InputDevice) ? null : t.BaseType.Name;
            }
            device.layout = layout;
            string baseName = name ?? layout;
            string unique = baseName;
            for (int n = 1; s_Devices.Any(d => string.Equals(d.name, unique, StringComparison.OrdinalIgnoreCase)); n++)
            {
                unique = baseName + n;
            }
            device.name = device.displayName = unique;
            device.deviceId = ++s_LastDeviceId;
            s_Devices.Add(device);
            device.MakeCurrent();
            Gamepad.Refresh();
            InputAction.s_Version++;
            AddToPlayerLoop();
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (device == null || !s_Devices.Remove(device))
            {
                return;
            }
            s_Queue.RemoveAll(e => e.device == device);
            device.OnRemoved();
            foreach (InputDevice other in s_Devices.Where(d => device.GetType().IsInstanceOfType(d)))
            {
                other.MakeCurrent();
            }
            Gamepad.Refresh();
            InputAction.s_Version++;
            InputUser.OnDeviceRemoved(device);
            InputAction.Reevaluate();
        }

        public static bool IsFirstLayoutBasedOnSecond(string firstLayoutName, string secondLayoutName)
        {
            for (string l = firstLayoutName; l != null; l = s_BaseLayouts.TryGetValue(l, out string b) ? b : null)
            {
                if (string.Equals(l, secondLayoutName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        // The way to drive input (tests, the host): sets a control at the next input update, the first step of the next frame.
        // A button or axis takes a float (or bool), a Vector2 control (position, stick, d-pad) a Vector2; computed controls refuse.
        public static void QueueDeltaStateEvent<TDelta>(InputControl control, TDelta delta, double time = -1) where TDelta : struct
        {
            if (control == null)
            {
                throw new ArgumentNullException(nameof(control));
            }
            InputDevice device = control.device;
            if (!device.added)
            {
                throw new InvalidOperationException($"Device of control '{control}' has not been added");
            }
            control.Write((float[])device.state.Clone(), delta);
            s_Queue.Add((device, s => control.Write(s, delta), time));
        }

        // One input update: per-frame values (deltas, scroll) go back to zero, then the queued events apply in order and actions respond.
        public static void Update()
        {
            s_UpdateCount++;
            var batch = new List<(InputDevice device, Action<float[]> write, double time)>();
            foreach (InputDevice device in s_Devices)
            {
                Array.Copy(device.state, device.previous, device.m_SlotCount);
                foreach (InputControl control in device.m_ResetEachUpdate)
                {
                    if (control.Magnitude(device.state) != 0f)
                    {
                        batch.Add((device, s => control.Write(s, default(Vector2)), -1));
                    }
                }
            }
            InputAction.Reevaluate();
            batch.AddRange(s_Queue);
            s_Queue.Clear();
            foreach (var e in batch)
            {
                Apply(e.device, e.write, e.time);
            }
            TouchSimulation.Step();
            Touch.Step();
            InputAction.RunInitialStateChecks();
        }

        internal static void Apply(InputDevice device, Action<float[]> write, double time)
        {
            if (!device.added)
            {
                return;
            }
            float[] state = device.state;
            float[] old = (float[])state.Clone();
            write(state);
            if (state.SequenceEqual(old))
            {
                return;
            }
            s_EventTime = time >= 0 ? time : Time.realtimeSinceStartupAsDouble;
            device.MakeCurrent();
            var pressed = new List<ButtonControl>();
            foreach (InputControl control in device.m_Controls)
            {
                if (control is ButtonControl button && button.IsPressed(state) && !button.IsPressed(old))
                {
                    button.m_PressSeq = ++s_PressSeq;
                    pressed.Add(button);
                }
            }
            if (pressed.Count > 0)
            {
                InputUser.OnDeviceUsed(device, pressed[0]);
                InputActionRebindingExtensions.RebindingOperation.OnPress(pressed);
            }
            InputAction.OnStateChange(device, old, pressed);
        }

        // Handlers run one by one; an exception is logged and the rest still run, as in Unity.
        internal static void Notify<T>(Action<T> handlers, T arg)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action<T> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(arg);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize() => AddToPlayerLoop();

        // The input update runs first in PreUpdate, before scripts' Update, as in Unity.
        private static void AddToPlayerLoop()
        {
            PlayerLoopSystem loop = UnityEngine.LowLevel.PlayerLoop.GetCurrentPlayerLoop();
            PlayerLoopSystem[] phases = loop.subSystemList ?? Array.Empty<PlayerLoopSystem>();
            if (phases.Any(p => p.type == typeof(InputSystem) || (p.subSystemList ?? Array.Empty<PlayerLoopSystem>()).Any(s => s.type == typeof(InputSystem))))
            {
                return;
            }
            var update = new PlayerLoopSystem { type = typeof(InputSystem), updateDelegate = Update };
            int i = Array.FindIndex(phases, p => p.type == typeof(UnityEngine.PlayerLoop.PreUpdate));
            if (i >= 0)
            {
                phases[i].subSystemList = new[] { update }.Concat(phases[i].subSystemList ?? Array.Empty<PlayerLoopSystem>()).ToArray();
            }
            else
            {
                phases = new[] { update }.Concat(phases).ToArray();
            }
            loop.subSystemList = phases;
            UnityEngine.LowLevel.PlayerLoop.SetPlayerLoop(loop);
        }
    }
}
