/*
 * Collects every input action declared as a public static ActionReference field on eight category
 * types, once, in a static constructor. The results are kept per category name, both as field
 * infos and as values, and also as one flat array in category order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SongsOfConquest.Client.InputManagement;

namespace InputActions
{
    public static class Utils
    {
        public static readonly IReadOnlyDictionary<string, FieldInfo[]> AllInputActionFieldsByCategory;
        public static readonly IReadOnlyDictionary<string, ActionReference[]> AllInputActionsByCategory;
        public static readonly ActionReference[] AllInputActions;

        static Utils()
        {
            var allActionFields = new Dictionary<string, FieldInfo[]>();
            // The dictionaries are published before they are filled; the local function below
            // fills them through these captured variables.
            AllInputActionFieldsByCategory = allActionFields;
            var allActions = new Dictionary<string, ActionReference[]>();
            AllInputActionsByCategory = allActions;
            var allInputActions = new List<ActionReference>();

            AddInputActionsForCategory(typeof(Common));
            AddInputActionsForCategory(typeof(Adventure));
            AddInputActionsForCategory(typeof(Battle));
            AddInputActionsForCategory(typeof(Camera));
            AddInputActionsForCategory(typeof(Gamepad));
            AddInputActionsForCategory(typeof(UI));
            AddInputActionsForCategory(typeof(Trailer));
            AddInputActionsForCategory(typeof(MapEditor));
            AllInputActions = allInputActions.ToArray();

            void AddInputActionsForCategory(Type category)
            {
                var inputActionFields = category.GetFields(BindingFlags.Static | BindingFlags.Public)
                    .Where(field => field.FieldType == typeof(ActionReference));
                // Keyed by the simple type name, so two categories with the same name would
                // overwrite each other.
                allActionFields[category.Name] = inputActionFields.ToArray();
                allActions[category.Name] =
                    inputActionFields.Select(field => (ActionReference)field.GetValue(null)).ToArray();
                allInputActions.AddRange(inputActionFields.Select(field => (ActionReference)field.GetValue(null)));
            }
        }
    }
}
