/*
 * Builds, by reflection, one descriptor per editable field of an object for the level editor to
 * draw. GetFor walks the object's instance fields and filters them by LevelEditorAttribute,
 * editor-only status, content profile, HideInInspector and LevelEditorHideAttribute. It then
 * records each remaining field's name, language key, current value and raw attribute array. A null
 * field value is replaced in the descriptor by an empty string or a default-constructed instance
 * when possible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SongsOfConquest.Client.Settings;
using UnityEngine;

namespace SongsOfConquest
{
    public class LevelEditorFieldDrawer
    {
        public LevelEditorFieldDrawer(string identifier, string languageKey, object defaultValue, object[] attributes)
        {
            Identifier = identifier;
            // Type is left null when the value is null, which happens when a null field could not
            // be instantiated below.
            if (defaultValue != null)
                Type = defaultValue.GetType();
            LanguageKey = languageKey;
            DefaultValue = defaultValue;
            _attributes = attributes;
        }

        public string Identifier { get; }
        public Type Type { get; }
        public string LanguageKey { get; }
        public object DefaultValue { get; }

        private object[] _attributes;

        /// <summary>
        /// Returns the first attribute of type T on the field, or null when there is none.
        /// </summary>
        public T GetAttribute<T>() where T : Attribute
        {
            return _attributes.OfType<T>().FirstOrDefault();
        }

        public IEnumerable<object> GetAllAttributes()
        {
            return _attributes;
        }

        /// <summary>
        /// With requireLevelEditorAttribute false, fields without a LevelEditorAttribute are
        /// included, and the editor-only and profile checks are skipped.
        /// </summary>
        public static List<LevelEditorFieldDrawer> GetFor(IClientSettings clientSettings, object obj, bool requireLevelEditorAttribute = true)
        {
            var list = new List<LevelEditorFieldDrawer>();
            ExtractFields(list, obj, requireLevelEditorAttribute, clientSettings);
            return list;
        }

        static void ExtractFields(List<LevelEditorFieldDrawer> list, object obj, bool requireLevelEditorAttribute, IClientSettings clientSettings)
        {
            var t = obj.GetType();
            // Covers public and non-public instance fields; private fields declared in base
            // classes are not returned by this reflection call.
            var fields = t.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            foreach (var f in fields)
            {
                var attributes = f.GetCustomAttributes(false);
                var levelEditorAttribute = attributes.OfType<LevelEditorAttribute>().FirstOrDefault();
                // A marked field is dropped when it is editor-only outside the Unity editor, or
                // when its valid profiles are not included in the client's current debug content
                // profile.
                if (requireLevelEditorAttribute && (levelEditorAttribute == null || (levelEditorAttribute.UnityEditorOnly && Application.isEditor == false)
                    || (clientSettings.Debug.ContentProfile.IsIncludedInProfile(levelEditorAttribute.ValidContentProfile) == false)))
                {
                    continue;
                }

                // These two hide checks apply even when no LevelEditorAttribute is required.
                if (attributes.Any(x => x is HideInInspector))
                {
                    continue;
                }
                if (attributes.Any(x => x is LevelEditorHideAttribute))
                {
                    continue;
                }
                var v = f.GetValue(obj);
                // The replacement value is given only to the drawer and is not written back to the
                // field. If construction throws, as for types without a parameterless constructor,
                // the error is swallowed and the value stays null.
                if (v == null)
                {
                    Debug.LogWarning("Field: " + f.Name + " in " + t.Name + ". was null! Trying to create a new instance of the field");
                    try
                    {
                        if (f.FieldType == typeof(string))
                        {
                            v = String.Empty;
                        }
                        else
                        {
                            v = Activator.CreateInstance(f.FieldType);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Without an explicit key, one is built from the type and field names, for example
                // "DataTypes/Army/name" for field name on type Army.
                string languageKey = levelEditorAttribute?.LanguageKey ?? "DataTypes/" + t.Name + "/" + f.Name;
                var drawer = new LevelEditorFieldDrawer(f.Name, languageKey, v, attributes);
                list.Add(drawer);
            }
        }
    }
}
