// Stand-in for Zenject.DiContainer: bindings, resolution (ids, conditions, lists, parent containers), instantiation and injection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class DiContainer
    {
        private static readonly Type[] ListTypes =
        {
            typeof(List<>), typeof(IList<>), typeof(IEnumerable<>), typeof(IReadOnlyList<>), typeof(IReadOnlyCollection<>),
        };

        [ThreadStatic]
        private static List<Binding> _resolving;

        private readonly DiContainer _parent;
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly List<KeyValuePair<Type, int>> _tickOrders = new List<KeyValuePair<Type, int>>();

        public DiContainer()
        {
        }

        // A sub-container: sees its own bindings first, then its parent's.
        public DiContainer(DiContainer parent)
        {
            _parent = parent;
        }

        // Where new GameObjects made by the container (prefabs, new components) are parented; null means the scene root.
        public Transform DefaultParent { get; set; }

        public BindingSyntax Bind<TContract>() => Bind(typeof(TContract));
        public BindingSyntax Bind<T1, T2>() => Bind(typeof(T1), typeof(T2));
        public BindingSyntax Bind<T1, T2, T3>() => Bind(typeof(T1), typeof(T2), typeof(T3));
        public BindingSyntax Bind<T1, T2, T3, T4>() => Bind(typeof(T1), typeof(T2), typeof(T3), typeof(T4));
        public BindingSyntax Bind(params Type[] contracts) => Add(new Binding(contracts, contracts[0]));

        public BindingSyntax BindInterfacesTo<T>() => Add(new Binding(typeof(T).GetInterfaces(), typeof(T)));

        public BindingSyntax BindInterfacesAndSelfTo<T>() =>
            Add(new Binding(typeof(T).GetInterfaces().Prepend(typeof(T)), typeof(T)));

        public BindingSyntax BindInstance<TContract>(TContract instance) => Bind<TContract>().FromInstance(instance);

        // The factory is bound as TFactory; From…/To… on the result say how each created TValue is made.
        public BindingSyntax BindFactory<TValue, TFactory>() where TFactory : PlaceholderFactory<TValue> =>
            AddWithItem(typeof(TFactory), new[] { typeof(TFactory) }, BindingKind.Factory, typeof(TValue));

        public BindingSyntax BindMemoryPool<TItem, TPool>() where TPool : MemoryPoolBase<TItem> =>
            AddWithItem(typeof(TPool), new[] { typeof(TPool) }, BindingKind.Pool, typeof(TItem));

        public BindingSyntax BindMemoryPoolCustomInterface<TItem, TPool, TContract>(bool includeConcreteType = false)
            where TPool : MemoryPoolBase<TItem>, TContract
        {
            Type[] contracts = includeConcreteType ? new[] { typeof(TContract), typeof(TPool) } : new[] { typeof(TContract) };
            return AddWithItem(typeof(TPool), contracts, BindingKind.Pool, typeof(TItem));
        }

        // Tickables deriving from T tick in ascending order (default 0); ties keep binding order.
        public void BindTickableExecutionOrder<T>(int order) => _tickOrders.Add(new KeyValuePair<Type, int>(typeof(T), order));

        public bool HasBinding<TContract>()
        {
            var ctx = new InjectContext(this, null, typeof(TContract), null, true);
            for (DiContainer c = this; c != null; c = c._parent)
            {
                if (c.Matches(ctx).Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract));

        public object Resolve(Type contractType) => ResolveOrThrow(new InjectContext(this, null, contractType, null, false), null);

        // The bound value, or null/default when nothing is bound.
        public TContract TryResolve<TContract>()
        {
            object value = ResolveOrThrow(new InjectContext(this, null, typeof(TContract), null, true), null);
            return value == null ? default : (TContract)value;
        }

        public List<TContract> ResolveAll<TContract>() => ResolveAllCore(typeof(TContract), null, false).Cast<TContract>().ToList();

        public T Instantiate<T>() => (T)Build(typeof(T), null);

        public T Instantiate<T>(IEnumerable<object> extraArgs) => (T)Build(typeof(T), ToArgs(extraArgs));

        public object Instantiate(Type concreteType) => Build(concreteType, null);

        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs) => Build(concreteType, ToArgs(extraArgs));

        public GameObject InstantiatePrefab(Object prefab) => InstantiatePrefab(prefab, null);

        // Clones the prefab under an inactive holder, injects its MonoBehaviours (those of nested GameObjectContexts
        // are left to their context), then moves it under the parent, where Awake/OnEnable run.
        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform)
        {
            if (prefab == null)
            {
                throw new ZenjectException("Cannot instantiate a null prefab.");
            }
            var holder = new GameObject("Zenject prefab holder");
            holder.SetActive(false);
            try
            {
                Object clone = Object.Instantiate(prefab, holder.transform);
                GameObject go = clone as GameObject ?? ((Component)clone).gameObject;
                foreach (MonoBehaviour behaviour in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    if (GameObjectContext.Owner(behaviour) == null)
                    {
                        Inject(behaviour);
                    }
                }
                go.transform.SetParent(parentTransform != null ? parentTransform : DefaultParent, false);
                return go;
            }
            finally
            {
                Object.DestroyImmediate(holder);
            }
        }

        public T InstantiatePrefabForComponent<T>(Object prefab) => InstantiatePrefabForComponent<T>(prefab, null);

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform) =>
            (T)(object)InstantiatePrefabForComponent(typeof(T), prefab, parentTransform);

        /// <summary>
        /// Internal here, whereas Zenject's DiContainer offers InstantiateComponent publicly.
        /// </summary>
        internal Component InstantiateComponent(Type componentType, GameObject gameObject)
        {
            Component component = gameObject.AddComponent(componentType);
            Inject(component);
            return component;
        }

        public void Inject(object injectable) => InjectMembers(injectable, null);

        /// <summary>
        /// Extra arguments that no constructor parameter or member takes are silently dropped here,
        /// whereas Zenject's Instantiate throws when it is passed parameters that go unused.
        /// </summary>
        internal object Build(Type type, List<(Type Type, object Value)> args)
        {
            object obj = Construct(type, args);
            InjectMembers(obj, args);
            return obj;
        }

        internal void ResolveNonLazy()
        {
            foreach (Binding b in _bindings.ToList().Where(b => b.NonLazy))
            {
                Get(b, new InjectContext(this, null, b.Contracts.FirstOrDefault(), b.Id, false));
            }
        }

        // Every value bound to T in this container alone, each instance once (for the context's lifecycle).
        internal List<T> ResolveAllLocal<T>() =>
            ResolveAllCore(typeof(T), null, true).Where(x => x is T).Distinct(ReferenceComparer.Instance).Cast<T>().ToList();

        internal int TickOrder(Type type)
        {
            for (DiContainer c = this; c != null; c = c._parent)
            {
                foreach (KeyValuePair<Type, int> pair in c._tickOrders)
                {
                    if (pair.Key.IsAssignableFrom(type))
                    {
                        return pair.Value;
                    }
                }
            }
            return 0;
        }

        private BindingSyntax Add(Binding binding)
        {
            _bindings.Add(binding);
            return new BindingSyntax(binding);
        }

        private BindingSyntax AddWithItem(Type concrete, Type[] contracts, BindingKind kind, Type itemType) =>
            Add(new Binding(contracts, concrete) { Kind = kind, Cached = true, Item = new Binding(new[] { itemType }, itemType) });

        private List<Binding> Matches(InjectContext ctx) =>
            _bindings.Where(b => b.Contracts.Contains(ctx.MemberType) && Equals(b.Id, ctx.Identifier)
                && (b.Condition == null || b.Condition(ctx))).ToList();

        private object ResolveOrThrow(InjectContext ctx, List<(Type Type, object Value)> args)
        {
            if (TryResolve(ctx, args, out object value) || ctx.Optional)
            {
                return value;
            }
            throw Missing(ctx);
        }

        // Extra arguments first, then the closest container with a match (conditional matches win), then lists.
        private bool TryResolve(InjectContext ctx, List<(Type Type, object Value)> args, out object value)
        {
            Type type = ctx.MemberType;
            int arg = args?.FindIndex(a => type.IsAssignableFrom(a.Type)) ?? -1;
            if (arg >= 0)
            {
                value = args[arg].Value;
                args.RemoveAt(arg);
                return true;
            }
            for (DiContainer c = this; c != null; c = c._parent)
            {
                List<Binding> found = c.Matches(ctx);
                if (found.Count == 0)
                {
                    continue;
                }
                if (found.Any(b => b.Condition != null))
                {
                    found = found.Where(b => b.Condition != null).ToList();
                }
                if (found.Count > 1)
                {
                    throw new ZenjectException($"Found {found.Count} bindings for {Describe(ctx)} where one was expected: {string.Join(", ", found)}.");
                }
                value = c.Get(found[0], ctx);
                return true;
            }
            if (type == typeof(DiContainer) && ctx.Identifier == null)
            {
                value = this;
                return true;
            }
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && ListTypes.Contains(type.GetGenericTypeDefinition()) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                List<object> items = ResolveAllCore(element, ctx, false);
                IList list = type.IsArray ? Array.CreateInstance(element, items.Count)
                    : (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                for (int i = 0; i < items.Count; i++)
                {
                    if (type.IsArray)
                    {
                        list[i] = items[i];
                    }
                    else
                    {
                        list.Add(items[i]);
                    }
                }
                value = list;
                return true;
            }
            value = null;
            return false;
        }

        private List<object> ResolveAllCore(Type element, InjectContext ctx, bool localOnly)
        {
            var itemCtx = new InjectContext(this, ctx?.ObjectType, element, ctx?.Identifier, true);
            var result = new List<object>();
            for (DiContainer c = this; c != null; c = localOnly ? null : c._parent)
            {
                foreach (Binding b in c.Matches(itemCtx))
                {
                    result.Add(c.Get(b, itemCtx));
                }
            }
            return result;
        }

        private object Get(Binding b, InjectContext ctx)
        {
            if (b.HasValue)
            {
                return b.Value;
            }
            List<Binding> stack = _resolving ??= new List<Binding>();
            if (stack.Contains(b))
            {
                IEnumerable<Binding> cycle = stack.Skip(stack.IndexOf(b)).Append(b);
                throw new ZenjectException("Circular dependency: " + string.Join(" -> ", cycle) + ".");
            }
            stack.Add(b);
            try
            {
                return Produce(b, ctx, b.Cached);
            }
            finally
            {
                stack.RemoveAt(stack.Count - 1);
            }
        }

        // Makes one value as the binding says; a cached value is stored before member injection, so [Inject]
        // fields may refer back to it.
        private object Produce(Binding b, InjectContext ctx, bool cache)
        {
            object value;
            switch (b.Kind)
            {
                case BindingKind.Instance:
                    value = b.Instance;
                    break;
                case BindingKind.Method:
                    value = b.Method(ctx);
                    break;
                case BindingKind.Resolve:
                    value = ResolveOrThrow(new InjectContext(this, ctx.ObjectType, b.Concrete, null, false), null);
                    break;
                case BindingKind.ComponentInNewPrefab:
                    value = InstantiatePrefabForComponent(b.Concrete, b.Prefab, null);
                    break;
                case BindingKind.NewComponentOnNewGameObject:
                    var go = new GameObject(b.Concrete.Name);
                    go.SetActive(false);
                    go.transform.SetParent(DefaultParent, false);
                    value = InstantiateComponent(b.Concrete, go);
                    go.SetActive(true);
                    break;
                default:
                    List<(Type Type, object Value)> args = ToArgs(b.Args);
                    value = Construct(b.Concrete, args);
                    b.Value = cache ? value : null;
                    b.HasValue = cache;
                    InjectMembers(value, args);
                    var itemCtx = new InjectContext(this, b.Concrete, b.Item?.Concrete, null, false);
                    (value as IFactorySetup)?.Setup(() => Produce(b.Item, itemCtx, false));
                    (value as IPoolSetup)?.Setup(() => Produce(b.Item, itemCtx, false), b.InitialSize);
                    break;
            }
            b.Value = cache ? value : null;
            b.HasValue = cache;
            return value;
        }

        private Component InstantiatePrefabForComponent(Type type, Object prefab, Transform parentTransform)
        {
            GameObject go = InstantiatePrefab(prefab, parentTransform);
            return go.GetComponentsInChildren<Component>(true).FirstOrDefault(type.IsInstanceOfType)
                ?? throw new ZenjectException($"Prefab '{prefab.name}' has no component of type {Pretty(type)}.");
        }

        private object Construct(Type type, List<(Type Type, object Value)> args)
        {
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                throw new ZenjectException($"Cannot instantiate {Pretty(type)}: it is abstract or an interface; bind it To a concrete type.");
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                throw new ZenjectException($"Cannot create component {Pretty(type)} with new; use a prefab, a new GameObject or InstantiateComponent.");
            }
            ConstructorInfo ctor = InjectInfo.Get(type).Constructor;
            if (ctor == null)
            {
                return Activator.CreateInstance(type);
            }
            object[] values = ctor.GetParameters().Select(p => ResolveParameter(p, type, args)).ToArray();
            return Invoke(() => ctor.Invoke(values));
        }

        private void InjectMembers(object obj, List<(Type Type, object Value)> args)
        {
            if (obj == null)
            {
                throw new ZenjectException("Cannot inject into null.");
            }
            Type type = obj.GetType();
            foreach (MemberInfo member in InjectInfo.Get(type).InjectMembers)
            {
                if (member is MethodInfo method)
                {
                    object[] values = method.GetParameters().Select(p => ResolveParameter(p, type, args)).ToArray();
                    Invoke(() => method.Invoke(obj, values));
                    continue;
                }
                InjectAttributeBase attribute = InjectInfo.Attribute(member);
                var field = member as FieldInfo;
                Type memberType = field?.FieldType ?? ((PropertyInfo)member).PropertyType;
                var ctx = new InjectContext(this, type, memberType, attribute.Id, attribute.Optional);
                if (!TryResolve(ctx, args, out object value))
                {
                    if (attribute.Optional)
                    {
                        continue;
                    }
                    throw Missing(ctx);
                }
                if (field != null)
                {
                    field.SetValue(obj, value);
                }
                else
                {
                    ((PropertyInfo)member).SetValue(obj, value);
                }
            }
        }

        // Parameters with a default value, or marked optional, fall back to that default.
        private object ResolveParameter(ParameterInfo p, Type objectType, List<(Type Type, object Value)> args)
        {
            InjectAttributeBase attribute = InjectInfo.Attribute(p);
            bool optional = (attribute?.Optional ?? false) || p.HasDefaultValue;
            var ctx = new InjectContext(this, objectType, p.ParameterType, attribute?.Id, optional);
            if (TryResolve(ctx, args, out object value))
            {
                return value;
            }
            if (optional)
            {
                return p.HasDefaultValue ? p.DefaultValue : null;
            }
            throw Missing(ctx);
        }

        private static object Invoke(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static List<(Type Type, object Value)> ToArgs(IEnumerable<object> args) =>
            args?.Where(a => a != null).Select(a => (a.GetType(), a)).ToList();

        private static ZenjectException Missing(InjectContext ctx) => new ZenjectException($"Unable to resolve {Describe(ctx)}.");

        private static string Describe(InjectContext ctx) =>
            $"'{Pretty(ctx.MemberType)}'" + (ctx.Identifier != null ? $" with id '{ctx.Identifier}'" : "")
            + (ctx.ObjectType != null ? $" while building '{Pretty(ctx.ObjectType)}'" : "");

        private static string Pretty(Type t) => t == null ? "?" : !t.IsGenericType ? t.Name
            : t.Name.Substring(0, t.Name.IndexOf('`')) + "<" + string.Join(", ", t.GetGenericArguments().Select(Pretty)) + ">";

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }
}
