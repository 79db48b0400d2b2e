// Stand-in for UnityEngine.JsonUtility: writes and reads the serialized fields (public or [SerializeField]) as the engine does,
// enums as numbers, a null string or list as empty; handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Hands both directions to Newtonsoft.Json with a contract that offers only the fields
    /// SerializedFields.Fields picks, minus any typed as an engine Object. When writing, a null
    /// reference-type value becomes SerializedFields.EmptyValue of its type; reading sets values
    /// unchanged.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return SerializedFields.Fields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                property.ValueProvider = new EmptyForNull(property.ValueProvider, property.PropertyType);
                return property;
            }
        }

        /// <summary>The engine writes a null string, list or serializable class as an empty one.</summary>
        class EmptyForNull : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;

            public EmptyForNull(IValueProvider inner, Type type)
            {
                this.inner = inner;
                this.type = type;
            }

            public object GetValue(object target)
            {
                object value = inner.GetValue(target);
                return value != null || type.IsValueType ? value : SerializedFields.EmptyValue(type);
            }

            public void SetValue(object target, object value)
            {
                inner.SetValue(target, value);
            }
        }
    }
}
