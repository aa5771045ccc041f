// Stand-in for Zenject's factories (the pre-6 API): IFactory<...>, Factory<...> (PlaceholderFactory's old name) and BindFactory(...).FromFactory<T>().
using System;

namespace Zenject
{
    public interface IFactory { }
    public interface IFactory<TValue> : IFactory { TValue Create(); }
    public interface IFactory<TParam1, TValue> : IFactory { TValue Create(TParam1 param); }
    public interface IFactory<TParam1, TParam2, TValue> : IFactory { TValue Create(TParam1 param1, TParam2 param2); }

    /// <summary>A bound factory: Create runs what its BindFactory binding makes (the custom factory, or the value instantiated with injection).</summary>
    public abstract class FactoryBase : IFactory
    {
        internal Func<object[], object> Maker;

        protected object CreateInternal(params object[] args)
        {
            if (Maker == null) throw new ZenjectException(GetType().Name + " was not bound with BindFactory, so it cannot Create");
            return Maker(args);
        }
    }

    public class Factory<TValue> : FactoryBase, IFactory<TValue>
    {
        public virtual TValue Create() { return (TValue)CreateInternal(); }
    }

    public class Factory<TParam1, TValue> : FactoryBase, IFactory<TParam1, TValue>
    {
        public virtual TValue Create(TParam1 param) { return (TValue)CreateInternal(param); }
    }

    public class Factory<TParam1, TParam2, TValue> : FactoryBase, IFactory<TParam1, TParam2, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2) { return (TValue)CreateInternal(param1, param2); }
    }

    /// <summary>FromFactory: one custom factory per binding, instantiated (and injected) in the binding's container on first Create.</summary>
    public class FactoryToChoiceBinder<TValue, TFactory>
    {
        readonly Binding Binding;
        internal FactoryToChoiceBinder(Binding binding) { Binding = binding; }

        public void FromFactory<TCustom>() where TCustom : IFactory<TValue>
        {
            Func<TCustom> custom = Custom<TCustom>(Binding);
            Binding.FactoryMaker = args => custom().Create();
        }

        internal static Func<T> Custom<T>(Binding binding)
        {
            T made = default(T);
            bool ready = false;
            return () =>
            {
                if (!ready) { made = binding.Container.Instantiate<T>(); ready = true; }
                return made;
            };
        }
    }

    public class FactoryToChoiceBinder<TParam1, TValue, TFactory>
    {
        readonly Binding Binding;
        internal FactoryToChoiceBinder(Binding binding) { Binding = binding; }

        public void FromFactory<TCustom>() where TCustom : IFactory<TParam1, TValue>
        {
            Func<TCustom> custom = FactoryToChoiceBinder<TValue, TFactory>.Custom<TCustom>(Binding);
            Binding.FactoryMaker = args => custom().Create((TParam1)args[0]);
        }
    }

    public class FactoryToChoiceBinder<TParam1, TParam2, TValue, TFactory>
    {
        readonly Binding Binding;
        internal FactoryToChoiceBinder(Binding binding) { Binding = binding; }

        public void FromFactory<TCustom>() where TCustom : IFactory<TParam1, TParam2, TValue>
        {
            Func<TCustom> custom = FactoryToChoiceBinder<TValue, TFactory>.Custom<TCustom>(Binding);
            Binding.FactoryMaker = args => custom().Create((TParam1)args[0], (TParam2)args[1]);
        }
    }
}
