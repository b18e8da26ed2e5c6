// Stand-in for UnityEngine.Scripting.Preserve: a mark that keeps code from being stripped (nothing strips here).
using System;

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class PreserveAttribute : Attribute
    {
    }
}
