// Stand-in for Zenject's type analysis: the constructor to call and the [Inject] members of a type, cached per type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    /// <summary>
    /// Works out each type once and caches the result under a lock. The constructor is the one with
    /// an inject attribute, else the only one, else the public one with most parameters, else any
    /// with most. Attributed fields and properties are collected first, then methods, with base
    /// types ahead of derived ones.
    /// </summary>
    internal sealed class InjectInfo
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, InjectInfo> Cache = new Dictionary<Type, InjectInfo>();

        internal ConstructorInfo Constructor;

        // Fields and properties (base classes first), then methods (base classes first).
        internal readonly List<MemberInfo> InjectMembers = new List<MemberInfo>();

        internal static InjectInfo Get(Type type)
        {
            lock (Cache)
            {
                if (!Cache.TryGetValue(type, out InjectInfo info))
                {
                    info = new InjectInfo(type);
                    Cache[type] = info;
                }
                return info;
            }
        }

        internal static InjectAttributeBase Attribute(ICustomAttributeProvider member) =>
            (InjectAttributeBase)member.GetCustomAttributes(typeof(InjectAttributeBase), true).FirstOrDefault();

        private InjectInfo(Type type)
        {
            ConstructorInfo[] ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Constructor = ctors.FirstOrDefault(c => Attribute(c) != null)
                ?? (ctors.Length == 1 ? ctors[0] : null)
                ?? ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? ctors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();

            var levels = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                levels.Insert(0, t);
            }
            foreach (Type t in levels)
            {
                InjectMembers.AddRange(t.GetFields(Members).Where(f => Attribute(f) != null));
                InjectMembers.AddRange(t.GetProperties(Members).Where(p => Attribute(p) != null));
            }
            foreach (Type t in levels)
            {
                InjectMembers.AddRange(t.GetMethods(Members).Where(m => Attribute(m) != null));
            }
        }
    }
}
