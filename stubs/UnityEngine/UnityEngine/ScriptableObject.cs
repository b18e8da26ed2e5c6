// Stand-in for UnityEngine.ScriptableObject: data objects made with CreateInstance, which get Awake and OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = Construct(type);
            SendCreated(so);
            return so;
        }

        internal static ScriptableObject Construct(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);

        internal static void SendCreated(ScriptableObject so)
        {
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
        }
    }
}
