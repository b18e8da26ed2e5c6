// Stand-in for UnityEngine.InputSystem.InputActionRebindingExtensions: display strings, binding overrides (and their JSON), interactive rebinding.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Users;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Builds display strings and manages binding overrides and interactive rebinding. A display
    /// string takes the bindings that the group mask, or else the action's effective mask, lets
    /// through; a composite is formatted from the part bindings that follow it. Each override
    /// change increments InputAction.s_Version and tells InputUser which map changed. Overrides are
    /// saved as JSON keyed by action and binding id and loaded back the same way. A rebind has to
    /// be started on a disabled action, which puts it in a static active list; each active
    /// operation then takes the first pressed, non-computed button that passes its path filters,
    /// overrides its target binding with "&lt;device class name&gt;" plus the control's path under
    /// the device, and calls OnComplete.
    /// </summary>
    public static class InputActionRebindingExtensions
    {
        // The bindings that the group (or else the binding mask in force) selects, as "Space | Left Button"; composites as "W/A/S/D" or "Left Ctrl+S".
        public static string GetBindingDisplayString(this InputAction action, InputBinding.DisplayStringOptions options = default, string group = null)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            InputBinding? mask = group != null ? InputBinding.MaskByGroup(group) : action.EffectiveMask;
            InputBinding[] bindings = action.m_Bindings;
            var texts = new List<string>();
            for (int i = 0; i < bindings.Length; i++)
            {
                string text = null;
                if (bindings[i].isComposite)
                {
                    var parts = new List<(string part, string text)>();
                    for (int j = i + 1; j < bindings.Length && bindings[j].isPartOfComposite; j++)
                    {
                        if (mask == null || mask.Value.Matches(bindings[j]))
                        {
                            parts.Add((bindings[j].name, bindings[j].ToDisplayString(options)));
                        }
                    }
                    if (parts.Count > 0)
                    {
                        text = InputAction.Composites.Format(bindings[i].effectivePath, parts);
                    }
                }
                else if (!bindings[i].isPartOfComposite && (mask == null || mask.Value.Matches(bindings[i])))
                {
                    text = bindings[i].ToDisplayString(options);
                }
                if (!string.IsNullOrEmpty(text))
                {
                    texts.Add(text);
                }
            }
            return string.Join(" | ", texts);
        }

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            if (bindingIndex < 0 || bindingIndex >= action.m_Bindings.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(bindingIndex));
            }
            action.m_Bindings[bindingIndex].overridePath = path;
            BindingsChanged(action);
        }

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex) => action.ApplyBindingOverride(bindingIndex, null);

        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            for (int i = 0; i < action.m_Bindings.Length; i++)
            {
                action.m_Bindings[i].overridePath = null;
                action.m_Bindings[i].overrideInteractions = null;
                action.m_Bindings[i].overrideProcessors = null;
            }
            BindingsChanged(action);
        }

        public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions)
        {
            foreach (InputAction action in actions)
            {
                action.RemoveAllBindingOverrides();
            }
        }

        // {"bindings":[{"action":"Map/Action","id":"…","path":"<Keyboard>/k","interactions":"","processors":""}]}, or "" with no overrides.
        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions)
        {
            var list = new JArray();
            foreach (InputAction action in actions)
            {
                foreach (InputBinding binding in action.m_Bindings.Where(b => b.hasOverrides))
                {
                    list.Add(new JObject
                    {
                        ["action"] = action.ToString(),
                        ["id"] = binding.id.ToString(),
                        ["path"] = binding.overridePath,
                        ["interactions"] = binding.overrideInteractions,
                        ["processors"] = binding.overrideProcessors
                    });
                }
            }
            return list.Count == 0 ? string.Empty : new JObject { ["bindings"] = list }.ToString(Newtonsoft.Json.Formatting.None);
        }

        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json, bool removeExisting = true)
        {
            if (removeExisting)
            {
                actions.RemoveAllBindingOverrides();
            }
            if (string.IsNullOrWhiteSpace(json))
            {
                return;
            }
            foreach (JToken entry in JObject.Parse(json)["bindings"] ?? new JArray())
            {
                InputAction action = actions.FindAction((string)entry["action"] ?? string.Empty);
                if (action == null || !Guid.TryParse((string)entry["id"], out Guid id))
                {
                    continue;
                }
                int index = Array.FindIndex(action.m_Bindings, b => b.id == id);
                if (index >= 0)
                {
                    action.m_Bindings[index].overridePath = (string)entry["path"];
                    action.m_Bindings[index].overrideInteractions = (string)entry["interactions"];
                    action.m_Bindings[index].overrideProcessors = (string)entry["processors"];
                    BindingsChanged(action);
                }
            }
        }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            var operation = new RebindingOperation(action);
            return bindingIndex >= 0 ? operation.WithTargetBinding(bindingIndex) : operation;
        }

        private static void BindingsChanged(InputAction action)
        {
            InputAction.s_Version++;
            InputUser.OnBindingsChanged(action.actionMap);
        }

        // Waits for the next press of a button that passes the filters, then overrides the target binding with its path.
        public sealed class RebindingOperation : IDisposable
        {
            private static readonly List<RebindingOperation> s_Active = new List<RebindingOperation>();
            private readonly List<string> m_Include = new List<string>();
            private int m_TargetBinding = -1;
            private Action<RebindingOperation> m_OnComplete;

            internal RebindingOperation(InputAction action)
            {
                this.action = action;
            }

            public InputAction action { get; }
            public InputControl selectedControl { get; private set; }
            public bool started { get; private set; }
            public bool completed { get; private set; }

            public RebindingOperation WithControlsHavingToMatchPath(string path)
            {
                m_Include.Add(path);
                return this;
            }



            public RebindingOperation WithTargetBinding(int bindingIndex)
            {
                m_TargetBinding = bindingIndex;
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                m_OnComplete = callback;
                return this;
            }


            public RebindingOperation Start()
            {
                if (action.enabled)
                {
                    throw new InvalidOperationException($"Cannot rebind action '{action}' while it is enabled");
                }
                if (m_TargetBinding < 0)
                {
                    m_TargetBinding = Array.FindIndex(action.m_Bindings, b => !b.isComposite);
                }
                if (m_TargetBinding < 0 || m_TargetBinding >= action.m_Bindings.Length)
                {
                    throw new InvalidOperationException($"Action '{action}' has no binding {m_TargetBinding} to rebind");
                }
                started = true;
                completed = false;
                if (!s_Active.Contains(this))
                {
                    s_Active.Add(this);
                }
                return this;
            }


            public void Dispose() => s_Active.Remove(this);

            // Buttons that a state event pressed, in the device's order; computed ones (anyKey, ctrl) are skipped.
            internal static void OnPress(List<ButtonControl> pressed)
            {
                foreach (RebindingOperation operation in s_Active.ToArray())
                {
                    foreach (ButtonControl control in pressed)
                    {
                        if (control.m_Compute != null || !s_Active.Contains(operation))
                        {
                            continue;
                        }
                        if (operation.m_Include.Count == 0 || operation.m_Include.Any(p => InputControlPath.MatchesPrefix(p, control)))
                        {
                            operation.Complete(control);
                        }
                    }
                }
            }

            private void Complete(InputControl control)
            {
                s_Active.Remove(this);
                selectedControl = control;
                string controlPath = control.path.Substring(control.device.path.Length);
                action.ApplyBindingOverride(m_TargetBinding, $"<{control.device.GetType().Name}>{controlPath}");
                completed = true;
                m_OnComplete?.Invoke(this);
            }
        }
    }
}
