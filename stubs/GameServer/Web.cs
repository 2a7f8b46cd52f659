// Stand-in for the game's web server: reading requests and writing answers the way src/JALVIBEXServerManager.cs expects
// (a JSON body; the status also in the `Status` and `X-Original-Status-Code` headers, and sent as 200 when the request
// asks for it with X-Enforce-Status-Code-200; an `errors` key means failure).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;

namespace GameServer
{
	public struct Result
	{
		public int Status;
		public JsonNode Body;

		public Result(int a_Status, JsonNode a_Body)
		{
			Status = a_Status;
			Body = a_Body;
		}
	}

	// One request as a handler sees it: the JSON body (or the form of an upload) and the signed-in user.
	public class Request
	{
		public HttpContext Context;
		public JsonObject Body;
		public IFormCollection Form;
		public User User;

		public int RouteInt(string a_Name)
		{
			object value = Context.Request.RouteValues[a_Name];
			return value == null ? 0 : int.Parse(value.ToString(), CultureInfo.InvariantCulture);
		}

		public string Query(string a_Name)
		{
			string value = Context.Request.Query[a_Name];
			return value;
		}
	}

	public static class Web
	{
		static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static Result Ok(JsonNode a_Body)
		{
			return new Result(200, a_Body);
		}

		public static Result Created(JsonNode a_Body)
		{
			return new Result(201, a_Body);
		}

		public static Result Fail(int a_Status, params string[] a_Messages)
		{
			return new Result(a_Status, Errors(a_Messages));
		}

		public static Result Fail(int a_Status, Dictionary<string, string> a_FieldErrors)
		{
			JsonObject errors = new JsonObject();
			foreach (KeyValuePair<string, string> e in a_FieldErrors)
			{
				errors[e.Key] = e.Value;
			}
			return new Result(a_Status, new JsonObject { ["errors"] = errors });
		}

		public static JsonObject Errors(params string[] a_Messages)
		{
			JsonArray list = new JsonArray();
			foreach (string m in a_Messages)
			{
				list.Add(m);
			}
			return new JsonObject { ["errors"] = list };
		}

		public static async Task Reply(HttpContext a_Ctx, Result a_Result)
		{
			HttpResponse response = a_Ctx.Response;
			string reason = ReasonPhrases.GetReasonPhrase(a_Result.Status);
			bool enforce200 = string.Equals(a_Ctx.Request.Headers["X-Enforce-Status-Code-200"], "true", StringComparison.OrdinalIgnoreCase);
			response.StatusCode = enforce200 ? 200 : a_Result.Status;
			response.Headers["Status"] = a_Result.Status + " " + reason;
			response.Headers["X-Original-Status-Code"] = a_Result.Status.ToString(CultureInfo.InvariantCulture);
			response.ContentType = "application/json; charset=utf-8";
			string text = a_Result.Body == null ? string.Empty : a_Result.Body.ToJsonString(s_Options);
			await response.WriteAsync(text, Encoding.UTF8);
		}

		// The JSON body as an object: an empty body is an empty object; anything that is not a JSON object is null.
		public static async Task<JsonObject> ReadJson(HttpContext a_Ctx)
		{
			string text;
			using (StreamReader reader = new StreamReader(a_Ctx.Request.Body, Encoding.UTF8))
			{
				text = await reader.ReadToEndAsync();
			}
			if (string.IsNullOrWhiteSpace(text))
			{
				return new JsonObject();
			}
			try
			{
				return JsonNode.Parse(text) as JsonObject;
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Iso(DateTime a_Time)
		{
			return a_Time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
		}

		public static string Iso(DateTime? a_Time)
		{
			return a_Time.HasValue ? Iso(a_Time.Value) : null;
		}

		public static JsonObject Obj(JsonObject a_Parent, string a_Key)
		{
			return a_Parent == null ? null : a_Parent[a_Key] as JsonObject;
		}

		public static bool Has(JsonObject a_Obj, string a_Key)
		{
			return a_Obj != null && a_Obj.ContainsKey(a_Key);
		}

		// A value as text: strings as they are, numbers and booleans as written; null when absent or null.
		public static string Str(JsonObject a_Obj, string a_Key)
		{
			if (a_Obj == null)
			{
				return null;
			}
			JsonNode node;
			if (!a_Obj.TryGetPropertyValue(a_Key, out node) || node == null)
			{
				return null;
			}
			JsonValue value = node as JsonValue;
			if (value == null)
			{
				return node.ToJsonString();
			}
			string s;
			if (value.TryGetValue(out s))
			{
				return s;
			}
			return value.ToJsonString();
		}

		public static bool TryInt(string a_Text, out int a_Value)
		{
			a_Value = 0;
			if (a_Text == null)
			{
				return false;
			}
			if (int.TryParse(a_Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out a_Value))
			{
				return true;
			}
			double d;
			if (TryDouble(a_Text, out d) && d >= int.MinValue && d <= int.MaxValue)
			{
				a_Value = (int)Math.Round(d);
				return true;
			}
			return false;
		}

		public static bool TryDouble(string a_Text, out double a_Value)
		{
			a_Value = 0;
			if (a_Text == null)
			{
				return false;
			}
			string t = a_Text.Trim();
			return double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out a_Value)
				|| double.TryParse(t.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out a_Value);
		}

		public static bool TryBool(string a_Text, out bool a_Value)
		{
			a_Value = false;
			if (a_Text == null)
			{
				return false;
			}
			string t = a_Text.Trim().ToLowerInvariant();
			if (t == "true" || t == "1")
			{
				a_Value = true;
				return true;
			}
			return t == "false" || t == "0";
		}

		// A number written as an integer when it is whole (the game reads most of them as int).
		public static JsonNode Num(double a_Value)
		{
			if (a_Value == Math.Floor(a_Value) && Math.Abs(a_Value) < int.MaxValue)
			{
				return JsonValue.Create((int)a_Value);
			}
			return JsonValue.Create(a_Value);
		}
	}
}
