/*
 * A Zenject factory building T either from a compile-time subtype T1 or from a runtime Type, each
 * taking an optional extraArgs sequence.
 */
#region

using System.Collections.Generic;
using System;
using Zenject;

#endregion

namespace SongsOfConquest.Common.Ai
{
    public interface IGenericFactory<T> : IFactory
    {
        T Create<T1>(IEnumerable<object> extraArgs = null) where T1 : T;
        T Create(Type concreteType, IEnumerable<object> extraArgs = null);
    }
}
