// Stand-in for UnityEngine.InputSystem.InputActionAsset and InputActionMap: action maps and control schemes read from the .inputactions JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Loads action maps and control schemes from .inputactions JSON, and looks up actions by name,
    /// by "Map/Action" or by Guid, with names compared case-insensitively. FromJson builds each
    /// map's actions, then gives each action the bindings whose action field names it plainly,
    /// names it as "Map/Action", or holds its id; an id that is missing or won't parse gets a new
    /// Guid. A scheme with no bindingGroup uses its name instead. Enable and Disable on an asset or
    /// map pass on to each action. Setting bindingMask or devices on an asset or map, or loading an
    /// asset, increments the shared InputAction.s_Version.
    /// </summary>
    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        InputBinding? bindingMask { get; set; }
        ReadOnlyArray<InputDevice>? devices { get; set; }
        void Enable();
        void Disable();
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);
    }

    public struct InputControlScheme
    {
        internal string[] m_DevicePaths;

        internal InputControlScheme(string name, string bindingGroup, string[] devicePaths)
        {
            this.name = name;
            this.bindingGroup = string.IsNullOrEmpty(bindingGroup) ? name : bindingGroup;
            m_DevicePaths = devicePaths ?? Array.Empty<string>();
        }

        public string name { get; }
        public string bindingGroup { get; }

        // Whether the scheme lists a device of this kind, e.g. "<Gamepad>" for any gamepad.
        internal bool Supports(InputDevice device) => m_DevicePaths.Any(p => InputControlPath.MatchesPrefix(p, device));

        public override string ToString() => name;
    }

    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        internal InputActionMap[] m_Maps = Array.Empty<InputActionMap>();
        internal InputControlScheme[] m_Schemes = Array.Empty<InputControlScheme>();
        internal InputDevice[] m_Devices;
        private InputBinding? m_BindingMask;

        public ReadOnlyArray<InputActionMap> actionMaps => m_Maps;
        public ReadOnlyArray<InputControlScheme> controlSchemes => m_Schemes;
        public bool enabled => m_Maps.Any(m => m.enabled);

        public InputBinding? bindingMask
        {
            get => m_BindingMask;
            set
            {
                m_BindingMask = value;
                InputAction.s_Version++;
            }
        }

        public ReadOnlyArray<InputDevice>? devices
        {
            get => m_Devices == null ? (ReadOnlyArray<InputDevice>?)null : m_Devices;
            set
            {
                m_Devices = value?.ToArray();
                InputAction.s_Version++;
            }
        }

        public InputAction this[string actionNameOrId] =>
            FindAction(actionNameOrId) ?? throw new KeyNotFoundException($"Cannot find action '{actionNameOrId}' in '{name}'");

        // "Map/Action", an action's id, or a plain name (the first map that has it).
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null)
            {
                throw new ArgumentNullException(nameof(actionNameOrId));
            }
            InputAction found = null;
            int slash = actionNameOrId.IndexOf('/');
            if (slash > 0)
            {
                found = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            }
            foreach (InputActionMap map in m_Maps)
            {
                found ??= map.FindAction(actionNameOrId);
            }
            if (found == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'", nameof(actionNameOrId));
            }
            return found;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            InputActionMap found = m_Maps.FirstOrDefault(m => InputActionMap.NameOrIdIs(nameOrId, m.name, m.id));
            if (found == null && throwIfNotFound)
            {
                throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{name}'", nameof(nameOrId));
            }
            return found;
        }

        public InputControlScheme? FindControlScheme(string schemeName)
        {
            foreach (InputControlScheme scheme in m_Schemes)
            {
                if (string.Equals(scheme.name, schemeName, StringComparison.OrdinalIgnoreCase))
                {
                    return scheme;
                }
            }
            return null;
        }

        public void Enable()
        {
            foreach (InputActionMap map in m_Maps)
            {
                map.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputActionMap map in m_Maps)
            {
                map.Disable();
            }
        }

        public IEnumerator<InputAction> GetEnumerator() => m_Maps.SelectMany(m => m.m_Actions).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // Reads Unity's .inputactions JSON: name, maps (actions, bindings) and controlSchemes (name, bindingGroup, devices).
        public static InputActionAsset FromJson(string json)
        {
            if (json == null)
            {
                throw new ArgumentNullException(nameof(json));
            }
            JObject root = JObject.Parse(json);
            var asset = CreateInstance<InputActionAsset>();
            asset.name = (string)root["name"] ?? string.Empty;
            var maps = new List<InputActionMap>();
            foreach (JObject m in root["maps"] ?? new JArray())
            {
                var map = new InputActionMap((string)m["name"]) { m_Asset = asset, id = ParseId(m["id"]) };
                var bindings = (m["bindings"] ?? new JArray()).Select(b => new InputBinding
                {
                    name = (string)b["name"] ?? string.Empty,
                    id = ParseId(b["id"]),
                    path = (string)b["path"] ?? string.Empty,
                    interactions = (string)b["interactions"] ?? string.Empty,
                    processors = (string)b["processors"] ?? string.Empty,
                    groups = (string)b["groups"] ?? string.Empty,
                    action = (string)b["action"],
                    isComposite = (bool?)b["isComposite"] ?? false,
                    isPartOfComposite = (bool?)b["isPartOfComposite"] ?? false
                }).ToList();
                var actions = new List<InputAction>();
                foreach (JObject a in m["actions"] ?? new JArray())
                {
                    Enum.TryParse((string)a["type"] ?? "Value", true, out InputActionType type);
                    var action = new InputAction((string)a["name"], type, null, (string)a["interactions"], (string)a["processors"],
                        (string)a["expectedControlType"]) { id = ParseId(a["id"]), m_Map = map };
                    action.m_Bindings = bindings.Where(b => b.action != null && (InputActionMap.NameOrIdIs(b.action, action.name, action.id)
                        || InputActionMap.NameOrIdIs(b.action, $"{map.name}/{action.name}", action.id))).ToArray();
                    actions.Add(action);
                }
                map.m_Actions = actions.ToArray();
                maps.Add(map);
            }
            asset.m_Maps = maps.ToArray();
            asset.m_Schemes = (root["controlSchemes"] ?? new JArray()).Select(s => new InputControlScheme((string)s["name"], (string)s["bindingGroup"],
                (s["devices"] ?? new JArray()).Select(d => (string)d["devicePath"]).Where(p => !string.IsNullOrEmpty(p)).ToArray())).ToArray();
            InputAction.s_Version++;
            return asset;
        }

        private static Guid ParseId(JToken token) => Guid.TryParse((string)token, out Guid id) ? id : Guid.NewGuid();
    }

    public sealed class InputActionMap : IInputActionCollection2
    {
        internal InputAction[] m_Actions = Array.Empty<InputAction>();
        internal InputActionAsset m_Asset;
        internal InputDevice[] m_Devices;
        internal Action<InputAction.CallbackContext> m_ActionTriggered;
        private InputBinding? m_BindingMask;

        public InputActionMap(string name = null)
        {
            this.name = name;
            id = Guid.NewGuid();
        }

        public string name { get; }
        public Guid id { get; internal set; }
        public InputActionAsset asset => m_Asset;
        public ReadOnlyArray<InputAction> actions => m_Actions;
        public bool enabled => m_Actions.Any(a => a.enabled);

        public InputBinding? bindingMask
        {
            get => m_BindingMask;
            set
            {
                m_BindingMask = value;
                InputAction.s_Version++;
            }
        }

        public ReadOnlyArray<InputDevice>? devices
        {
            get => m_Devices == null ? (ReadOnlyArray<InputDevice>?)null : m_Devices;
            set
            {
                m_Devices = value?.ToArray();
                InputAction.s_Version++;
            }
        }

        // Every started, performed and canceled callback of the map's actions.
        public event Action<InputAction.CallbackContext> actionTriggered
        {
            add => m_ActionTriggered += value;
            remove => m_ActionTriggered -= value;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction found = m_Actions.FirstOrDefault(a => NameOrIdIs(actionNameOrId, a.name, a.id));
            if (found == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'", nameof(actionNameOrId));
            }
            return found;
        }

        public void Enable()
        {
            foreach (InputAction action in m_Actions)
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputAction action in m_Actions)
            {
                action.Disable();
            }
        }

        public IEnumerator<InputAction> GetEnumerator() => ((IEnumerable<InputAction>)m_Actions).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => m_Asset != null ? $"{m_Asset.name}:{name}" : name;

        // Names compare without regard to case; ids may be written with or without braces.
        internal static bool NameOrIdIs(string nameOrId, string name, Guid id) =>
            string.Equals(nameOrId, name, StringComparison.OrdinalIgnoreCase) || (Guid.TryParse(nameOrId, out Guid g) && g == id);
    }
}
