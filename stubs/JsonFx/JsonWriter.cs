// Stand-in for the JsonFx.Json library (JsonFx.Json.JsonWriter, JsonWriterSettings): writes dictionaries, lists, arrays,
// numbers, strings, enums (by name) and plain objects (public fields and properties, [JsonIgnore] ones left out; engine
// value types such as Vector3 or Color by their fields) as JSON text, optionally indented with tabs.
extern alias NJ;

using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using NJ::Newtonsoft.Json;

namespace JsonFx.Json
{
	/// <summary>
	/// Only PrettyPrint is kept in this stub; JsonFx's JsonWriterSettings also carries settings
	/// such as Tab, NewLine and MaxDepth. Here the indent is always one tab per level and the line
	/// break is always "\n".
	/// </summary>
	public class JsonWriterSettings
	{
		public bool PrettyPrint { get; set; }
	}

	public class JsonWriter
	{
		/// <summary>
		/// The depth limit is fixed in this stub, whereas JsonFx takes it from
		/// JsonWriterSettings.MaxDepth.
		/// </summary>
		const int MaxDepth = 64;

		readonly StringBuilder m_Output;
		readonly JsonWriterSettings m_Settings;

		/// <summary>
		/// Only StringBuilder targets are accepted here; JsonFx's JsonWriter can also write to a
		/// TextWriter or a Stream.
		/// </summary>
		public JsonWriter(StringBuilder output) : this(output, new JsonWriterSettings())
		{
		}

		public JsonWriter(StringBuilder output, JsonWriterSettings settings)
		{
			m_Output = output;
			m_Settings = settings ?? new JsonWriterSettings();
		}

		public static string Serialize(object value)
		{
			StringBuilder output = new StringBuilder();
			new JsonWriter(output).Write(value);
			return output.ToString();
		}

		public void Write(object value)
		{
			// Written to a scratch buffer first, so a failure leaves the caller's builder untouched.
			StringBuilder scratch = new StringBuilder();
			WriteValue(scratch, value, 0);
			m_Output.Append(scratch.ToString());
		}

		void WriteValue(StringBuilder sb, object value, int depth)
		{
			if (depth > MaxDepth)
			{
				throw new JsonSerializationException("The object graph is too deep (or refers back to itself) to write as JSON.");
			}

			if (value == null || value is DBNull)
			{
				sb.Append("null");
				return;
			}

			string text = value as string;
			if (text != null)
			{
				sb.Append(JsonConvert.ToString(text));
				return;
			}

			Type type = value.GetType();

			if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
				return;
			}
			if (value is char)
			{
				sb.Append(JsonConvert.ToString(value.ToString()));
				return;
			}
			if (type.IsEnum)
			{
				sb.Append(JsonConvert.ToString(value.ToString()));
				return;
			}
			if (value is float || value is double)
			{
				double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				if (double.IsNaN(d) || double.IsInfinity(d))
				{
					sb.Append("null");
				}
				else if (value is float)
				{
					sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
				}
				else
				{
					sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
				}
				return;
			}
			if (type.IsPrimitive || value is decimal)
			{
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
				return;
			}
			if (value is DateTime)
			{
				sb.Append(JsonConvert.ToString(((DateTime)value).ToString("o", CultureInfo.InvariantCulture)));
				return;
			}
			if (value is DateTimeOffset || value is Guid || value is TimeSpan || value is Uri || value is Version)
			{
				sb.Append(JsonConvert.ToString(Convert.ToString(value, CultureInfo.InvariantCulture)));
				return;
			}

			IDictionary dictionary = value as IDictionary;
			if (dictionary != null)
			{
				bool first = true;
				sb.Append('{');
				foreach (DictionaryEntry entry in dictionary)
				{
					WriteSeparator(sb, ref first, depth + 1);
					sb.Append(JsonConvert.ToString(Convert.ToString(entry.Key, CultureInfo.InvariantCulture)));
					sb.Append(m_Settings.PrettyPrint ? ": " : ":");
					WriteValue(sb, entry.Value, depth + 1);
				}
				WriteClose(sb, first, depth, '}');
				return;
			}

			IEnumerable list = value as IEnumerable;
			if (list != null)
			{
				bool first = true;
				sb.Append('[');
				foreach (object item in list)
				{
					WriteSeparator(sb, ref first, depth + 1);
					WriteValue(sb, item, depth + 1);
				}
				WriteClose(sb, first, depth, ']');
				return;
			}

			WriteObject(sb, value, type, depth);
		}

		void WriteObject(StringBuilder sb, object value, Type type, int depth)
		{
			// The engine's value types (Vector3, Color, Quaternion...) carry derived properties (normalized, magnitude...):
			// only their fields are written.
			bool fieldsOnly = type.IsValueType && type.Namespace == "UnityEngine";

			bool first = true;
			sb.Append('{');
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (JsonTypeCoercion.IsIgnored(field))
				{
					continue;
				}
				WriteMember(sb, ref first, field.Name, field.GetValue(value), depth);
			}
			if (!fieldsOnly)
			{
				foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					if (!prop.CanRead || prop.GetGetMethod() == null || prop.GetIndexParameters().Length > 0 || JsonTypeCoercion.IsIgnored(prop))
					{
						continue;
					}
					WriteMember(sb, ref first, prop.Name, prop.GetValue(value, null), depth);
				}
			}
			WriteClose(sb, first, depth, '}');
		}

		void WriteMember(StringBuilder sb, ref bool first, string name, object memberValue, int depth)
		{
			WriteSeparator(sb, ref first, depth + 1);
			sb.Append(JsonConvert.ToString(name));
			sb.Append(m_Settings.PrettyPrint ? ": " : ":");
			WriteValue(sb, memberValue, depth + 1);
		}

		void WriteSeparator(StringBuilder sb, ref bool first, int depth)
		{
			if (!first)
			{
				sb.Append(',');
			}
			first = false;
			if (m_Settings.PrettyPrint)
			{
				sb.Append('\n');
				sb.Append('\t', depth);
			}
		}

		void WriteClose(StringBuilder sb, bool empty, int depth, char close)
		{
			if (m_Settings.PrettyPrint && !empty)
			{
				sb.Append('\n');
				sb.Append('\t', depth);
			}
			sb.Append(close);
		}
	}
}
