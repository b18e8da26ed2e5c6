/*
 * Declares attributes that mark fields for a level editor and control their visibility, plus a
 * reflection helper that evaluates those visibility conditions. LevelEditorAttribute supplies a
 * language key, an editor-only flag and the content profiles in which the field is offered. The
 * show-if and hide-if attributes name a field or method on the containing object, together with an
 * optional expected value. LevelEditorAttributeUtility resolves that name against caller-supplied
 * field and method lists, and reads the field or invokes the method on the container. Fields are
 * searched before methods, and an unresolved name yields false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Scripting;
using Fennelia.Utilities;

namespace SongsOfConquest
{
    /// <summary>
    /// AllowMultiple permits several instances on one field, but LevelEditorFieldDrawer reads only
    /// the first LevelEditorAttribute it finds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
    public class LevelEditorAttribute : Attribute
    {
        private string _languageKey;
        private bool _isCategory;
        private bool _unityEditorOnly;
        private ContentProfileType _validContentProfile;
        /// <summary>
        /// By default the field is offered only when the current content profile includes Debug or
        /// Experimental, as tested through IsIncludedInProfile in LevelEditorFieldDrawer.
        /// </summary>
        public LevelEditorAttribute(string languageKey, bool unityEditorOnly = false, ContentProfileType validContentProfile = ContentProfileType.Debug | ContentProfileType.Experimental)
        {
            _languageKey = languageKey;
            _unityEditorOnly = unityEditorOnly;
            _validContentProfile = validContentProfile;
        }
        public virtual string LanguageKey => _languageKey;
        public virtual ContentProfileType ValidContentProfile => _validContentProfile;
        /// <summary>
        /// The setter lets the flag be changed after construction; the drawer reads it to skip
        /// fields outside the Unity editor.
        /// </summary>
        public virtual bool UnityEditorOnly
        {
            get => _unityEditorOnly;
            set
            {
                _unityEditorOnly = value;
            }
        }
    }

    /// <summary>
    /// Preserve keeps these types and members from being removed by Unity's code stripping, since
    /// they are only reached through reflection.
    /// </summary>
    [Preserve]
    public class LevelEditorShowIfAttribute : System.Attribute
    {
        [Preserve] public string MemberName;
        /// <summary>
        /// Stays null when the single-argument constructor is used, and a null expected value never
        /// matches a field in InvokeAndCheckField.
        /// </summary>
        [Preserve] public object Value;

        [Preserve]
        public LevelEditorShowIfAttribute(string memberName, object optionalValue)
        {
            this.MemberName = memberName;
            this.Value = optionalValue;
        }

        [Preserve]
        public LevelEditorShowIfAttribute(string memberName)
        {
            this.MemberName = memberName;
        }
    }

    [Preserve]
    public class LevelEditorHideIfAttribute : System.Attribute
    {
        [Preserve] public string MemberName;
        [Preserve] public object Value;

        [Preserve]
        public LevelEditorHideIfAttribute(string memberName, object optionalValue)
        {
            this.MemberName = memberName;
            this.Value = optionalValue;
        }

        [Preserve]
        public LevelEditorHideIfAttribute(string memberName)
        {
            this.MemberName = memberName;
        }
    }

    [Preserve]
    public class LevelEditorHeaderAttribute : Attribute
    {
        [Preserve] public string HeaderKey;

        [Preserve]
        public LevelEditorHeaderAttribute(string headerKey)
        {
            HeaderKey = headerKey;
        }
    }

    [Preserve]
    public class LevelEditorHideAttribute : System.Attribute
    {
        [Preserve]
        public LevelEditorHideAttribute()
        {
        }
    }

    public static class LevelEditorAttributeUtility
    {
        /// <summary>
        /// The attribute's MemberName is resolved first against fields and then against methods,
        /// using the first match by name.
        /// </summary>
        public static bool CheckShowIfAttribute(LevelEditorShowIfAttribute attribute, object containerValue, IEnumerable<FieldInfo> fields, IEnumerable<MethodInfo> methods)
        {
            var field = fields.FirstOrDefault(x => x.Name == attribute.MemberName);
            if (field != null)
            {
                // For a field, the result is true only when the field's current value equals
                // attribute.Value.
                return InvokeAndCheckField(attribute.Value, containerValue, field);
            }
            var method = methods.FirstOrDefault(x => x.Name == attribute.MemberName);
            if (method != null)
            {
                // For a method, attribute.Value is ignored and the method's boolean return
                // decides.
                return InvokeAndCheckMethod(containerValue, method);
            }
            return false;
        }

        /// <summary>
        /// The checks are the same as in CheckShowIfAttribute: true means the named condition
        /// holds, and the caller decides what hiding means.
        /// </summary>
        public static bool CheckHideIfAttribute(LevelEditorHideIfAttribute attribute, object containerValue, IEnumerable<FieldInfo> fields, IEnumerable<MethodInfo> methods)
        {
            var field = fields.FirstOrDefault(x => x.Name == attribute.MemberName);
            if (field != null)
            {
                return InvokeAndCheckField(attribute.Value, containerValue, field);
            }
            var method = methods.FirstOrDefault(x => x.Name == attribute.MemberName);
            if (method != null)
            {
                return InvokeAndCheckMethod(containerValue, method);
            }
            return false;
        }

        /// <summary>
        /// Equality uses the boxed object's Equals, so the types must match: a field holding int 3
        /// matches an expected int 3 but not a long 3. A null field value always gives false.
        /// </summary>
        static bool InvokeAndCheckField(object expectedValue, object containerValue, FieldInfo field)
        {
            try
            {
                object fieldValue = field.GetValue(containerValue);
                if (fieldValue != null && fieldValue.Equals(expectedValue))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                // Reflection failures, such as a field from a different type than the container,
                // are logged and treated as false.
                Debug.Log(e.Message);
            }

            return false;
        }

        static bool InvokeAndCheckMethod(object containerValue, MethodInfo method)
        {
            try
            {
                // The method is invoked with no arguments, so a method that takes parameters
                // throws here and the exception is caught below.
                object result = method.Invoke(containerValue, Array.Empty<object>());
                // Only a boxed bool true passes; any other return value, including a truthy
                // non-bool, gives false.
                if (result != null && result.Equals(true))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Does nothing when no method has the given name. Exceptions thrown by the invoked method
        /// are not caught here and reach the caller.
        /// </summary>
        public static void TryInvokeMethod(object containerValue, MethodInfo[] methods, string methodName)
        {
            var method = methods.FirstOrDefault(x => x.Name == methodName);
            if (method == null)
            {
                return;
            }

            method.Invoke(containerValue, Array.Empty<object>());
        }
    }
}
