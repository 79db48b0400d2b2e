// Part of the engine stand-in: which fields the engine serializes (public or [SerializeField], of a serializable type), and their copy on Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The serialized fields of a type and its bases, as the engine picks them.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly
                            && !f.IsNotSerialized && IsSerializable(f.FieldType)));
                }
                fields = list.ToArray();
                fieldCache[type] = fields;
            }
            return fields;
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (!t.IsGenericType && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
                    && (t.Attributes & TypeAttributes.Serializable) != 0);
        }

        /// <summary>The engine never leaves a serialized string, list, array or serializable class null on a component: each gets an empty one.</summary>
        internal static void FillDefaults(object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType)
                {
                    continue;
                }
                f.SetValue(target, EmptyValue(t));
            }
        }

        /// <summary>The empty value the engine puts in place of null: "", an empty list or array, a new serializable object.</summary>
        internal static object EmptyValue(Type t)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            object value = Activator.CreateInstance(t, true);
            if (!(value is IList))
            {
                FillDefaults(value);
            }
            return value;
        }

        /// <summary>Copies the serialized fields of one component onto its copy; references into the copied hierarchy point at the copies.</summary>
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case string _:
                    return value;
                case Events.UnityEvent unityEvent:
                    return unityEvent.Copy(map);
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map));
                    }
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            object result = type.IsValueType ? value : Activator.CreateInstance(type, true);
            CopyFields(value, result, map);
            return result;
        }
    }
}
