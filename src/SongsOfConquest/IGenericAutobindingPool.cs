using Fennelia.ZenjectExtensions;
using System;
using System.Linq;

namespace SongsOfConquest
{
    /// <summary>
    /// Pool keyed by concrete type; items of several subtypes of T1 share one instance.
    /// </summary>
    public interface IGenericAutobindingPool<T1> where T1 : IPoolable
    {
        /// <summary>
        /// Returns a TPoolable object, either from the pool, if there's one available, or by instantiating a new one (which will be added to the pool when recycled).
        /// </summary>
        TPoolable Take<TPoolable>() where TPoolable : T1;
        /// <summary>
        /// Non-generic form of Take for when the type is known only at runtime.
        /// </summary>
        T1 Take(Type type);

        /// <summary>
        /// Recycles all instances of Type TPoolable which are active.
        /// </summary>
        int RecycleAll<TPoolable>() where TPoolable : T1;
        /// <summary>
        /// Returns how many instances were recycled.
        /// </summary>
        int RecycleAll(Type type);
        /// <summary>
        /// Recycles all active instances of all T (and derived) Types.
        /// </summary>
        int RecycleAll();
    }
}
