/*
 * Discovers every concrete class assignable to T across the loaded assemblies and binds one
 * Zenject memory pool per class. It then binds a single IGenericAutobindingPool<T> that is handed
 * the same type array. The per-type binding goes through reflection because each type is only
 * known at runtime. A static list records what was bound, for the optional log line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zenject;
using Fennelia.ZenjectExtensions;

namespace SongsOfConquest
{
    public class GenericAutobindingPoolInstaller<T> : Installer<bool, GenericAutobindingPoolInstaller<T>> where T : Fennelia.ZenjectExtensions.IPoolable
    {
        /// <summary>
        /// Set from the installer's bool argument when one is bound; otherwise it stays false,
        /// which suppresses the log.
        /// </summary>
        [Inject(Optional = true)]
        bool _log = false;

        /// <summary>
        /// Static, so it is shared by every installer of the same closed T; it is cleared at the
        /// start of each install.
        /// </summary>
        private static List<string> _bindingLog = new List<string>();

        public override void InstallBindings()
        {
            _bindingLog.Clear();

            var MethodToCall = typeof(GenericAutobindingPoolInstaller<T>).GetMethod(nameof(BindPool));

            if (MethodToCall == null)
            {
                throw new MissingMethodException("Could not find static method called BindPool in GenericAutobindingPoolInstaller");
            }
            
            var types = GetAllPoolableTypes();

            foreach (Type type in types)
            {
                var initialPoolCountProperty = type.GetProperty("InitialPoolCount");

                // Reads a static property named InitialPoolCount when the type declares one;
                // otherwise the pool starts with one instance.
                int initialPoolCount = initialPoolCountProperty != null ? (int)initialPoolCountProperty.GetValue(null) : 1;

                // Closes BindPool over the discovered type so that the generic pool binding can be
                // made for a type found at runtime.
                var BindPoolCall = MethodToCall.MakeGenericMethod(type);
                BindPoolCall.Invoke(null, new object[] { Container, type, initialPoolCount });
            }

            if (_log)
            {
                Debug.Log($"Created a {nameof(GenericAutobindingPool<T>)} for {typeof(T).Name} and bound the following pools:\n" + string.Join(", ", _bindingLog));
            }

            Container
                .Bind<IGenericAutobindingPool<T>>()
                    .To<GenericAutobindingPool<T>>()
                    .AsSingle()
                    .WithArguments(types, _log)
                    .NonLazy();

        }
        static Type[] GetAllPoolableTypes()
        {
            Type typeOfUtility = typeof(T); //(for example: typeof(I))
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(s =>
                    s.GetName().Name !=
                    $"Assembly-CSharp-Editor") // Need to exclude the EditMode scripts or we get null type issues
                .SelectMany(s => s.GetTypes())
                .Where(p => typeOfUtility.IsAssignableFrom(p) && p.IsClass && !p.IsAbstract)
                .ToArray();
        }

        public static void BindPool<TPoolable>(DiContainer container, Type type, int count) where TPoolable : Fennelia.ZenjectExtensions.IPoolable
        { 
            _bindingLog.Add($"{type.Name}({count})");
            container
                .BindMemoryPoolCustomInterface<TPoolable, Pool<TPoolable>, IPool<TPoolable>>()
                .WithInitialSize(count)
                .FromNew()
                .NonLazy();
        }
    }

}
