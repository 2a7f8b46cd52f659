using System;
using System.Text;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// This class implements serializing and deserializing that uses JsonFX, MiniJson Kyle, and Mini Json class. 
/// Use this instead of using the serializing/deserializing functions in the libraries directly.
/// 
/// Currently, calls execute in this order:
///     SERIALIZING:
///         JsonFX
///         MiniJsonKyle
///         MiniJson
/// 
///     DESERIALIZING:
///         JsonFX
///         JsonMiniKyle
///         MiniJson
/// 
/// MiniJson is used heavily throughout the codebase but has been prone to errors, so it's last here.
/// JsonFX works the best for generic types and complex objects, so it's used first.
/// </summary>
public static class JsonHelper
{
    /// <summary>
    /// Returns false for generic collections, object and string arrays, whose failures are
    /// expected.
    /// </summary>
    private static bool ShouldDebug(string a_TypeString)
    {
        // Types to not debug. Otherwise the console gets flooded with expected failing debug calls.
        if (a_TypeString.StartsWith("System.Collections.Generic"))
        {
            return false;
        }

        if (a_TypeString == "System.Object")
        {
            return false;
        }

        if (a_TypeString == "System.String[]")
        {
            return false;
        }
        return true;
    }

    #region Deserializing

    /// <summary>
    /// Deserializes the JSON string and converts it to an object of type T.
    /// </summary>
    public static T Deserialize<T>(string json)
    {
        // Try using JsonFX first
        try
        {
            return JsonReader.Deserialize<T>(json);
        }
        catch (Exception e)
        {
            Debug.LogError("Exception thrown while deserializing json string using JsonFX. Going to try using a different Json library...\nException: [" + e.Message + "]");
        }

        // Exception occured, use MiniJsonKyle
        try
        {
            // This one will return a Dictionary<string, object>
            return (T)MiniJSONKyle.Json.Deserialize(json);
        }
        catch (Exception e)
        {
            Debug.LogError("Exception thrown while deserializing json string using MiniJson Kyle. Going to try using a different Json library...\nException: [" + e.Message + "]");
        }

        // Exception occured, use MiniJson
        try
        {
            return (T)MiniJSON.jsonDecode(json);
        }
        catch (Exception e)
        {
            Debug.LogError("Exception thrown while deserializing json string using MiniJson. Giving up...\nException: [" + e.Message + "]");
        }

        return default(T);
    }
    #endregion

    #region Serializing
    /// <summary>
    /// Serializes the object into a JSON string.
    /// </summary>
    public static string Serialize(object obj, bool pretty = false)
    {
        // Try using JsonFX first
        try
        {
            // A failed pretty write falls through to the plain JsonFx writer before trying other
            // libraries.
            if (pretty)
            {
                // Not a huge fan of needing to create a new JsonWriter for each object,
                // but this keeps the behaviour of the existing function so existing code doesn't break.
                try
                {
                    var builder = new StringBuilder();
                    var settings = new JsonFx.Json.JsonWriterSettings { PrettyPrint = pretty };
                    var writer = new JsonFx.Json.JsonWriter(builder, settings);
                    writer.Write(obj);
                    return builder.ToString();
                }
                catch (Exception)
                {
                    Debug.LogError("Cannot prettify json, going to try serializing non-pretty");
                }
            }
            return JsonWriter.Serialize(obj);
        }
        catch (Exception e)
        {
            Debug.LogError("Exception thrown while serializing json string using JsonFX. Going to try a different Json library...\nException: [" + e.Message + "]");
        }
        // Exception occured, use MiniJsonKyle
        try
        {
            return MiniJSONKyle.Json.Serialize(obj);
        }
        catch (Exception e)
        {
            Debug.LogError("Exception thrown while serializing json string using MiniJson Kyle. Going to try using a different Json library...\nException: [" + e.Message + "]");
        }

        // Exception occured, use MiniJSON
        try
        {
            return MiniJSON.jsonEncode(obj);
        }
        catch (Exception e)
        {
            Debug.LogError("Exception thrown while serializing json string using MiniJson. Giving up...\nException: [" + e.Message + "]");
        }

        // Callers get an empty string, not null, when every serializer fails.
        return string.Empty;
    }
    #endregion
}
