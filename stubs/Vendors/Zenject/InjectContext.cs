// Stand-in for Zenject.InjectContext and ZenjectException: what is being injected where, and the container's error.
using System;

namespace Zenject
{
    public class InjectContext
    {
        internal InjectContext(DiContainer container, Type objectType, Type memberType, object identifier, bool optional)
        {
            Container = container;
            ObjectType = objectType;
            MemberType = memberType;
            Identifier = identifier;
            Optional = optional;
        }

        public DiContainer Container { get; }

        // The type that receives the value (null for a direct Resolve call).
        public Type ObjectType { get; }

        public Type MemberType { get; }
        public object Identifier { get; }
        public bool Optional { get; }
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }

        public ZenjectException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
