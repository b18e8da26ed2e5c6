// Stand-in for Unity's Instantiate copy: clones a GameObject tree with its components and serialized fields, remapping inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original is null || !original.IsAlive)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                Object copy = original is ScriptableObject
                    ? ScriptableObject.Construct(original.GetType())
                    : (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so)
                {
                    ScriptableObject.SendCreated(so);
                }
                return copy;
            }

            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            Transform t = root.transform;
            Transform st = source.transform;
            if (parent is not null)
            {
                t.SetParent(parent, false);
                if (worldSpace && position == null)
                {
                    t.position = st.position;
                    t.rotation = st.rotation;
                }
            }
            else
            {
                t.localPosition = st.position;
                t.localRotation = st.rotation;
            }
            if (position != null)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            root.SetActive(source.activeSelf);
            return map[original];
        }

        // Builds the copy inactive, so no message runs before every field is in place.
        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.m_ActiveSelf = false;
            go.layer = source.layer;
            go.tag = source.tag;
            if (source.transform is RectTransform)
            {
                go.AddComponent<RectTransform>();
            }
            go.transform.CopyFrom(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.m_Components.ToArray())
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = go.AddComponentCore(c.GetType(), false);
                if (copy is Behaviour b)
                {
                    b.m_Enabled = ((Behaviour)c).m_Enabled;
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_Children.ToArray())
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
                cc.m_ActiveSelf = child.gameObject.activeSelf;
            }
            return go;
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        || !IsSerializable(f.FieldType, true))
                    {
                        continue;
                    }
                    f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
                }
            }
        }

        // Unity's rules: primitives, enums, strings, structs, engine objects, [Serializable] classes, and one-level arrays/lists of those.
        private static bool IsSerializable(Type t, bool allowCollection)
        {
            // Any struct passes here, so a field of a plain struct without [Serializable] (or a
            // Nullable) is copied to the clone; Unity's serializer copies only its own structs and
            // structs marked [Serializable], and does not copy other struct fields.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            }
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && !(t.Namespace ?? string.Empty).StartsWith("System", StringComparison.Ordinal)
                && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null reference stays null in the copy here, whereas Unity's serializer does
                // not keep null for a [Serializable] class field and gives the clone a new
                // instance instead.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
            }
            Type t = value.GetType();
            if (t.IsValueType || depth >= MaxDepth)
            {
                return t.IsValueType ? value : null;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }
    }
}
