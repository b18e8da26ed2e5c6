// Stand-in for Zenject's binding records and fluent binders (To…, From…, As…, NonLazy, WithId, WithArguments, When…).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    internal enum BindingKind
    {
        New,
        Instance,
        Method,
        Resolve,
        ComponentInNewPrefab,
        NewComponentOnNewGameObject,
        Factory,
        Pool,
    }

    internal sealed class Binding
    {
        internal readonly List<Type> Contracts;
        internal Type Concrete;
        internal BindingKind Kind = BindingKind.New;
        internal object Instance;
        internal Func<InjectContext, object> Method;
        internal UnityEngine.Object Prefab;
        internal bool Cached;
        internal bool NonLazy;
        internal object Id;
        internal Func<InjectContext, bool> Condition;
        internal object[] Args;
        internal int InitialSize;

        // How one item is made, for factory and pool bindings (the binding itself makes the factory or pool).
        internal Binding Item;

        internal bool HasValue;
        internal object Value;

        internal Binding(IEnumerable<Type> contracts, Type concrete)
        {
            Contracts = contracts.Distinct().ToList();
            Concrete = concrete;
        }

        public override string ToString() => Kind == BindingKind.Instance && Instance != null ? Instance.GetType().Name : Concrete?.Name;
    }

    // One binder for every chain: From… methods shape how values are made, the rest shape the binding.
    public sealed class BindingSyntax
    {
        private readonly Binding _binding;
        private readonly Binding _target;

        internal BindingSyntax(Binding binding)
        {
            _binding = binding;
            _target = binding.Item ?? binding;
        }

        public BindingSyntax To<TConcrete>() => To(typeof(TConcrete));

        public BindingSyntax To(Type concrete)
        {
            foreach (Type contract in _binding.Item == null ? _binding.Contracts : new List<Type> { _target.Concrete })
            {
                if (!contract.IsAssignableFrom(concrete))
                {
                    throw new ZenjectException($"Cannot bind {contract.Name} to {concrete.Name}: it does not derive from it.");
                }
            }
            _target.Concrete = concrete;
            return this;
        }

        public BindingSyntax ToSelf() => this;

        public BindingSyntax FromNew() => From(BindingKind.New);

        public BindingSyntax FromInstance(object instance)
        {
            foreach (Type contract in _binding.Contracts)
            {
                if (instance != null && !contract.IsInstanceOfType(instance))
                {
                    throw new ZenjectException($"Instance of {instance.GetType().Name} cannot be bound as {contract.Name}.");
                }
            }
            _target.Instance = instance;
            return From(BindingKind.Instance);
        }

        public BindingSyntax FromMethod(Func<InjectContext, object> method)
        {
            _target.Method = method;
            return From(BindingKind.Method);
        }

        // Takes the value from another binding of the concrete type (the contract when no To was given).
        public BindingSyntax FromResolve() => From(BindingKind.Resolve);

        public BindingSyntax FromComponentInNewPrefab(UnityEngine.Object prefab)
        {
            _target.Prefab = prefab;
            return From(BindingKind.ComponentInNewPrefab);
        }

        public BindingSyntax FromNewComponentOnNewGameObject() => From(BindingKind.NewComponentOnNewGameObject);

        /// <summary>
        /// In this stub AsSingle is the same as AsCached: each binding keeps its own value, whereas
        /// Zenject's AsSingle shares one instance among every binding of the same concrete type.
        /// </summary>
        public BindingSyntax AsSingle() => Scope(true);
        public BindingSyntax AsCached() => Scope(true);
        public BindingSyntax AsTransient() => Scope(false);

        public BindingSyntax NonLazy()
        {
            _binding.NonLazy = true;
            return this;
        }

        public BindingSyntax Lazy()
        {
            _binding.NonLazy = false;
            return this;
        }

        public BindingSyntax WithId(object id)
        {
            _binding.Id = id;
            return this;
        }

        public BindingSyntax WithArguments(params object[] args)
        {
            _target.Args = args;
            return this;
        }

        public BindingSyntax WithInitialSize(int size)
        {
            _binding.InitialSize = size;
            return this;
        }

        public BindingSyntax WhenInjectedInto<T>() => WhenInjectedInto(typeof(T));

        public BindingSyntax WhenInjectedInto(Type target) =>
            When(ctx => ctx.ObjectType != null && target.IsAssignableFrom(ctx.ObjectType));

        public BindingSyntax When(Func<InjectContext, bool> condition)
        {
            _binding.Condition = condition;
            return this;
        }

        private BindingSyntax From(BindingKind kind)
        {
            _target.Kind = kind;
            return this;
        }

        private BindingSyntax Scope(bool cached)
        {
            if (_binding.Item == null)
            {
                _binding.Cached = cached;
            }
            return this;
        }
    }
}
