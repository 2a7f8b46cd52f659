// Stand-in for the old single-class MiniJSON library (MiniJSON.jsonDecode / jsonEncode), a fallback of src/JsonHelper.cs:
// Newtonsoft.Json parses the text; as in that library an object comes back as Hashtable, an array as ArrayList and every
// number as double, and null is returned when the text is not JSON or a value cannot be written.
extern alias NJ;

using System;
using System.Collections;
using System.Globalization;
using System.Text;
using NJ::Newtonsoft.Json;
using NJ::Newtonsoft.Json.Linq;

public class MiniJSON
{
	public static object jsonDecode(string json)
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

	public static string jsonEncode(object json)
	{
		StringBuilder builder = new StringBuilder();
		return Encode(json, builder, 0) ? builder.ToString() : null;
	}

	static object Decode(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				Hashtable table = new Hashtable();
				foreach (JProperty property in ((JObject)token).Properties())
				{
					table[property.Name] = Decode(property.Value);
				}
				return table;
			case JTokenType.Array:
				ArrayList list = new ArrayList();
				foreach (JToken item in (JArray)token)
				{
					list.Add(Decode(item));
				}
				return list;
			case JTokenType.Integer:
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

	static bool Encode(object value, StringBuilder builder, int depth)
	{
		if (depth > 64)
		{
			return false;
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
				if (!Encode(entry.Value, builder, depth + 1))
				{
					return false;
				}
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
				if (!Encode(item, builder, depth + 1))
				{
					return false;
				}
			}
			builder.Append(']');
		}
		else if (value.GetType().IsPrimitive || value is decimal)
		{
			double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			if (double.IsNaN(number) || double.IsInfinity(number))
			{
				return false;
			}
			builder.Append(number.ToString("R", CultureInfo.InvariantCulture));
		}
		else
		{
			return false;
		}
		return true;
	}
}
