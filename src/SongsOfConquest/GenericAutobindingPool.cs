/*
 * Keeps one pool per concrete type, resolved from a Zenject DiContainer when constructed, and
 * hands out or recycles items either by generic type or by runtime Type. The constructor closes
 * the private ResolvePool over each given type through reflection and caches the result in a
 * dictionary keyed by that type. Every later call looks the pool up there, so only types passed in
 * at construction can be served.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fennelia.ZenjectExtensions;
using Zenject;
using IPoolable = Fennelia.ZenjectExtensions.IPoolable;

namespace SongsOfConquest
{
	public class GenericAutobindingPool<T1>: IGenericAutobindingPool<T1> where T1 : IPoolable
	{
		private readonly DiContainer _container;
		private readonly Dictionary<Type, object> _pools;

		public GenericAutobindingPool(DiContainer container, Type[] allTypes, bool log)
		{
			_pools = new Dictionary<Type, object>();
			_container = container;

			// ResolvePool is found by its name string, so renaming it makes this constructor throw
			// MissingMethodException.
			var poolResolveMethod = typeof(GenericAutobindingPool<T1>).GetMethod("ResolvePool", BindingFlags.NonPublic | BindingFlags.Instance);
			if (poolResolveMethod == null)
			{
				throw new MissingMethodException("Could not find method called ResolvePool in GenericAutobindingPool");
			}

			foreach (var type in allTypes)
			{
				var resolveMethodSpecific = poolResolveMethod.MakeGenericMethod(type);
				var poolObject = resolveMethodSpecific.Invoke(this, new object[] { container });
				// Dictionary.Add throws ArgumentException if allTypes lists the same type twice.
				_pools.Add(type, poolObject);
			}
			
			if (log)
			{
				UnityEngine.Debug.Log($"Created a GenericAutobindingPool for {typeof(T1).Name} and bound the following pools:\n{string.Join(", ", _pools.Keys.Select(x=>x.Name))}");
			}
		}
		
		public TPoolable Take<TPoolable>() where TPoolable : T1
		{
			return GetPool<TPoolable>().Spawn();
		}

		public T1 Take(Type type)
		{
			// Call indexes _pools directly, so an unknown type throws KeyNotFoundException instead
			// of the SystemException that GetPool raises.
			return (T1)Call(type, "Spawn");
		}

		public int RecycleAll<TPoolable>() where TPoolable : T1
		{
			return GetPool<TPoolable>().DespawnAllActiveItems();
		}

		public int RecycleAll(Type type)
		{
			return (int)Call(type, nameof(IPool<T1>.DespawnAllActiveItems));
		}

		public int RecycleAll()
		{
			// Adds up the despawn counts of every pool; pools reporting 2 and 3 give 5.
			return _pools.Keys.Sum(RecycleAll);
		}

		// Each pool is an IPool of its own type (IPool is invariant), so the runtime-typed calls go through reflection.
		private object Call(Type type, string method) => _pools[type].GetType().GetMethod(method, Type.EmptyTypes).Invoke(_pools[type], null);

		private IPool<TPoolable> GetPool<TPoolable>() where TPoolable : T1
		{
			var type = typeof(TPoolable);
			if (!_pools.ContainsKey(type))
			{
				throw new SystemException($"Exception while getting a pool. {typeof(T1).Name} did not contain {typeof(TPoolable).Name}");
			}

			// The cast holds because the constructor stored the IPool resolved for exactly this
			// type under this key.
			return (IPool<TPoolable>)_pools[type];
		}
		
		private IPool<TPoolable> ResolvePool<TPoolable>(DiContainer container) where TPoolable : T1
		{
			var poolObject = container.Resolve<IPool<TPoolable>>();
			if (poolObject == null)
			{
				throw new SystemException($"Exception while resolving a pool. {typeof(T1).Name} did not contain {typeof(TPoolable).Name}");
			}

			return poolObject;
		}
	}
}
