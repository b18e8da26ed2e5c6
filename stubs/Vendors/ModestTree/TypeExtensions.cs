// Stand-in for ModestTree.TypeExtensions (shipped with Zenject): attribute checks on reflected members.
using System;
using System.Reflection;

namespace ModestTree
{
    public static class TypeExtensions
    {
        // True when the member carries an attribute of any of the given types (or any attribute when none are given).
        public static bool HasAttribute(this MemberInfo member, params Type[] attributeTypes)
        {
            foreach (object attribute in member.GetCustomAttributes(true))
            {
                if (attributeTypes.Length == 0 || Array.Exists(attributeTypes, t => t.IsInstanceOfType(attribute)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
