// Stand-in for UnityEngine.InputSystem.EnhancedTouch: Touch.activeTouches tracked per finger, EnhancedTouchSupport, and TouchSimulation (mouse as touch).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.EnhancedTouch
{
    public static class EnhancedTouchSupport
    {
        public static bool enabled { get; private set; }

        /// <summary>
        /// Calls are not counted here, so one Disable undoes any number of Enable calls. Unity
        /// counts them and stays enabled until each Enable has been matched by a Disable.
        /// </summary>
        public static void Enable() => enabled = true;

        public static void Disable()
        {
            enabled = false;
            Touch.s_Active = Array.Empty<Touch>();
        }
    }

    public readonly struct Touch
    {
        /// <summary>
        /// While support is disabled, this stays empty and activeTouches returns it. Unity's
        /// Touch.activeTouches throws an InvalidOperationException in that case instead.
        /// </summary>
        internal static Touch[] s_Active = Array.Empty<Touch>();
        private static int s_LastTouchId;

        private Touch(Touchscreen screen, int touchId, TouchPhase phase, Vector2 position, Vector2 delta, Vector2 start)
        {
            this.screen = screen;
            this.touchId = touchId;
            this.phase = phase;
            screenPosition = position;
            this.delta = delta;
            startScreenPosition = start;
        }

        // The touches of this frame (those that ended this frame included); empty unless EnhancedTouchSupport is enabled.
        public static ReadOnlyArray<Touch> activeTouches => s_Active;

        public Touchscreen screen { get; }
        public bool valid => screen != null;
        public int touchId { get; }
        public TouchPhase phase { get; }
        public bool ended => phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
        public Vector2 screenPosition { get; }
        public Vector2 delta { get; }
        public Vector2 startScreenPosition { get; }

        public override string ToString() => $"Touch {touchId} {phase} at {screenPosition}";

        // After each input update: each finger's phase from its press and position at the start and end of the update.
        internal static void Step()
        {
            if (!EnhancedTouchSupport.enabled)
            {
                return;
            }
            var touches = new List<Touch>();
            foreach (Touchscreen screen in InputSystem.s_Devices.OfType<Touchscreen>())
            {
                foreach (TouchControl finger in screen.touches)
                {
                    bool down = finger.press.IsPressed(screen.state);
                    bool wasDown = finger.press.IsPressed(screen.previous);
                    Vector2 position = finger.position.ReadValue(screen.state);
                    Vector2 before = finger.position.ReadValue(screen.previous);
                    TouchPhase phase;
                    if (down && !wasDown)
                    {
                        finger.m_TouchId = ++s_LastTouchId;
                        finger.m_StartPosition = position;
                        phase = TouchPhase.Began;
                    }
                    else if (down)
                    {
                        phase = position != before ? TouchPhase.Moved : TouchPhase.Stationary;
                    }
                    else if (wasDown)
                    {
                        phase = TouchPhase.Ended;
                    }
                    else
                    {
                        continue;
                    }
                    Vector2 delta = phase == TouchPhase.Began ? Vector2.zero : position - before;
                    touches.Add(new Touch(screen, finger.m_TouchId, phase, position, delta, finger.m_StartPosition));
                }
            }
            s_Active = touches.ToArray();
        }
    }

    // While enabled, the mouse's left button and position drive the first finger of a touchscreen added for the purpose.
    public class TouchSimulation : MonoBehaviour
    {
        private static TouchSimulation s_Instance;

        public static TouchSimulation instance => s_Instance != null ? s_Instance : null;

        public Touchscreen simulatedTouchscreen { get; private set; }

        public static void Enable()
        {
            if (instance == null)
            {
                var host = new GameObject("TouchSimulation");
                DontDestroyOnLoad(host);
                s_Instance = host.AddComponent<TouchSimulation>();
            }
            instance.enabled = true;
        }

        public static void Disable()
        {
            if (instance != null)
            {
                instance.enabled = false;
            }
        }

        internal static void Step()
        {
            TouchSimulation simulation = instance;
            if (simulation == null)
            {
                return;
            }
            Touchscreen screen = simulation.simulatedTouchscreen;
            if (!simulation.enabled)
            {
                if (screen != null)
                {
                    InputSystem.RemoveDevice(screen);
                    simulation.simulatedTouchscreen = null;
                }
                return;
            }
            Mouse mouse = Mouse.current;
            if (mouse == null)
            {
                return;
            }
            if (screen == null || !screen.added)
            {
                screen = simulation.simulatedTouchscreen = InputSystem.AddDevice<Touchscreen>("Simulated Touchscreen");
            }
            float press = mouse.leftButton.ReadValue();
            Vector2 position = mouse.position.ReadValue();
            TouchControl finger = screen.primaryTouch;
            InputSystem.Apply(screen, s =>
            {
                finger.press.Write(s, press);
                finger.position.Write(s, position);
            }, -1);
        }
    }
}
