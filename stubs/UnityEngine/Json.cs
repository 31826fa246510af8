// Stand-in for Unity's JsonUtility: Unity's serialisation rules on top of Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldsResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,	// lists are replaced, not appended to
			NullValueHandling = NullValueHandling.Ignore,	// a null in the JSON keeps the field's initial value
		};

		// Unity builds the object with its constructor (keeping field initialisers), then fills the keys found.
		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default(T);
			if (json.TrimStart()[0] != '{') throw new ArgumentException("JSON must represent an object type.");
			object obj = Activator.CreateInstance(typeof(T), true);
			JsonConvert.PopulateObject(json, obj, settings);
			return (T)obj;
		}

		public static string ToJson(object obj)
		{
			return obj == null ? string.Empty : JsonConvert.SerializeObject(obj, settings);
		}

		// Public fields and [SerializeField] fields, base class first; no properties; only field types Unity serialises.
		class UnityFieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
				{
					List<MemberInfo> level = new List<MemberInfo>();
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && IsSerialisable(f.FieldType))
							level.Add(f);
					members.InsertRange(0, level);
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = property.Writable = true;
				property.ValueProvider = new NullAsEmpty(property.ValueProvider, property.PropertyType);
				return property;
			}

			static bool IsSerialisable(Type type)
			{
				if (type.IsArray) return type.GetArrayRank() == 1 && IsElement(type.GetElementType());
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(type.GetGenericArguments()[0]);
				return IsElement(type);
			}

			static bool IsElement(Type type)
			{
				if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
				if (type.IsArray || (type.Namespace ?? string.Empty).StartsWith("System")) return false;
				if (type.IsValueType && type.Namespace == "UnityEngine") return true;	// Vector3, Color...
				return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract;
			}
		}

		// Unity never writes null: a missing string is "", a missing array or list is [], a missing object has its defaults.
		class NullAsEmpty : IValueProvider
		{
			readonly IValueProvider inner;
			readonly Type type;

			public NullAsEmpty(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }

			public void SetValue(object target, object value) { inner.SetValue(target, value); }

			public object GetValue(object target)
			{
				object value = inner.GetValue(target);
				if (value != null || type.IsValueType) return value;
				if (type == typeof(string)) return string.Empty;
				if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
				return Activator.CreateInstance(type, true);
			}
		}
	}
}
