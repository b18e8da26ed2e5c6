/*
 * Two small helpers. NearlyEquals compares floats within an absolute tolerance of 0.00001, so 0.1f
 * + 0.2f counts as equal to 0.3f. GenericFactory adds Create methods that build any subtype of T2
 * through the injected DiContainer, passing the extra arguments only when they are given. The
 * Type-based overload logs a warning and returns default when the built object is not a T2.
 */
using Zenject;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SongsOfConquest.Common.Ai
{
    public static class AiMathExtensions
    {
        public static bool NearlyEquals(this float f1, float f2)
        {
            return Math.Abs(f1 - f2) < 0.00001f;
        }
    }

    public class GenericFactory<T1, T2> : PlaceholderFactory<T1>, IGenericFactory<T2>
    {
        [Inject]
        DiContainer _container = null;


        public virtual T2 Create<T3>(IEnumerable<object> extraArgs = null) where T3 : T2
        {
            return extraArgs == null ? _container.Instantiate<T3>() : _container.Instantiate<T3>(extraArgs);
        }

        public virtual T2 Create(Type concreteType, IEnumerable<object> extraArgs = null)
        {
            object instance = extraArgs == null ? _container.Instantiate(concreteType) : _container.Instantiate(concreteType, extraArgs);

            if (instance is T2 t2)
            {
                return t2;
            }
            else
            {
                Debug.LogWarning($"{nameof(GenericFactory<T1, T2>)} Could not create object of type {concreteType}");
                return default(T2);
            }
        }
    }
}
