// Stand-in for the MiniJSON library in its namespaced form (MiniJSONKyle.Json.Deserialize / Serialize), a fallback of
// src/JsonHelper.cs: Newtonsoft.Json parses the text; an object comes back as Dictionary<string, object>, an array as
// List<object>, a whole number as long and any other number as double; null is returned when the text is not JSON.
extern alias NJ;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using NJ::Newtonsoft.Json;
using NJ::Newtonsoft.Json.Linq;

namespace MiniJSONKyle
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				return Decode(JsonFx.Json.JsonReader.Parse(json));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder builder = new StringBuilder();
			Encode(obj, builder, 0);
			return builder.ToString();
		}

		static object Decode(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						dict[property.Name] = Decode(property.Value);
					}
					return dict;
				case JTokenType.Array:
					List<object> list = new List<object>();
					foreach (JToken item in (JArray)token)
					{
						list.Add(Decode(item));
					}
					return list;
				case JTokenType.Integer:
					object whole = ((JValue)token).Value;
					if (whole is long || whole is int)
					{
						return Convert.ToInt64(whole, CultureInfo.InvariantCulture);
					}
					return Convert.ToDouble(whole, CultureInfo.InvariantCulture);
				case JTokenType.Float:
					return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
				case JTokenType.Boolean:
					return (bool)((JValue)token).Value;
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
			}
		}

		static void Encode(object value, StringBuilder builder, int depth)
		{
			// Nesting deeper than 64 levels throws here, while MiniJSON's Serialize has no depth
			// limit.
			if (depth > 64)
			{
				throw new InvalidOperationException("The object graph is too deep (or refers back to itself) to write as JSON.");
			}
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string || value is char)
			{
				builder.Append(JsonConvert.ToString(value.ToString()));
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				bool first = true;
				builder.Append('{');
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					if (!first)
					{
						builder.Append(',');
					}
					first = false;
					builder.Append(JsonConvert.ToString(Convert.ToString(entry.Key, CultureInfo.InvariantCulture)));
					builder.Append(':');
					Encode(entry.Value, builder, depth + 1);
				}
				builder.Append('}');
			}
			else if (value is IEnumerable)
			{
				bool first = true;
				builder.Append('[');
				foreach (object item in (IEnumerable)value)
				{
					if (!first)
					{
						builder.Append(',');
					}
					first = false;
					Encode(item, builder, depth + 1);
				}
				builder.Append(']');
			}
			else if (value is float)
			{
				builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double || value is decimal)
			{
				builder.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value.GetType().IsPrimitive)
			{
				builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else
			{
				// Anything else is written as its text.
				builder.Append(JsonConvert.ToString(Convert.ToString(value, CultureInfo.InvariantCulture)));
			}
		}
	}
}
