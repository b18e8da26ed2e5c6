// Stand-in for UnityEngine.InputSystem.InputBinding: a binding's path, groups and overrides, mask matching and display strings.
using System;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public const char Separator = ';';

        [Flags]
        public enum DisplayStringOptions
        {
            DontUseShortDisplayNames = 1,
            DontOmitDevice = 2,
            DontIncludeInteractions = 4,
            IgnoreBindingOverrides = 8
        }

        public InputBinding(string path, string action = null, string groups = null, string processors = null, string interactions = null,
            string name = null)
        {
            this = default;
            this.path = path;
            this.action = action;
            this.groups = groups;
            this.processors = processors;
            this.interactions = interactions;
            this.name = name;
            id = Guid.NewGuid();
        }

        public string name { get; set; }
        public Guid id { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string interactions { get; set; }
        public string overrideInteractions { get; set; }
        public string processors { get; set; }
        public string overrideProcessors { get; set; }
        public string groups { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }
        public string effectivePath => overridePath ?? path;
        public bool hasOverrides => overridePath != null || overrideInteractions != null || overrideProcessors != null;

        public static InputBinding MaskByGroup(string group) => new InputBinding { groups = group };

        // As a mask: every property set here must match the binding; names, paths and groups are ';'-lists that must share an entry.
        public bool Matches(InputBinding binding)
        {
            return ListsMatch(name, binding.name)
                && (path == null || ListsMatch(path, binding.path) || ListsMatch(path, binding.effectivePath))
                && (action == null || ListsMatch(action, binding.action) || ListsMatch(action, ActionName(binding.action)))
                && ListsMatch(groups, binding.groups)
                && (id == Guid.Empty || id == binding.id);
        }

        private static string ActionName(string action) => action?.Substring(action.LastIndexOf('/') + 1);

        private static bool ListsMatch(string mask, string value)
        {
            if (mask == null)
            {
                return true;
            }
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            string[] wanted = mask.Split(Separator);
            foreach (string item in value.Split(Separator))
            {
                if (Array.Exists(wanted, w => string.Equals(w.Trim(), item.Trim(), StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The control argument is ignored in this stub, and the text comes from the path alone.
        /// Unity can use the given control to name the actual control that the binding resolved to.
        /// </summary>
        public string ToDisplayString(DisplayStringOptions options = default, InputControl control = null) =>
            ToDisplayString(out _, out _, options);

        // "<Gamepad>/buttonSouth" gives "Button South", with device layout "Gamepad" and control path "buttonSouth".
        public string ToDisplayString(out string deviceLayoutName, out string controlPath, DisplayStringOptions options = default)
        {
            string shown = (options & DisplayStringOptions.IgnoreBindingOverrides) != 0 ? path : effectivePath;
            if (isComposite)
            {
                deviceLayoutName = null;
                controlPath = null;
                return shown ?? string.Empty;
            }
            return InputControlPath.ToHumanReadableString(shown, out deviceLayoutName, out controlPath, options);
        }


        public override string ToString() => $"{action}:{effectivePath}" + (string.IsNullOrEmpty(groups) ? string.Empty : $"[{groups}]");
    }
}
