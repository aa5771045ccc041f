// Stand-in for Zenject's fluent binders: WithId, To/ToSelf, FromInstance, AsSingle/AsTransient/AsCached, NonLazy.
using System;

namespace Zenject
{
    public class NonLazyBinder
    {
        internal readonly Binding Binding;
        internal NonLazyBinder(Binding binding) { Binding = binding; }

        public void NonLazy() { Binding.NonLazy = true; }
    }

    public class ScopeBinder : NonLazyBinder
    {
        internal ScopeBinder(Binding binding) : base(binding) { }

        public NonLazyBinder AsSingle() { Binding.Scope = BindScope.Single; return this; }
        public NonLazyBinder AsTransient() { Binding.Scope = BindScope.Transient; return this; }
        public NonLazyBinder AsCached() { Binding.Scope = BindScope.Cached; return this; }
    }

    public class IdScopeBinder : ScopeBinder
    {
        internal IdScopeBinder(Binding binding) : base(binding) { }

        public ScopeBinder WithId(object identifier) { Binding.Id = identifier; return this; }
    }

    public class FromBinder : ScopeBinder
    {
        internal FromBinder(Binding binding) : base(binding) { }

        public ScopeBinder FromInstance(object instance)
        {
            Binding.HasInstance = true;
            Binding.Instance = instance;
            return this;
        }
    }

    public class ConcreteBinder<TContract> : FromBinder
    {
        internal ConcreteBinder(Binding binding) : base(binding) { }

        public FromBinder ToSelf() { Binding.Concrete = null; return this; }
        public FromBinder To<TConcrete>() where TConcrete : TContract { return To(typeof(TConcrete)); }
        public FromBinder To(Type concreteType) { Binding.Concrete = concreteType; return this; }
    }

    public class ConcreteIdBinder<TContract> : ConcreteBinder<TContract>
    {
        internal ConcreteIdBinder(Binding binding) : base(binding) { }

        public ConcreteBinder<TContract> WithId(object identifier) { Binding.Id = identifier; return this; }
    }
}
