// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass / AndroidJavaProxy: calls go by Java class name to the C# stand-ins
// of the Java classes (AndroidStandIn.JavaClasses); an unknown class or method is logged and answers the default value.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using AndroidStandIn;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>The Java class name, its C# stand-in type (null when unknown) and the stand-in instance (null for a class).</summary>
        protected readonly string className;
        internal readonly Type StandIn;
        internal readonly object Target;

        public AndroidJavaObject(string className, params object[] args)
            : this(className, JavaClasses.Find(className), null)
        {
            if (StandIn != null) Target = Construct(args);
        }

        internal AndroidJavaObject(string className, Type standIn, object target, bool quiet = false)
        {
            this.className = className;
            StandIn = standIn;
            Target = target;
            if (standIn == null && !quiet) Debug.LogWarning("Android: no stand-in for Java class " + className);
        }

        public void Dispose() { }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args, false); }
        public T Call<T>(string methodName, params object[] args) { return Convert<T>(Invoke(methodName, args, false)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args, true); }
        public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(Invoke(methodName, args, true)); }

        public T Get<T>(string fieldName) { return Convert<T>(Field(fieldName, false)); }
        public T GetStatic<T>(string fieldName) { return Convert<T>(Field(fieldName, true)); }

        object Construct(object[] args)
        {
            args = Unwrap(args);
            ConstructorInfo ctor = StandIn.GetConstructors().FirstOrDefault(c => Fits(c.GetParameters(), args));
            if (ctor == null)
            {
                Debug.LogWarning("Android: no constructor " + className + "(" + args.Length + " arguments)");
                return null;
            }
            return ctor.Invoke(args);
        }

        object Invoke(string methodName, object[] args, bool isStatic)
        {
            if (StandIn == null) return null;
            args = Unwrap(args ?? new object[0]);
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            MethodInfo method = StandIn.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && Fits(m.GetParameters(), args));
            if (method == null || (!isStatic && Target == null))
            {
                Debug.LogWarning("Android: " + className + "." + methodName + " with " + args.Length + " arguments is not stood in; default returned");
                return null;
            }
            try
            {
                return method.Invoke(isStatic ? null : Target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                return null;
            }
        }

        object Field(string name, bool isStatic)
        {
            if (StandIn == null) return null;
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            object owner = isStatic ? null : Target;
            FieldInfo f = StandIn.GetField(name, flags);
            PropertyInfo p = f == null ? StandIn.GetProperty(name, flags) : null;
            if ((f == null && p == null) || (!isStatic && Target == null))
            {
                Debug.LogWarning("Android: field " + className + "." + name + " is not stood in; default returned");
                return null;
            }
            return f != null ? f.GetValue(owner) : p.GetValue(owner);
        }

        static object[] Unwrap(object[] args)
        {
            return args.Select(a => a is AndroidJavaObject o && !(a is AndroidJavaClass) ? o.Target : a).ToArray();
        }

        static bool Fits(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length) return false;
            for (int i = 0; i < args.Length; i++)
            {
                Type t = parameters[i].ParameterType;
                if (args[i] == null ? t.IsValueType : !t.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }

        static T Convert<T>(object result)
        {
            if (result == null) return default(T);
            if (result is T same) return same;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(JavaClasses.NameOf(result.GetType()), result.GetType(), result);
            return (T)System.Convert.ChangeType(result, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, JavaClasses.Find(className), null) { }
        internal AndroidJavaClass(string className, bool quiet) : base(className, JavaClasses.Find(className), null, quiet) { }
    }

    /// <summary>A C# object handed to Java as an implementation of a Java interface; Java calls its methods by name through Invoke.</summary>
    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = new AndroidJavaClass(javaInterface, true);
        }

        public AndroidJavaProxy(AndroidJavaClass javaInterface)
        {
            this.javaInterface = javaInterface;
        }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            MethodInfo method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                Debug.LogWarning("Android: proxy " + GetType().Name + " has no method " + methodName);
                return null;
            }
            try
            {
                method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }
    }
}
