// Stand-in for Unidux's CloneUtil and StateUtil: a deep copy of the [Serializable] fields by reflection (in place of
// BinaryFormatter: [NonSerialized] fields come out default, engine objects and other non-serializable objects are
// shared), and the reset of every IsStateChanged in a state.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Unidux
{
    internal static class StateCloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static T DeepCopy<T>(T value)
        {
            return (T)Copy(value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        static object Copy(object value, Dictionary<object, object> copies)
        {
            if (value == null) return null;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is UnityEngine.Object || value is Delegate || value is Type)
                return value;
            if (!type.IsValueType)
            {
                if (copies.TryGetValue(value, out object done)) return done;
                if (!type.IsArray && (type.Attributes & TypeAttributes.Serializable) == 0) return value;
            }
            if (value is Array array)
            {
                if (array.Rank != 1) return array.Clone();
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                copies[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(Copy(array.GetValue(i), copies), i);
                return arrayCopy;
            }
            object copy = RuntimeHelpers.GetUninitializedObject(type);
            if (!type.IsValueType) copies[value] = copy;
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsNotSerialized) continue;
                    f.SetValue(copy, Copy(f.GetValue(value), copies));
                }
            return copy;
        }

        /// <summary>Clears IsStateChanged on the state and on every state element it holds.</summary>
        public static void ResetStateChanged(StateElement state)
        {
            Reset(state, new HashSet<object>(ReferenceEqualityComparer.Instance));
        }

        static void Reset(StateElement state, HashSet<object> seen)
        {
            if (!seen.Add(state)) return;
            state.SetStateChanged(false);
            for (Type t = state.GetType(); t != null && t != typeof(StateElement); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (f.GetValue(state) is StateElement element) Reset(element, seen);
        }
    }
}
