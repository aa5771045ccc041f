// Stand-in for Zenject's injection: Instantiate (constructor with extra args) and [Inject] fields, properties and methods,
// also non-public and in base classes. Components are created inactive and injected before their Awake.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    public partial class DiContainer
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, MemberInfo[]> injectables = new Dictionary<Type, MemberInfo[]>();

        public T Instantiate<T>() { return (T)Instantiate(typeof(T), null); }
        public T Instantiate<T>(IEnumerable<object> extraArgs) { return (T)Instantiate(typeof(T), extraArgs); }
        public object Instantiate(Type concreteType) { return Instantiate(concreteType, null); }
        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs)
        {
            return InstantiateCore(concreteType, extraArgs == null ? new List<object>() : extraArgs.ToList(), null);
        }

        public void Inject(object injectable) { Inject(injectable, null); }
        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            InjectMembers(injectable, extraArgs == null ? new List<object>() : extraArgs.ToList());
        }

        /// <summary>Creates the object, hands it to register (so circular field injection finds it), then injects its members.</summary>
        internal object InstantiateCore(Type type, List<object> args, Action<object> register)
        {
            if (type.IsAbstract || type.IsInterface)
                throw new ZenjectException("Cannot instantiate '" + type + "': it is abstract or an interface; bind it To a concrete type");
            object made;
            if (typeof(UnityEngine.Component).IsAssignableFrom(type))
            {
                var go = new UnityEngine.GameObject(type.Name);
                go.SetActive(false);
                if (KeepAcrossScenes) UnityEngine.Object.DontDestroyOnLoad(go);
                made = go.AddComponent(type);
                register?.Invoke(made);
                InjectMembers(made, args);
                go.SetActive(true);
                return made;
            }
            if (typeof(UnityEngine.ScriptableObject).IsAssignableFrom(type))
            {
                made = UnityEngine.ScriptableObject.CreateInstance(type);
            }
            else
            {
                ConstructorInfo ctor = ChooseConstructor(type);
                if (ctor == null) made = Activator.CreateInstance(type);
                else made = ctor.Invoke(ctor.GetParameters().Select(p => Argument(p, args)).ToArray());
            }
            register?.Invoke(made);
            InjectMembers(made, args);
            return made;
        }

        static ConstructorInfo ChooseConstructor(Type type)
        {
            ConstructorInfo[] ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (ctors.Length == 0) return null;
            return ctors.FirstOrDefault(c => c.GetCustomAttribute<InjectAttribute>() != null)
                ?? ctors.OrderBy(c => c.IsPublic ? 0 : 1).ThenBy(c => c.GetParameters().Length).First();
        }

        object Argument(ParameterInfo p, List<object> args)
        {
            if (TakeArg(args, p.ParameterType, out object given)) return given;
            var attr = p.GetCustomAttribute<InjectAttribute>();
            bool optional = (attr != null && attr.Optional) || p.IsOptional;
            object value = ResolveFor(p.ParameterType, attr?.Id, optional, out bool found);
            if (found) return value;
            return p.HasDefaultValue ? p.DefaultValue : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null);
        }

        static bool TakeArg(List<object> args, Type type, out object value)
        {
            int i = args.FindIndex(a => a != null && type.IsInstanceOfType(a));
            value = i >= 0 ? args[i] : null;
            if (i >= 0) args.RemoveAt(i);
            return i >= 0;
        }

        internal void InjectMembers(object target, List<object> args)
        {
            foreach (MemberInfo m in Injectables(target.GetType()))
            {
                var attr = m.GetCustomAttribute<InjectAttribute>();
                if (m is FieldInfo f)
                {
                    if (TakeArg(args, f.FieldType, out object given)) { f.SetValue(target, given); continue; }
                    object value = ResolveFor(f.FieldType, attr.Id, attr.Optional, out bool found);
                    if (found) f.SetValue(target, value);
                }
                else if (m is PropertyInfo p)
                {
                    if (TakeArg(args, p.PropertyType, out object given)) { p.SetValue(target, given); continue; }
                    object value = ResolveFor(p.PropertyType, attr.Id, attr.Optional, out bool found);
                    if (found) p.SetValue(target, value);
                }
                else if (m is MethodInfo method)
                {
                    object[] values = method.GetParameters().Select(x => Argument(x, args)).ToArray();
                    try { method.Invoke(target, values); }
                    catch (TargetInvocationException e) { throw new ZenjectException("Error in [Inject] method " + target.GetType().Name + "." + method.Name, e.InnerException ?? e); }
                }
            }
        }

        /// <summary>The [Inject] members of a type, base classes first; fields and properties before methods.</summary>
        static MemberInfo[] Injectables(Type type)
        {
            lock (injectables)
            {
                if (injectables.TryGetValue(type, out MemberInfo[] found)) return found;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
                var fields = new List<MemberInfo>();
                var methods = new List<MemberInfo>();
                foreach (Type t in chain)
                {
                    fields.AddRange(t.GetFields(Members).Where(x => x.IsDefined(typeof(InjectAttribute), false)));
                    fields.AddRange(t.GetProperties(Members).Where(x => x.IsDefined(typeof(InjectAttribute), false) && x.CanWrite));
                    methods.AddRange(t.GetMethods(Members).Where(x => x.IsDefined(typeof(InjectAttribute), false) && !x.IsGenericMethodDefinition));
                }
                found = fields.Concat(methods).ToArray();
                injectables[type] = found;
                return found;
            }
        }
    }
}
