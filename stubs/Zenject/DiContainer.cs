// Stand-in for Zenject.DiContainer: bindings, resolving through the parent containers, instantiating with injection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    internal enum BindScope { Transient, Single, Cached }

    /// <summary>One Bind... statement: its contracts, id, what it gives and how long that lives.</summary>
    internal sealed class Binding
    {
        public DiContainer Container;
        public readonly List<Type> Contracts = new List<Type>();
        public object Id;
        public Type Concrete;                  // null: the contract itself (ToSelf)
        public bool HasInstance;
        public object Instance;
        public BindScope Scope = BindScope.Transient;
        public bool NonLazy;
        public Func<Type, object> Create;      // custom creation (factory bindings)
        public Func<object[], object> FactoryMaker;
        public readonly Dictionary<Type, object> Cached = new Dictionary<Type, object>();
    }

    public partial class DiContainer
    {
        readonly DiContainer parent;
        readonly bool isSubContainer;
        readonly List<Binding> bindings = new List<Binding>();
        readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
        readonly Dictionary<(Type, object), UnityEngine.Object> blanks = new Dictionary<(Type, object), UnityEngine.Object>();
        readonly HashSet<object> initialized = new HashSet<object>(ReferenceEqualityComparer.Instance);

        /// <summary>Components this container creates are kept across scene loads (the project container and its sub-containers).</summary>
        internal bool KeepAcrossScenes;

        public DiContainer() : this(null, false) { }
        public DiContainer(DiContainer parentContainer) : this(parentContainer, false) { }
        DiContainer(DiContainer parentContainer, bool sub)
        {
            parent = parentContainer;
            isSubContainer = sub;
        }

        public DiContainer ParentContainer { get { return parent; } }

        public DiContainer CreateSubContainer()
        {
            return new DiContainer(this, true) { KeepAcrossScenes = KeepAcrossScenes };
        }

        // Binding

        internal Binding AddBinding(IEnumerable<Type> contracts)
        {
            var b = new Binding { Container = this };
            b.Contracts.AddRange(contracts);
            bindings.Add(b);
            return b;
        }

        public ConcreteIdBinder<TContract> Bind<TContract>()
        {
            return new ConcreteIdBinder<TContract>(AddBinding(new[] { typeof(TContract) }));
        }

        public ConcreteIdBinder<object> Bind(params Type[] contractTypes)
        {
            return new ConcreteIdBinder<object>(AddBinding(contractTypes));
        }

        public FromBinder BindInterfacesAndSelfTo<T>() { return BindInterfacesAndSelfTo(typeof(T)); }
        public FromBinder BindInterfacesAndSelfTo(Type type)
        {
            Binding b = AddBinding(new[] { type }.Concat(type.GetInterfaces()));
            b.Concrete = type;
            return new FromBinder(b);
        }

        public FromBinder BindInterfacesTo<T>() { return BindInterfacesTo(typeof(T)); }
        public FromBinder BindInterfacesTo(Type type)
        {
            Binding b = AddBinding(type.GetInterfaces());
            b.Concrete = type;
            return new FromBinder(b);
        }

        public IdScopeBinder BindInstance<TContract>(TContract instance)
        {
            Binding b = AddBinding(new[] { typeof(TContract) });
            b.HasInstance = true;
            b.Instance = instance;
            return new IdScopeBinder(b);
        }

        public FactoryToChoiceBinder<TValue, TFactory> BindFactory<TValue, TFactory>() where TFactory : Factory<TValue>
        {
            return new FactoryToChoiceBinder<TValue, TFactory>(AddFactoryBinding(typeof(TFactory), typeof(TValue)));
        }

        public FactoryToChoiceBinder<TParam1, TValue, TFactory> BindFactory<TParam1, TValue, TFactory>() where TFactory : Factory<TParam1, TValue>
        {
            return new FactoryToChoiceBinder<TParam1, TValue, TFactory>(AddFactoryBinding(typeof(TFactory), typeof(TValue)));
        }

        public FactoryToChoiceBinder<TParam1, TParam2, TValue, TFactory> BindFactory<TParam1, TParam2, TValue, TFactory>() where TFactory : Factory<TParam1, TParam2, TValue>
        {
            return new FactoryToChoiceBinder<TParam1, TParam2, TValue, TFactory>(AddFactoryBinding(typeof(TFactory), typeof(TValue)));
        }

        /// <summary>Binds the factory type, one per binding; its Create runs the binding's maker (by default: instantiate the value with injection).</summary>
        Binding AddFactoryBinding(Type factoryType, Type valueType)
        {
            Binding b = AddBinding(new[] { factoryType });
            b.Scope = BindScope.Cached;
            b.FactoryMaker = args => Instantiate(valueType, args);
            b.Create = concrete =>
            {
                var factory = (FactoryBase)Instantiate(concrete);
                factory.Maker = args => b.FactoryMaker(args);
                return factory;
            };
            return b;
        }

        public bool Unbind<TContract>() { return Unbind(typeof(TContract), null); }
        internal bool Unbind(Type contractType, object id)
        {
            int removed = bindings.RemoveAll(b => Equals(b.Id, id) && b.Contracts.Contains(contractType));
            singletons.Remove(contractType);
            return removed > 0;
        }

        // Resolving

        public T Resolve<T>() { return (T)Resolve(typeof(T)); }
        public object Resolve(Type contractType) { return ResolveId(contractType, null); }
        public T ResolveId<T>(object id) { return (T)ResolveId(typeof(T), id); }
        public object ResolveId(Type contractType, object id) { return ResolveFor(contractType, id, false, out bool found); }

        /// <summary>The bound instance, or null when nothing binds the type (no blank object is made).</summary>
        public T TryResolve<T>() where T : class { return (T)TryResolve(typeof(T)); }
        public object TryResolve(Type contractType) { return TryResolveBound(contractType, null, out object value) ? value : null; }

        internal bool TryResolveBound(Type type, object id, out object value)
        {
            if (type == typeof(DiContainer) && id == null) { value = this; return true; }
            for (DiContainer c = this; c != null; c = c.parent)
            {
                Binding[] matches = c.bindings.Where(b => Equals(b.Id, id) && b.Contracts.Contains(type)).ToArray();
                if (matches.Length > 1)
                    throw new ZenjectException("Found multiple matches when only one was expected for type '" + type + "'" + IdText(id));
                if (matches.Length == 1) { value = Provide(matches[0], type); return true; }
            }
            value = null;
            return false;
        }

        /// <summary>Bound value; else a blank engine object (the scene would have held it); else, unless optional, ZenjectException.</summary>
        internal object ResolveFor(Type type, object id, bool optional, out bool found)
        {
            found = true;
            if (TryResolveBound(type, id, out object value)) return value;
            if (typeof(UnityEngine.Object).IsAssignableFrom(type)) return BlankHome().Blank(type, id);
            found = false;
            if (optional) return null;
            throw new ZenjectException("Unable to resolve type '" + type + "'" + IdText(id) + ": nothing binds it");
        }

        static string IdText(object id) { return id == null ? "" : " with ID '" + id + "'"; }

        object Provide(Binding b, Type contract)
        {
            if (b.HasInstance) return b.Instance;
            Type concrete = b.Concrete ?? contract;
            Dictionary<Type, object> cache = b.Scope == BindScope.Single ? b.Container.singletons
                : b.Scope == BindScope.Cached ? b.Cached : null;
            if (cache != null && cache.TryGetValue(concrete, out object existing)) return existing;
            Action<object> register = cache == null ? (Action<object>)null : o => cache[concrete] = o;
            if (b.Create != null)
            {
                object made = b.Create(concrete);
                register?.Invoke(made);
                return made;
            }
            return b.Container.InstantiateCore(concrete, new List<object>(), register);
        }

        // Blank engine objects for what nothing binds, one per (type, id) in the scene's or the project's container.

        DiContainer BlankHome()
        {
            DiContainer c = this;
            while (c.isSubContainer && c.parent != null) c = c.parent;
            return c;
        }

        UnityEngine.Object Blank(Type type, object id)
        {
            if (blanks.TryGetValue((type, id), out UnityEngine.Object existing) && existing != null) return existing;
            string name = id != null ? id.ToString() : type.Name;
            UnityEngine.Object blank;
            if (typeof(UnityEngine.Component).IsAssignableFrom(type) && !type.IsAbstract && !typeof(UnityEngine.Transform).IsAssignableFrom(type))
            {
                var go = new UnityEngine.GameObject(name);
                go.SetActive(false);
                blank = go.AddComponent(type);
                blanks[(type, id)] = blank;
                InjectMembers(blank, new List<object>());
                go.SetActive(true);
                return blank;
            }
            blank = UnityEngine.Engine.Blank(type, name);
            if (blank == null)
            {
                UnityEngine.Debug.LogWarning("Zenject: nothing binds " + type.Name + IdText(id) + " and no blank can stand for it; left null");
                return null;
            }
            blanks[(type, id)] = blank;
            if (!(blank is UnityEngine.GameObject) && !(blank is UnityEngine.Component)) InjectMembers(blank, new List<object>());
            return blank;
        }

        // Life cycle of a context: NonLazy bindings, then IInitializable.Initialize once each, in binding order.

        internal void ResolveRoots()
        {
            foreach (Binding b in bindings.ToArray())
                if (b.NonLazy)
                    foreach (Type t in b.Contracts) Provide(b, t);
            foreach (Binding b in bindings.ToArray())
            {
                if (!b.Contracts.Contains(typeof(IInitializable))) continue;
                var target = (IInitializable)Provide(b, typeof(IInitializable));
                if (!initialized.Add(target)) continue;
                try { target.Initialize(); }
                catch (Exception e) { throw new ZenjectException("Error occurred while initializing IInitializable with type '" + target.GetType() + "'", e); }
            }
        }
    }
}
