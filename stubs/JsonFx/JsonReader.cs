// Stand-in for the JsonFx.Json library (JsonFx.Json.JsonReader): the text is parsed by Newtonsoft.Json and the result is
// handed back in the shapes the game's callers cast to: an object becomes Dictionary<string, object>; an array becomes a
// typed array when its items share one type (string[], int[], Dictionary<string, object>[]...), else object[]; an empty
// one is string[0], which also passes the callers' object[] casts (most of the game's arrays are tag lists); a whole
// number becomes int when it fits, else long; any other number becomes double. Deserialize<T> fills typed targets
// (arrays, lists, dictionaries, plain classes by field/property name).
extern alias NJ;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using NJ::Newtonsoft.Json;
using NJ::Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	/// <summary>
	/// Only the static Deserialize calls exist in this stub; JsonFx's JsonReader can also be built
	/// over a string or a TextReader and read through its instance Deserialize methods.
	/// </summary>
	public class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			object result = Deserialize(value, typeof(T));
			return result == null ? default(T) : (T)result;
		}

		public static object Deserialize(string value)
		{
			return Deserialize(value, typeof(object));
		}

		public static object Deserialize(string value, Type type)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return null;
			}
			// Malformed text fails with Newtonsoft's JsonReaderException, and a value that does
			// not fit the target type fails with InvalidCastException. JsonFx reports both cases
			// with its own JsonDeserializationException.
			return JsonTypeCoercion.ToType(Parse(value), type);
		}

		internal static JToken Parse(string value)
		{
			using (JsonTextReader reader = new JsonTextReader(new StringReader(value)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				JToken token = JToken.ReadFrom(reader);
				while (reader.Read())
				{
					if (reader.TokenType != JsonToken.Comment)
					{
						throw new JsonReaderException("Unexpected text after the JSON value at position " + reader.LinePosition + ".");
					}
				}
				return token;
			}
		}
	}

	/// <summary>
	/// Marks a field or property that JsonWriter leaves out and JsonReader does not fill.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class JsonIgnoreAttribute : Attribute
	{
	}

	internal static class JsonTypeCoercion
	{
		internal static bool IsIgnored(MemberInfo member)
		{
			return member.IsDefined(typeof(JsonIgnoreAttribute), true);
		}

		/// <summary>
		/// The untyped form: Dictionary<string, object>, typed or object[] arrays, int/long/double, string, bool, null.
		/// </summary>
		internal static object ToUntyped(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						dict[property.Name] = ToUntyped(property.Value);
					}
					return dict;
				case JTokenType.Array:
					JArray array = (JArray)token;
					object[] items = new object[array.Count];
					for (int i = 0; i < items.Length; i++)
					{
						items[i] = ToUntyped(array[i]);
					}
					return ToTypedArray(items);
				case JTokenType.Integer:
					return Number(((JValue)token).Value);
				case JTokenType.Float:
					return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
				case JTokenType.Boolean:
					return (bool)((JValue)token).Value;
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				case JTokenType.String:
					return (string)((JValue)token).Value;
				default:
					JValue other = token as JValue;
					return other != null && other.Value != null ? Convert.ToString(other.Value, CultureInfo.InvariantCulture) : null;
			}
		}

		static object Number(object value)
		{
			if (value is long)
			{
				long l = (long)value;
				if (l >= int.MinValue && l <= int.MaxValue)
				{
					return (int)l;
				}
				return l;
			}
			if (value is int)
			{
				return value;
			}
			// Beyond the range of long.
			return Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Items of one type give an array of that type (nulls allowed among reference types); whole numbers mixed with
		/// wider numbers give long[] or double[]; no items give string[0]; anything else gives object[].
		/// </summary>
		static object ToTypedArray(object[] items)
		{
			if (items.Length == 0)
			{
				return new string[0];
			}
			Type common = null;
			bool hasNull = false;
			foreach (object item in items)
			{
				if (item == null)
				{
					hasNull = true;
					continue;
				}
				Type t = item.GetType();
				if (common == null || common == t)
				{
					common = t;
				}
				else if (IsNumber(common) && IsNumber(t))
				{
					common = Wider(common, t);
				}
				else
				{
					return items;
				}
			}
			if (common == null || common == typeof(object) || (hasNull && common.IsValueType))
			{
				return items;
			}
			Array typed = Array.CreateInstance(common, items.Length);
			for (int i = 0; i < items.Length; i++)
			{
				object item = items[i];
				if (item != null && item.GetType() != common)
				{
					item = Convert.ChangeType(item, common, CultureInfo.InvariantCulture);
				}
				typed.SetValue(item, i);
			}
			return typed;
		}

		static bool IsNumber(Type t)
		{
			return t == typeof(int) || t == typeof(long) || t == typeof(double);
		}

		static Type Wider(Type a, Type b)
		{
			if (a == typeof(double) || b == typeof(double))
			{
				return typeof(double);
			}
			return typeof(long);
		}

		internal static object ToType(JToken token, Type type)
		{
			if (type == typeof(object))
			{
				return ToUntyped(token);
			}

			if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
			{
				return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
			}

			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
			{
				return ToType(token, underlying);
			}

			if (type == typeof(string))
			{
				if (token.Type == JTokenType.String)
				{
					return (string)((JValue)token).Value;
				}
				return token.ToString(Formatting.None);
			}

			if (token is JValue)
			{
				return ToScalar((JValue)token, type);
			}

			if (type.IsArray)
			{
				Type element = type.GetElementType();
				JArray array = AsArray(token, type);
				Array result = Array.CreateInstance(element, array.Count);
				for (int i = 0; i < array.Count; i++)
				{
					result.SetValue(ToType(array[i], element), i);
				}
				return result;
			}

			Type[] dictionaryArgs = GenericArguments(type, typeof(IDictionary<,>));
			if (dictionaryArgs != null)
			{
				JObject obj = AsObject(token, type);
				Type concrete = type.IsInterface || type.IsAbstract ? typeof(Dictionary<,>).MakeGenericType(dictionaryArgs) : type;
				IDictionary result = (IDictionary)Activator.CreateInstance(concrete);
				foreach (JProperty property in obj.Properties())
				{
					result[ToKey(property.Name, dictionaryArgs[0])] = ToType(property.Value, dictionaryArgs[1]);
				}
				return result;
			}

			if (typeof(IDictionary).IsAssignableFrom(type) || (type.IsInterface && type.IsAssignableFrom(typeof(Dictionary<string, object>))))
			{
				AsObject(token, type);
				object untyped = ToUntyped(token);
				if (type.IsInstanceOfType(untyped))
				{
					return untyped;
				}
				IDictionary result = (IDictionary)Activator.CreateInstance(type);
				foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)untyped)
				{
					result[pair.Key] = pair.Value;
				}
				return result;
			}

			Type[] enumerableArgs = GenericArguments(type, typeof(IEnumerable<>));
			if (enumerableArgs != null)
			{
				JArray array = AsArray(token, type);
				Type element = enumerableArgs[0];
				Type concrete = type.IsInterface || type.IsAbstract ? typeof(List<>).MakeGenericType(element) : type;
				object result = Activator.CreateInstance(concrete);
				MethodInfo add = concrete.GetMethod("Add", new Type[] { element });
				if (add == null)
				{
					throw new InvalidCastException("Cannot fill " + type + " from a JSON array.");
				}
				foreach (JToken item in array)
				{
					add.Invoke(result, new object[] { ToType(item, element) });
				}
				return result;
			}

			if (typeof(IEnumerable).IsAssignableFrom(type))
			{
				JArray array = AsArray(token, type);
				object[] items = new object[array.Count];
				for (int i = 0; i < items.Length; i++)
				{
					items[i] = ToUntyped(array[i]);
				}
				if (type.IsAssignableFrom(typeof(object[])))
				{
					return items;
				}
				if (type == typeof(ArrayList))
				{
					return new ArrayList(items);
				}
				throw new InvalidCastException("Cannot fill " + type + " from a JSON array.");
			}

			return ToObject(AsObject(token, type), type);
		}

		static object ToObject(JObject obj, Type type)
		{
			object result = Activator.CreateInstance(type, true);
			foreach (JProperty property in obj.Properties())
			{
				MemberInfo member = FindMember(type, property.Name);
				if (member == null)
				{
					continue;
				}
				FieldInfo field = member as FieldInfo;
				if (field != null)
				{
					field.SetValue(result, ToType(property.Value, field.FieldType));
				}
				else
				{
					PropertyInfo prop = (PropertyInfo)member;
					prop.SetValue(result, ToType(property.Value, prop.PropertyType), null);
				}
			}
			return result;
		}

		static MemberInfo FindMember(Type type, string name)
		{
			MemberInfo member = FindMember(type, name, BindingFlags.Public | BindingFlags.Instance);
			if (member == null)
			{
				member = FindMember(type, name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			}
			return member;
		}

		static MemberInfo FindMember(Type type, string name, BindingFlags flags)
		{
			FieldInfo field = type.GetField(name, flags);
			if (field != null && !field.IsInitOnly && !IsIgnored(field))
			{
				return field;
			}
			PropertyInfo prop = type.GetProperty(name, flags);
			if (prop != null && prop.CanWrite && prop.GetSetMethod() != null && prop.GetIndexParameters().Length == 0 && !IsIgnored(prop))
			{
				return prop;
			}
			return null;
		}

		static object ToScalar(JValue value, Type type)
		{
			object raw = value.Value;
			if (type.IsEnum)
			{
				string text = raw as string;
				if (text != null)
				{
					return Enum.Parse(type, text, true);
				}
				return Enum.ToObject(type, Convert.ToInt64(raw, CultureInfo.InvariantCulture));
			}
			if (type == typeof(DateTime))
			{
				return DateTime.Parse(Convert.ToString(raw, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
			if (type == typeof(Guid))
			{
				return new Guid(Convert.ToString(raw, CultureInfo.InvariantCulture));
			}
			if (type == typeof(TimeSpan))
			{
				return TimeSpan.Parse(Convert.ToString(raw, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			}
			if (type == typeof(bool) && raw is string)
			{
				return bool.Parse((string)raw);
			}
			if (type.IsInstanceOfType(raw))
			{
				return raw;
			}
			if (raw is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
			{
				return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
			}
			object untyped = ToUntyped(value);
			if (untyped != null && type.IsInstanceOfType(untyped))
			{
				return untyped;
			}
			throw new InvalidCastException("Cannot turn the JSON value " + value.ToString(Formatting.None) + " into " + type + ".");
		}

		static object ToKey(string key, Type type)
		{
			if (type == typeof(string) || type == typeof(object))
			{
				return key;
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, key, true);
			}
			return Convert.ChangeType(key, type, CultureInfo.InvariantCulture);
		}

		static JArray AsArray(JToken token, Type type)
		{
			JArray array = token as JArray;
			if (array == null)
			{
				throw new InvalidCastException("Expected a JSON array for " + type + " but found " + token.Type + ".");
			}
			return array;
		}

		static JObject AsObject(JToken token, Type type)
		{
			JObject obj = token as JObject;
			if (obj == null)
			{
				throw new InvalidCastException("Expected a JSON object for " + type + " but found " + token.Type + ".");
			}
			return obj;
		}

		static Type[] GenericArguments(Type type, Type openInterface)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == openInterface)
			{
				return type.GetGenericArguments();
			}
			foreach (Type face in type.GetInterfaces())
			{
				if (face.IsGenericType && face.GetGenericTypeDefinition() == openInterface)
				{
					return face.GetGenericArguments();
				}
			}
			return null;
		}
	}
}
