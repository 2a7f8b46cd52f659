/*
 * Sends every game call to the web API through one persistent singleton. Each public static method
 * builds a URL and a JSON or form body, and a BuildRequest overload wraps them in a Unity WWW with
 * a salted SHA-1 Security-Key header and an optional Auth-Token. ProcessServerRequest then starts
 * a coroutine on the singleton instance, which waits for the WWW, builds a ServerResponse with
 * ProcessServerResponse and the chosen deserializer, resends failed requests up to RetryCount and
 * calls the caller's callback once. SetUrlPrefix must run before any request, because every URL
 * starts with urlPrefix. Most endpoints check for a guest account first and either return null or
 * pass the call to JALVIBEXLocalSaveManager, so callers must accept a null request.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Globalization;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Persistent singleton whose instance is used only to run request coroutines, since the static
/// request methods cannot call StartCoroutine themselves. All request and response state lives in
/// static fields or in the ServerRequest and ServerResponse objects.
/// </summary>
public class JALVIBEXServerManager : MonoBehaviourSingletonPersistent<JALVIBEXServerManager> 
{
	/// <summary>
	/// When true, the three header-dump blocks (JSON request, form request, response) write every
	/// header name and value to the log, including Auth-Token and Security-Key.
	/// </summary>
	private static bool m_DebugLogHeaders = false;
	
	// GLOBAL VARIABLES
	public static string urlPrefix;
	
	/// <summary>
	/// Set only by SetUrlPrefix, from the same prefix with the scheme changed.
	/// </summary>
	private static string urlPrefixSecure;
	
	// These configuration options are used to modify the behavior of the class.
    private const string salt = "SECURITY_SALT_PLACEHOLDER"; // The salt added to the data before computing the hash.
    
    /// <summary>
    /// Shared by every GetSecurityKey call, so all keys come from one SHA1 instance. Start also
    /// creates it, but the getter below creates it on demand as well, so a key can be computed
    /// before Start has run.
    /// </summary>
    private static SHA1 m_HashAlgorithm;
    /// <summary>
    /// Lazy accessor for the shared hash object. The first read creates it, and later reads return
    /// the same instance.
    /// </summary>
    public static SHA1 HashAlgorithm 
    {
        get
        {
        	// A null check rather than a static initializer, so the object is built only when a
        	// key is first needed or when Start runs, whichever comes first.
        	if(m_HashAlgorithm == null)
        	{
        		m_HashAlgorithm = SHA1.Create();
        	}
        	
        	return m_HashAlgorithm;
        }
    }
    
    /// <summary>
    /// Wraps CurrentUser.instance. Most request methods read currentUser.Token from it without a
    /// null check, so a user object must exist before they run.
    /// </summary>
    public static CurrentUser currentUser
	{
		get
		{
			return CurrentUser.instance;
		}
	}
	   
    /// <summary>
    /// Requests currently between send and callback. ProcessRequestRoutine adds a request when it
    /// starts and removes it after the callback, and a retried request stays in the list the whole
    /// time because the same ServerRequest object is reused.
    /// </summary>
    private static List<ServerRequest> m_PendingServerRequests = new List<ServerRequest>();

    private const int digitizableId = 1;
    
    // GAMEPLAY DATA
    public enum GameStates
    {
    	/// <summary>
    	/// NOT_SET is also what DecipherFriendsList assigns when a friend's game_status is the
    	/// literal "not set". The other names are the strings SetProfileGameStatus(GameStates)
    	/// sends and Enum.Parse reads back.
    	/// </summary>
    	NOT_SET,
    	QUESTING,
    	GREENHAVEN,
    	MY_ROOM,
    	RUNNER,
    	MULTIPLAYER
	}

	#region UNITY FUNCTIONS
	// Use this for initialization
	void Start () 
	{
		// Creates the shared hash object if no key has been computed yet. If HashAlgorithm has
		// already been read, the existing object is kept.
		if(m_HashAlgorithm == null)
        {
        	m_HashAlgorithm = SHA1.Create();
        }
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	#endregion
	
	#region IS LOGGED IN
	/// <summary>
	/// Returns false both when there is no CurrentUser instance and when it reports it is not
	/// logged in. The null test comes first so isLoggedIn is never called on null.
	/// </summary>
	public static bool IsLoggedIn()
	{
		return (currentUser != null && currentUser.isLoggedIn());
	}
	#endregion
	
	#region SET URL PREFIX
	/// <summary>
	/// Must run before any request method, since every URL is built by appending a path to
	/// urlPrefix. A null argument throws at the Replace call.
	/// </summary>
	public static void SetUrlPrefix(string a_URL)
	{
		urlPrefix = a_URL;
		urlPrefixSecure = urlPrefix.Replace("http://", "https://");
	}
	#endregion
	
	#region BUILD SERVER COMMANDS & REQUESTS
	/// <summary>
	/// The GET, DELETE, PUT, PATCH and POST helpers below only choose the method name and the body
	/// kind. String bodies go to the JSON BuildRequest and dictionary bodies go to the form
	/// BuildRequest. A missing token means no Auth-Token header, and a missing body becomes "{}".
	/// </summary>
	private static ServerRequest BuildGETRequest(string a_URL)
	{
		// Don't provide Token, it is OPTIONAL
		return BuildGETRequest(a_URL, null);
	}
	
	private static ServerRequest BuildGETRequest(string a_URL, string a_Token)
	{
		return BuildRequest(a_URL, a_Token, null, "GET");
	}

    private static ServerRequest BuildGETRequest(string a_URL, string a_Token, string a_JsonData)
    {
        return BuildRequest(a_URL, a_Token, a_JsonData, "GET");
    }
	
	private static ServerRequest BuildDELETERequest(string a_URL, string a_Token)
	{
		// Don't provide a body, it is OPTIONAL
		return BuildRequest(a_URL, a_Token, null, "DELETE");
	}
	
	private static ServerRequest BuildPUTRequest(string a_URL, string a_Token)
	{
		// Don't provide a body, it is OPTIONAL
		return BuildRequest(a_URL, a_Token, null, "PUT");
	}
	
	private static ServerRequest BuildPUTRequest(string a_URL, string a_Token, string a_JsonData)
	{
		return BuildRequest(a_URL, a_Token, a_JsonData, "PUT");
	}
	
    /// <summary>
    /// Form-based PATCH: text fields and binary fields go through WWWForm instead of JSON, with the
    /// method carried in the override header.
    /// </summary>
    private static ServerRequest BuildPATCHRequest(string a_URL, string a_Token, Dictionary<string, string> a_PostData, Dictionary<string, byte[]> a_BinaryPostData)
    {
        return BuildRequest(a_URL, a_Token, a_PostData, a_BinaryPostData, "PATCH");
    }

	private static ServerRequest BuildPATCHRequest(string a_URL, string a_Token, string a_JsonData)
	{
		return BuildRequest(a_URL, a_Token, a_JsonData, "PATCH");
	}
	
	private static ServerRequest BuildPATCHRequest(string a_URL, string a_Token)
	{
		return BuildRequest(a_URL, a_Token, null, "PATCH");
	}
	
	private static ServerRequest BuildPOSTRequest(string a_URL, string a_Token)
	{
		return BuildRequest(a_URL, a_Token, null, "POST");
	}
	
	private static ServerRequest BuildPOSTRequest(string a_URL, string a_Token, string a_JsonData)
	{
		return BuildRequest(a_URL, a_Token, a_JsonData, "POST");
	}

    private static ServerRequest BuildPOSTRequest(string a_URL, string a_Token, Dictionary<string, string> a_PostData, Dictionary<string, byte[]> a_BinaryPostData)
    {
        return BuildRequest(a_URL, a_Token, a_PostData, a_BinaryPostData, "POST");
    }

	/// <summary>
	/// Builds a JSON request. The body is ASCII-encoded, the Security-Key is the salted hash of
	/// that same text, and the fields stored on the ServerRequest let ProcessRequestRoutine rebuild
	/// an identical request on retry.
	/// </summary>
	private static ServerRequest BuildRequest(string a_URL, string a_Token, string a_JsonData, string a_Method)
	{
		ServerRequest request = new ServerRequest();
		
		// Make sure if there is no json data, we still pass empty jsonData data to properly create the security key
		if(string.IsNullOrEmpty(a_JsonData))
		{
			// An empty or null body is replaced before hashing, so the Security-Key is computed
			// over "{}" plus the salt, and the same "{}" is sent as the body.
			a_JsonData = "{}";
		}
		
		Dictionary<string, string> headers = new Dictionary<string, string>();
		// Set with the indexer, so the later Add calls cannot collide with it. Add would throw if
		// the same header name were added twice.
		headers["Content-Type"] = "application/json";
		// The key covers only the body text and the salt, not the URL, token or method. Two
		// requests with the same body therefore carry the same key.
		headers.Add("Security-Key", GetSecurityKey(a_JsonData));
		
		// Login passes string.Empty and RegisterUser passes null. Both skip this header.
		if(!string.IsNullOrEmpty(a_Token))
		{
			headers.Add("Auth-Token", a_Token);
		}
		
		// Unity's WWW sends a POST whenever body data is supplied, and a body is always supplied
		// here, at least "{}". Any other method is therefore sent as a POST whose intended verb is
		// named in this header. For example, a_Method "put" yields the header value "PUT".
		if(!string.IsNullOrEmpty(a_Method) && a_Method != "POST")
		{
			headers["X-Http-Method-Override"] = a_Method.ToUpper();
		}

        // When this option is on, the request asks for status 200. ProcessServerResponse then
        // takes the status from X-Original-Status-Code whenever the response carries that header.
        if (Constants.EnforceStatusCode200)
        {
            headers["X-Enforce-Status-Code-200"] = "true";
        }

		// Dumps the final header set only, after every header has been added.
		if(m_DebugLogHeaders)
		{
			string header = "REQUEST HEADERS:\n===============================\n";
			foreach(KeyValuePair<string, string> entry in headers)
			{
				header += entry.Key + ":  " + entry.Value + "\n";
			}
			header += "===============================";
			Debug.Log(header);
		}
		
		// The same ASCII encoding is used inside GetSecurityKey(string). A non-ASCII character
		// becomes '?' in both the body and the hashed bytes, so the key always matches the bytes
		// actually sent.
		byte[] data = System.Text.Encoding.ASCII.GetBytes(a_JsonData);
		
		// Creating the WWW starts the transfer right away. ProcessRequestRoutine only waits on it
		// and does not start it.
		WWW www = new WWW(a_URL, data, headers);
		
		// Every input is kept on the request, so a retry can call BuildRequest again with the same
		// URL, token, body and method.
		request.m_WWW = www;
		request.m_URL = a_URL;
		request.m_Token = a_Token;
		request.m_JsonData = a_JsonData;
		request.m_Method = a_Method;
		
		return request;
	}
	
	/// <summary>
	/// Builds a form request for text and binary fields, such as image uploads. It differs from the
	/// JSON overload in that the Content-Type comes from the WWWForm and the Security-Key is the
	/// hash of the form's encoded bytes.
	/// </summary>
	private static ServerRequest BuildRequest(string a_URL, string a_Token, Dictionary<string, string> a_PostData, Dictionary<string, byte[]> a_BinaryPostData, string a_Method)
	{
		ServerRequest request = new ServerRequest();
		
		// With no fields added, form.data is still passed to GetSecurityKey(byte[]), which treats
		// a null array as empty.
		WWWForm form = new WWWForm();
		
		// Add text fields.
		if(a_PostData != null)
		{
			foreach(KeyValuePair<string, string> entry in a_PostData)
			{
				form.AddField(entry.Key, entry.Value);
			}
		}
		
		// Add image or binary fields.
		if(a_BinaryPostData != null)
		{
			foreach(KeyValuePair<string, byte[]> entry in a_BinaryPostData)
			{
				form.AddBinaryData(entry.Key, entry.Value);
			}
		}
		
		// A non-null m_WWWForm marks the request as form-based. ProcessRequestRoutine uses it to
		// choose how to log the request and which BuildRequest overload to call on retry.
		request.m_WWWForm = form;
		
		// Starts from the WWWForm's own headers so its Content-Type, for example multipart for
		// binary data, is kept. The entries below are then set with the indexer so they overwrite
		// any existing ones.
		Dictionary<string, string> headers = form.headers;
		headers["Accept"] = "application/json, */*";
		// Hashes the exact bytes that are sent, form.data, followed by the salt bytes. The result
		// has the same lowercase hex format as the JSON path.
		headers["Security-Key"] = GetSecurityKey(form.data);
		
		if(!string.IsNullOrEmpty(a_Token))
		{
			headers["Auth-Token"] = a_Token;
		}
		
		// POST is WWW's default for a body, so only the other verbs need the override. For
		// example, BuildPATCHRequest with a form produces a POST that carries
		// X-Http-Method-Override: PATCH.
		if(!string.IsNullOrEmpty(a_Method) && a_Method != "POST")
		{
			headers["X-Http-Method-Override"] = a_Method.ToUpper();
		}

        if (Constants.EnforceStatusCode200)
        {
            headers["X-Enforce-Status-Code-200"] = "true";
        }

		if(m_DebugLogHeaders)
		{
			string header = "REQUEST HEADERS:\n===============================\n";
			foreach(KeyValuePair<string, string> entry in headers)
			{
				header += entry.Key + ":  " + entry.Value + "\n";
			}
			header += "===============================";
			Debug.Log(header);
		}
		
		// form.data is read again here. The key was computed from an earlier read of the same
		// form, so both reads must give the same bytes.
		WWW www = new WWW(a_URL, form.data, headers);
		
		request.m_WWW = www;
		request.m_URL = a_URL;
		request.m_Token = a_Token;
		request.m_PostData = a_PostData;
		request.m_BinaryPostData = a_BinaryPostData;
		request.m_Method = a_Method;

		return request;
	}
	
	/// <summary>
	/// Computes SHA-1 over the data bytes followed by the ASCII salt bytes, then formats the
	/// 20-byte hash as lowercase hex with no separators, 40 characters in all.
	/// </summary>
	private static string GetSecurityKey(byte[] data)
    {
        // A null array is treated as empty, so the key is then the hash of the salt alone.
        if(data == null)
        {
            data = new byte[0];
        }

        byte[] saltBytes = Encoding.ASCII.GetBytes(salt);

        // Sized exactly to data plus salt, so the stream never has to grow.
        MemoryStream memStream = new MemoryStream(data.Length + saltBytes.Length);

        memStream.Write(data, 0, data.Length);
        memStream.Write(saltBytes, 0, saltBytes.Length);
            
        // ComputeHash reads from the current position. Without rewinding to the start, it would
        // hash zero bytes.
        memStream.Seek(0, System.IO.SeekOrigin.Begin);

        // BitConverter gives uppercase pairs joined by dashes, for example "0A-1B", which become
        // "0a1b" after the dashes are stripped and the text is lowercased.
        return BitConverter.ToString(HashAlgorithm.ComputeHash(memStream)).Replace("-", string.Empty).ToLower();
    }
	
	/// <summary>
	/// Hashes the message with the salt appended to its end. A null message hashes the salt alone,
	/// which matches GetSecurityKey(byte[]) with null data when the text is plain ASCII.
	/// </summary>
	private static string GetSecurityKey(string jsonMessage)
	{
		if(jsonMessage == null)
		{
			jsonMessage = string.Empty;
		}
		
		// The salt is concatenated before encoding. For ASCII text this gives the same bytes as
		// writing the encoded data and the encoded salt one after the other, as the byte[]
		// overload does.
		byte[] data = GetByteArrayFromString(jsonMessage + salt);
		
		byte[] hash = HashAlgorithm.ComputeHash(data);
		
		return GetStringFromByteArray(hash);
	}
	
	/// <summary>
	/// ASCII encoding, so any character outside ASCII becomes '?'.
	/// </summary>
	private static byte[] GetByteArrayFromString(string s)
	{
		return System.Text.Encoding.ASCII.GetBytes(s);
	}
	
	/// <summary>
	/// Turns each byte into two lowercase hex digits. For example, 0x0A becomes "0a" and 0xFF
	/// becomes "ff", so the output matches the byte[] overload's format.
	/// </summary>
	private static string GetStringFromByteArray(byte[] data)
	{
		string result = String.Empty;

	    for (int i = 0; i < data.Length; i++)
	    {
	      // Convert.ToString(b, 16) drops the leading zero, for example 5 becomes "5", so PadLeft
	      // restores two digits per byte.
	      result += Convert.ToString(data[i], 16).PadLeft(2, '0');
	    }
	    
		// A 20-byte SHA-1 hash already gives 40 characters, so padding to 32 leaves the result
		// unchanged.
		return result.PadLeft(32, '0');
	}
	#endregion
	
	#region PROCESS SERVER COMMANDS & RESPONSES
	/// <summary>
	/// Common entry point for every endpoint. It tags the request with its type and starts
	/// ProcessRequestRoutine on the singleton. If the request or its WWW is null, it only logs an
	/// error and the callback is never invoked.
	/// </summary>
	private static void ProcessServerRequest(ServerRequest a_Request, RequestType a_RequestType, Func<ServerResponse, Dictionary<string, object>> a_DeserializeFunc, Action<bool, ServerResponse> a_Callback = null)
	{
		if(a_Request == null)
		{
			Debug.LogError("SERVER MANAGER: Trying to process a " + a_RequestType.ToString() + " server request but ServerRequest data class is null!");
			return;
		}
		
		if(a_Request.m_WWW == null)
		{
			Debug.LogError("SERVER MANAGER: Trying to process a " + a_RequestType.ToString() + " server request but the WWW request is null!");
			return;
		}
		
		// The type is set here rather than in BuildRequest, so the coroutine's log lines and the
		// sensitive-body check can read it. A retry copies it back onto the request after
		// rebuilding.
		a_Request.m_RequestType = a_RequestType;
		
		// Static methods cannot start coroutines, so the singleton Instance both owns and runs the
		// routine. The singleton must therefore exist and be active for any request to complete.
		MonoBehaviourSingletonPersistent<JALVIBEXServerManager>.Instance.StartCoroutine(MonoBehaviourSingletonPersistent<JALVIBEXServerManager>.Instance.ProcessRequestRoutine(a_Request, a_DeserializeFunc, a_Callback));
	}
	
	/// <summary>
	/// Runs one request to completion. It registers the request as pending, logs it, waits for the
	/// WWW, builds a ServerResponse, resends on failure while tries remain, then calls the callback
	/// once and unregisters the request.
	/// </summary>
	private System.Collections.IEnumerator ProcessRequestRoutine(ServerRequest a_Request, Func<ServerResponse, Dictionary<string, object>> a_DeserializeFunc, Action<bool, ServerResponse> a_Callback = null)
	{
        // Added before the first yield, so HasPendingServerRequests turns true in the same frame
        // the request is issued.
        m_PendingServerRequests.Add(a_Request);

        // Form requests log the raw form bytes through string.Format, while JSON requests log the
        // body text unless it belongs to a sensitive request type.
        if(a_Request.m_WWWForm != null)
		{
			Debug.Log(string.Format("SERVER MANAGER: Sending {0} request to {1}. Request data: [{2}]", a_Request.m_RequestType.ToString(), a_Request.m_WWW.url, a_Request.m_WWWForm.data)); 
		}
		else
		{
			// Login, registration and secret-question bodies hold passwords or answers, so their
			// text is replaced with "[hidden]" in the log.
			bool hideRequestText = a_Request.m_RequestType == RequestType.LOGIN || a_Request.m_RequestType == RequestType.REGISTER_USER || a_Request.m_RequestType == RequestType.SECRET_QUESTION;
			Debug.Log(string.Format("SERVER MANAGER: Sending {0} request to {1}. Request text: {2}", a_Request.m_RequestType.ToString(), a_Request.m_WWW.url, hideRequestText ? "[hidden]" : a_Request.m_JsonData));
		}
		
		yield return null;
		
		// Counts sends including the first. With RetryCount 3, the loop sends at most three times:
		// the first try plus two retries.
		int numTries = 1;
		// RetryCount is captured before any retry, so it can be written back after each rebuild.
		int maxRetries = a_Request.RetryCount;
		
		while(true)
		{
			// Yielding a WWW suspends the coroutine until the transfer finishes, whether it
			// succeeds or fails.
			yield return a_Request.m_WWW;

            // Builds a fresh ServerResponse on every pass. Only the final pass's response reaches
            // the callback.
            ServerResponse response = ProcessServerResponse(a_Request, a_DeserializeFunc);

            Debug.Log(string.Format("SERVER MANAGER: Received response for {0} request.\nStatus Code: {1}\nResponse: {2}\nError: {3}\n", 
				a_Request.m_RequestType.ToString(), response.m_Status, a_Request.m_WWW.text, a_Request.m_WWW.error));
				
			
			// Retries any failure, whether from the errors key, a transport error or a non-2xx
			// status. With RetryCount 1 or less, a failure goes straight to the callback.
			if(!response.m_Success && numTries < a_Request.RetryCount)
			{
				numTries++;
				Debug.LogWarning(string.Format("SERVER MANAGER: Response failed. Going to retry... Attempt: {0} of {1}", numTries, a_Request.RetryCount));
				
				// Saved before the rebuild, so the type can be set again on the reused request
				// object.
				RequestType requestType = a_Request.m_RequestType;
				
				// Build the request again.
				if(a_Request.m_WWWForm != null)
				{
					// BuildRequest returns a new ServerRequest, but only its WWW is taken. The
					// original object, which is the one in the pending list and the one the caller
					// holds, stays in use, and the new WWW starts sending immediately.
					a_Request.m_WWW = BuildRequest(a_Request.m_URL, a_Request.m_Token, a_Request.m_PostData, a_Request.m_BinaryPostData, a_Request.m_Method).m_WWW;
				}
				else
				{
					// The stored body is already "{}" when the original body was empty, so the
					// rebuilt request carries the same body and the same Security-Key.
					a_Request.m_WWW = BuildRequest(a_Request.m_URL, a_Request.m_Token, a_Request.m_JsonData, a_Request.m_Method).m_WWW;
				}
					
				// Reapply the specific custom data.
				a_Request.RetryCount = maxRetries;
				// With the new WWW in place, continue goes back to waiting on it.
				a_Request.m_RequestType = requestType;
                continue;
			}
			
			// Callback with response
			if(a_Callback != null)
			{
				// Called once per request, on the final outcome. Intermediate failed tries never
				// reach it.
				a_Callback(response.m_Success, response);
			}

            // Leaves the loop after success or after the final failed try.
            break;
		}

        // Removed only after the callback returns, so code inside the callback still counts this
        // request as pending.
        m_PendingServerRequests.Remove(a_Request);
	}
	
	/// <summary>
	/// Turns a finished WWW into a ServerResponse. It picks the status from the headers, lets the
	/// deserializer fill m_ResponseDict, then decides success in a fixed order: an errors key, then
	/// a WWW error, then a status not starting with "2".
	/// </summary>
	private ServerResponse ProcessServerResponse(ServerRequest a_Request, Func<ServerResponse, Dictionary<string, object>> a_DeserializeFunc)
	{
		ServerResponse response = new ServerResponse();
		
		response.m_ServerRequest = a_Request;

		// Every step below reads this dictionary. An empty dictionary leaves m_Status unset, and a
		// null one would throw in the first loop.
		Dictionary<string, string> responseHeaders = a_Request.m_WWW.responseHeaders;
		
		// Matches "status" in any letter case and stops at the first match.
		foreach(KeyValuePair<string, string> header in responseHeaders)
		{
			if(header.Key.ToLower() == "status")
			{
				response.m_Status = header.Value;
				break;
			}
		}
		
		// See if an original status code header was specified and if so, set the response status header to this value.
		if(responseHeaders.ContainsKey("X-Original-Status-Code"))
		{
			// An exact-case match on the header name replaces the status read above, so a request
			// sent with X-Enforce-Status-Code-200 still reports the server's original code here.
			string originalStatusCode = responseHeaders["X-Original-Status-Code"];
			
			Debug.Log("SERVER MANAGER: The 'X-Original-Status-Code' header was found in the response headers. Setting the response status code to the correct value of: " + originalStatusCode);
			
			response.m_Status = originalStatusCode;
		}
		else
		{
			// Fallback for the same header in another letter case. Unlike the status loop, it does
			// not break, so if several spellings are present the last one seen wins.
			foreach(KeyValuePair<string, string> header in responseHeaders)
			{
				if(header.Key.ToUpper() == "X-ORIGINAL-STATUS-CODE")
				{
					string originalStatusCode = header.Value;
					
					Debug.Log("SERVER MANAGER: The '" + header.Key + "' header was found in the response headers. Setting the response status code to the correct value of: " + originalStatusCode);
					
					response.m_Status = originalStatusCode;
				}
			}
		}

		if(m_DebugLogHeaders)
		{
			string header = "RESPONSE HEADERS:\n===============================\n";
			foreach(KeyValuePair<string, string> entry in responseHeaders)
			{
				header += entry.Key + ":  " + entry.Value + "\n";
			}
			header += "===============================";
			Debug.Log(header);
		}

		// The deserializer receives the response with m_ServerRequest already set, because
		// DeserializeJsonDictionary reads the body through m_ServerRequest.m_WWW.text. Passing
		// null leaves m_ResponseDict null.
		if(a_DeserializeFunc != null)
        {
            response.m_ResponseDict = a_DeserializeFunc(response);
        }
		
		// Success is the default. Each branch below can only clear it, and the errors key is
		// checked first, so it wins even when the status is 2xx.
		bool success = true;
		
		// Any body with an errors key fails, whatever the key holds. Only a string array or a
		// dictionary is turned into m_Error text.
		if(response.m_ResponseDict != null && response.m_ResponseDict.ContainsKey("errors"))
		{
			// An array of messages is joined with newlines. For example, {"a","b"} becomes "a\nb".
			if(response.m_ResponseDict["errors"] is string[])
			{
				string[] errors = response.m_ResponseDict["errors"] as string[];
				
				if(errors != null)
				{
					response.m_Error = string.Join("\n", errors);
				}
			}
			else if(response.m_ResponseDict["errors"] is Dictionary<string, object>)
			{
				// An error dictionary becomes one "key: value" line per entry. For example, {name:
				// "taken", email: "invalid"} gives "name: taken\nemail: invalid".
				Dictionary<string, object> errors = response.m_ResponseDict["errors"] as Dictionary<string, object>;
				
				if(errors != null)
				{
					string errorString = string.Empty;
						
					foreach(KeyValuePair<string, object> errorKeyAndValue in errors)
					{
						string key = errorKeyAndValue.Key;
						string value = errorKeyAndValue.Value.ToString();
						
						// Entries with an empty key or an empty value are skipped. If every entry
						// is skipped, m_Error is left unset while the response still fails.
						if(string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
						{
							continue;
						}
						
						if(!string.IsNullOrEmpty(errorString))
						{
							errorString += "\n";
						}
						
						errorString += key + ": " + value;
					}
					
					if(!string.IsNullOrEmpty(errorString))
					{
						response.m_Error = errorString;
					}
				}
			}
			
			// Set after both formatting branches, so an errors key of any other type still marks
			// the response as failed.
			success = false;
		}
		else if(!string.IsNullOrEmpty(a_Request.m_WWW.error))
		{
			// A transport error from WWW is checked only when the body had no errors key, so a
			// server error message takes precedence over it.
			response.m_Error = a_Request.m_WWW.error;
			success = false;
		}
		else if(!string.IsNullOrEmpty(response.m_Status) && !response.m_Status.StartsWith("2"))
		{
			// Only a non-empty status can fail here. For example, "404" fails with m_Error "404"
			// and "201" passes, while a response with no status header and no other error counts
			// as success.
			response.m_Error = response.m_Status;
			success = false;
		}
			
		response.m_Success = success;
		
		return response;
	}

    /// <summary>
    /// Counts requests that have been sent but whose callbacks have not finished. Retried requests
    /// count once.
    /// </summary>
    public static int GetNumberOfPendingServerRequests()
    {
        return m_PendingServerRequests.Count;
    }

    public static bool HasPendingServerRequests()
    {
        return m_PendingServerRequests.Count > 0;
    }

    /// <summary>
    /// Guards the deserializers. A null response, or a body containing "&lt;!DOCTYPE" (an HTML page
    /// instead of JSON), is rejected, so the deserializer returns null and m_ResponseDict stays
    /// null.
    /// </summary>
    private static bool WebResponseIsOK(ServerResponse response)
    {
        if(response == null) 
        {
            return false;
        }

        // Reads the body through m_ServerRequest, so the response must already be linked to its
        // request, as ProcessServerResponse does before calling a deserializer.
        if(!string.IsNullOrEmpty(response.m_ServerRequest.m_WWW.text) && response.m_ServerRequest.m_WWW.text.Contains("<!DOCTYPE"))
        {
            Debug.LogError("This Web response is invalid - API is not working for this call! Returned a HTTP web page rather than a JSON response.");
            return false;
        }

        return true;
    }

    #endregion

    #region GAME SPECIFIC METHODS
    // Helper to have a consistent serialization and deserialization across all objects and calls.
    public static string SerializeJsonDictionary(Dictionary<string, object> a_Dict)
    { 
        // All outgoing bodies go through this one call, so every endpoint serializes JSON the same
        // way. The false argument is passed straight to JsonHelper.Serialize.
        string json = JsonHelper.Serialize(a_Dict, false);
        return json;
    }

    /// <summary>
    /// Default deserializer for object responses. It returns the parsed top-level object, or null
    /// when WebResponseIsOK rejects the body or parsing throws; a null result makes
    /// ProcessServerResponse skip the errors check.
    /// </summary>
    public static Dictionary<string, object> DeserializeJsonDictionary(ServerResponse a_Response)
    {
        if(!WebResponseIsOK(a_Response)) return null;

        try
        {
            // The whole body must be a JSON object. A top-level array makes the parse throw, which
            // is caught and logged below.
            Dictionary<string, object> dict = JsonHelper.Deserialize<Dictionary<string, object>>(a_Response.m_ServerRequest.m_WWW.text);
            return dict;
        }
        catch(Exception e)
        {
            Debug.LogError("Error deserializing server reponse body as dictionary. Exception: " + e.Message);
        }

        return null;
    }

    /// <summary>
    /// Deserializer for endpoints whose body is a top-level array. The array is wrapped in a
    /// dictionary so it fits the Dictionary-returning signature that ProcessServerRequest expects.
    /// </summary>
    public static Dictionary<string, object> DeserializeJsonArrayOfDictionary(ServerResponse a_Response)
    {
        if(!WebResponseIsOK(a_Response)) return null;

        try
        {
            Dictionary<string, object>[] array = JsonHelper.Deserialize<Dictionary<string, object>[]>(a_Response.m_ServerRequest.m_WWW.text);
            // The single key "array" is what GetArrayOfDictFromResponseDict reads back. Since this
            // wrapper never holds an errors key, failures here are detected only from the WWW
            // error or the status.
            return new Dictionary<string, object>() { { "array", array } };
        }
        catch (Exception e)
        {
            Debug.LogError("Error deserializing server reponse body as array of dictionaries. Exception: " + e.Message);
        }

        return null;
    }

    /// <summary>
    /// Unwraps the array stored by DeserializeJsonArrayOfDictionary. A null dictionary or a missing
    /// "array" key throws inside the try and yields null, and a value of another type also gives
    /// null through the as cast.
    /// </summary>
    public static Dictionary<string, object>[] GetArrayOfDictFromResponseDict(Dictionary<string, object> a_Dict)
    {
        try
        {
            return a_Dict["array"] as Dictionary<string, object>[];
        }
        catch
        {
            return null;
        }
    }

    #endregion

    #region SERVER TIME
    /// <summary>
    /// Last server time that parsed successfully. It starts at DateTime.MinValue until a server
    /// time has been parsed, and ParseServerTimeFromResponseDict falls back to it when parsing
    /// fails.
    /// </summary>
    public static DateTime m_LastServerTime = DateTime.MinValue;

    /// <summary>
    /// Requests the server time. HandleOnGetServerTimeResponse is always the callback, so the
    /// shared time is updated before the caller's own callback runs.
    /// </summary>
    public static ServerRequest GetServerTime(Action<bool, ServerResponse> a_Callback = null)
    {
        // Guest accounts get no request and no callback. The error is logged and null is returned.
        if(CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to get server time while playing a guest account!");
            return null;
        }

        Debug.Log("Start Server Time Request");

		string url = urlPrefix + "/api/server-time.json";
		
		// This command has no body.
		ServerRequest request = BuildGETRequest(url, currentUser.Token);

        if (a_Callback != null)
        {
            // The caller's callback is stored keyed by this request object, because the routine's
            // callback is fixed to HandleOnGetServerTimeResponse and needs to find it later. When
            // a_Callback is null, nothing is stored.
            m_ServerTimeRequestCallbacks.Add(request, a_Callback);
        }

        // Registered after the map entry is added, so the entry already exists by the time the
        // handler runs on a later frame.
        ProcessServerRequest(request, RequestType.GET_SERVER_TIME, DeserializeJsonDictionary, HandleOnGetServerTimeResponse);
		
		return request;
    }

    #region Server Time Callbacks
    /// <summary>
    /// Keyed by request object. Each entry is removed when its response is handled, so the map only
    /// holds requests still in flight.
    /// </summary>
    static Dictionary<ServerRequest, Action<bool, ServerResponse>> m_ServerTimeRequestCallbacks = new Dictionary<ServerRequest, Action<bool, ServerResponse>>();

    /// <summary>
    /// Updates m_LastServerTime on success, then forwards the result to the stored callback for
    /// this request, if any, and removes the map entry before invoking the callback.
    /// </summary>
    private static void HandleOnGetServerTimeResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            // On a parse failure this assigns the previous value, so m_LastServerTime never goes
            // backwards to MinValue once it has been set.
            m_LastServerTime = ParseServerTimeFromResponseDict(a_Response.m_ResponseDict);
        }

        // A request sent without a caller callback has no entry, so only the shared time is
        // updated.
        if (m_ServerTimeRequestCallbacks.ContainsKey(a_Response.m_ServerRequest))
        {
            Action<bool, ServerResponse> callback = m_ServerTimeRequestCallbacks[a_Response.m_ServerRequest];
            m_ServerTimeRequestCallbacks.Remove(a_Response.m_ServerRequest);

            if (callback != null)
            {
                callback(a_Success, a_Response);
            }
        }
    }
    #endregion

    /// <summary>
    /// Reads "server_time" as a string and parses it with the current culture's DateTime.Parse. A
    /// missing key, a value that is not a string, or text that fails to parse is logged, and
    /// m_LastServerTime is returned unchanged.
    /// </summary>
    public static DateTime ParseServerTimeFromResponseDict(Dictionary<string, object> a_Dict)
    {
        try
        {
            string serverTimeString = a_Dict["server_time"] as string;
            return DateTime.Parse(serverTimeString);
        }
        catch (Exception e)
        {
            Debug.LogError("Error parsing server time from response dictionary. Exception: " + e.Message);
        }

        return m_LastServerTime;
    }
    #endregion

    #region LOGIN

	/// <summary>
	/// Logs in with a username and password. A guest account returns null with no log and no
	/// callback.
	/// </summary>
	public static ServerRequest LoginRequest(string a_Username, string a_Password, Action<bool, ServerResponse> a_Callback = null)
	{
        // The guest check here returns silently, unlike most endpoints, which log an error first.
        if(CorePersistent.Instance.IsGuestAccount)
        {
            return null;
        }

        Debug.Log("Start Login Request");
		
		string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "username", a_Username },
            { "password", a_Password },
        });
		
		string url = urlPrefix + "/api/login.json";
		
		// No user token exists yet, so string.Empty is passed, and BuildRequest then leaves out
		// the Auth-Token header.
		ServerRequest request = BuildPOSTRequest(url, string.Empty, jsonData);
		
		ProcessServerRequest(request, RequestType.LOGIN, DeserializeJsonDictionary, a_Callback);
		
		return request;
	}
	#endregion
	
	#region CURRENCY
    /// <summary>
    /// Adds amounts to the user's currency. A zero amount is left out of the body, so
    /// AddCurrency(50) sends a user dictionary holding only gold_amount "50", and AddCurrency(0, 0)
    /// sends an empty user dictionary.
    /// </summary>
    public static ServerRequest AddCurrency(int a_Gold, int a_Tokens = 0, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to add currency via server while playing a guest account!");
            return null;
        }

        Debug.Log("Start Currency Request");

        Dictionary<string, string> userDict = new Dictionary<string, string>();

        // To set new currency numbers, DO NOT supply these parameters.
        if (a_Gold != 0) userDict.Add("gold_amount", a_Gold.ToString());
        // Amounts are sent as strings through ToString, so negative values keep their minus sign,
        // for example "-20".
        if (a_Tokens != 0) userDict.Add("greenheart_tokens_amount", a_Tokens.ToString());

        Debug.Log("Attempting to add gold of amount: " + a_Gold + "; and greenheart tokens of amount: " + a_Tokens);

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "user", userDict }
        });

        // POST with the user's token. The server's reply is parsed as a dictionary and reaches the
        // caller through a_Callback.
        string url = urlPrefix + "/api/users/currency.json";

        ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.ADD_CURRENCY, DeserializeJsonDictionary, a_Callback);

        return request;
    }
	#endregion
	
	#region CHARACTERS
	/// <summary>
	/// Creates a character from pre-serialized strings for save, appearance, equipment, skills and
	/// inventory, nested under "character" and POSTed to the characters collection.
	/// </summary>
	public static ServerRequest CreateCharacter(string a_Name, bool a_IsPrimary, string a_PetName, string a_PetType, float a_BondLevel, int a_Level, 
        string a_SaveGame, string a_Appearance, string a_EquipmentSlots, string a_PetEquipmentSlots, string a_EquippedSkills, 
        string a_UnlockedSkills, string a_Inventory, string a_CharacterUniqueEventData, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to save character to server while playing a guest account!");
            return null;
        }

        Debug.Log("Start Creating Character");

        Dictionary<string, string> charDict = new Dictionary<string, string>();

        charDict.Add("name", a_Name);
        // bool.ToString gives "True" or "False", with a capital letter, not JSON true or false.
        charDict.Add("primary", a_IsPrimary.ToString());
        charDict.Add("pet_name", a_PetName);
        charDict.Add("pet_type", a_PetType);
        // InvariantCulture always uses "." as the decimal mark, so 2.5 is sent as "2.5" even on a
        // device whose culture writes "2,5".
        charDict.Add("bond_level", a_BondLevel.ToString(CultureInfo.InvariantCulture));
        charDict.Add("level", a_Level.ToString());
        charDict.Add("savegame", a_SaveGame);
        charDict.Add("appearance", a_Appearance);
        charDict.Add("equipment_slots", a_EquipmentSlots);
        charDict.Add("pet_equipment_slots", a_PetEquipmentSlots);
        charDict.Add("equipped_skills", a_EquippedSkills);
        charDict.Add("unlocked_skills", a_UnlockedSkills);
        charDict.Add("inventory", a_Inventory);
        // A null value here becomes an empty string, while the other string fields are added
        // exactly as passed.
        charDict.Add("unique_event_data", (a_CharacterUniqueEventData == null ? string.Empty : a_CharacterUniqueEventData));

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "character", charDict }
        });

        string url = urlPrefix + "/api/characters.json";

        ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.CREATE_CHARACTER, DeserializeJsonDictionary, a_Callback);

        return request;
    }
    
    /*
    Retrieves the Characters from the server.
    */
    public static ServerRequest GetCharacters(Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to get characters from server while playing a guest account!");
            return null;
        }

        Debug.Log("Start GetCharacters Request");

        string url = urlPrefix + "/api/characters.json";

        ServerRequest request = BuildGETRequest(url, currentUser.Token);

        // The characters list comes back as a top-level array, so the array deserializer is used
        // and callers read it with GetArrayOfDictFromResponseDict.
        ProcessServerRequest(request, RequestType.GET_CHARACTERS, DeserializeJsonArrayOfDictionary, a_Callback);

        return request;
    }
    
    /// <summary>
    /// Updates stats and save data for the character with id a_Id via PUT, sent as a POST with the
    /// override header. Each float uses InvariantCulture; the ints use plain ToString.
    /// </summary>
    public static ServerRequest UpdateOnlyCharacterSave(int a_Id, int a_Level, float a_BondLevel, float a_MaxBondLevel, int a_Fortitude, 
        float a_WeaponDamage, float a_WeaponSpeed, float a_RangedDamage, float a_RangedSpeed, int a_CriticalHit, float a_Movement, float a_Armour,
        string a_SaveGame, string a_Appearance, string a_EquipmentSlots, string a_PetEquipmentSlots, string a_EquippedSkills, string a_UnlockedSkills, 
        string a_Inventory, string a_CharacterUniqueEventData, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to save character to server while playing a guest account!");
            return null;
        }

        Debug.Log("Start Update Character Request");

        Dictionary<string, string> charDict = new Dictionary<string, string>();

        charDict.Add("level", a_Level.ToString());
        // Float fields share one rule: InvariantCulture keeps "." as the decimal mark. For
        // example, 1.25 is sent as "1.25".
        charDict.Add("bond_level", a_BondLevel.ToString(CultureInfo.InvariantCulture));
        charDict.Add("max_bond_level", a_MaxBondLevel.ToString(CultureInfo.InvariantCulture));
        charDict.Add("fortitude", a_Fortitude.ToString());
        charDict.Add("weapon_damage", a_WeaponDamage.ToString(CultureInfo.InvariantCulture));
        charDict.Add("weapon_speed", a_WeaponSpeed.ToString(CultureInfo.InvariantCulture));
        charDict.Add("ranged_damage", a_RangedDamage.ToString(CultureInfo.InvariantCulture));
        charDict.Add("ranged_speed", a_RangedSpeed.ToString(CultureInfo.InvariantCulture));
        charDict.Add("critical_hit", a_CriticalHit.ToString());
        charDict.Add("movement", a_Movement.ToString(CultureInfo.InvariantCulture));
        charDict.Add("armor", a_Armour.ToString(CultureInfo.InvariantCulture));
        charDict.Add("savegame", a_SaveGame);
        charDict.Add("appearance", a_Appearance);
        charDict.Add("equipment_slots", a_EquipmentSlots);
        charDict.Add("pet_equipment_slots", a_PetEquipmentSlots);
        charDict.Add("equipped_skills", a_EquippedSkills);
        charDict.Add("unlocked_skills", a_UnlockedSkills);
        charDict.Add("inventory", a_Inventory);
        charDict.Add("unique_event_data", (a_CharacterUniqueEventData == null ? string.Empty : a_CharacterUniqueEventData));

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "character", charDict }
        });

        // The URL has no ".json" suffix, unlike the collection URL, for example
        // "/api/characters/42" for id 42.
        string url = urlPrefix + "/api/characters/" + a_Id;

        ServerRequest request = BuildPUTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.CHARACTER_SAVE, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Marks the character with id a_Id active by sending active "true". For a guest account, the
    /// same call is passed to JALVIBEXLocalSaveManager with the same callback.
    /// </summary>
    public static ServerRequest UpdateOnlyCharacterActiveStatus(int a_Id, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            // Passed on instead of refused, so guests still get a callback from the local save
            // manager while this method returns null.
            JALVIBEXLocalSaveManager.UpdateOnlyCharacterActiveStatus(a_Id, a_Callback);
            return null;
        }

        Debug.Log("Start Update Character Active Status Request");

        Dictionary<string, string> charDict = new Dictionary<string, string>();

        // The flag is the string "true", not a JSON boolean, like every other value in these
        // character dictionaries.
        charDict.Add("active", "true");

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "character", charDict }
        });

        string url = urlPrefix + "/api/characters/" + a_Id;

        ServerRequest request = BuildPUTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.CHARACTER_ACTIVE_STATUS, DeserializeJsonDictionary, a_Callback);

        return request;
    }
	
	/// <summary>
	/// Updates only the character's savegame field, using the same PUT URL as the full save but
	/// tagged TUTORIAL_SCREEN_SAVE.
	/// </summary>
	public static ServerRequest UpdateOnlyTutorialScreenSave(int a_Id, string a_SaveGame, Action<bool, ServerResponse> a_Callback = null)
	{
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to save character to server while playing a guest account!");
            return null;
        }
		
		Debug.Log ("Start Update Character Request");
		
		Dictionary<string, string> charDict = new Dictionary<string, string> ();
		
		charDict.Add ("savegame", a_SaveGame);
		
		string jsonData = SerializeJsonDictionary (new Dictionary<string, object> () 
		{
            { "character", charDict }
        });
		
		string url = urlPrefix + "/api/characters/" + a_Id;

        ServerRequest request = BuildPUTRequest(url, currentUser.Token, jsonData);
		
		ProcessServerRequest (request, RequestType.TUTORIAL_SCREEN_SAVE, DeserializeJsonDictionary, a_Callback);
		
		return request;
	}

    /// <summary>
    /// Deletes the character by id. For a guest account it logs an error and then deletes through
    /// JALVIBEXLocalSaveManager, whose call takes only the callback and not the id.
    /// </summary>
    public static ServerRequest DeleteCharacter(int a_Id, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to delete character from server while playing a guest account!");
            // Runs after the error log, so a guest still gets a local deletion and its callback.
            JALVIBEXLocalSaveManager.DeleteCharacter(a_Callback);
            return null;
        }

        Debug.Log("Start Delete Character Request");

        string url = urlPrefix + "/api/characters/" + a_Id;

        ServerRequest request = BuildDELETERequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.DELETE_CHARACTER, DeserializeJsonDictionary, a_Callback);

        return request;
    }
    #endregion

    #region USER PROFILE
    /// <summary>
    /// Fetches the signed-in user's profile as a dictionary from the user endpoint.
    /// </summary>
    public static ServerRequest GetProfile(Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to get profile data from server while playing a guest account!");
            return null;
        }
		
        Debug.Log("Start GetProfile Request");

		string url = urlPrefix + "/api/user.json";
		
		ServerRequest request = BuildGETRequest(url, currentUser.Token);
		
		ProcessServerRequest(request, RequestType.GET_PROFILE, DeserializeJsonDictionary, a_Callback);

        return request;
    }
	
	/// <summary>
	/// The profile setters below each PUT one "user" dictionary to the same user URL. They differ
	/// only in which fields they set and in the RequestType used for logging.
	/// </summary>
	public static ServerRequest SetProfile(int a_ObstacleCourseHiScore, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to set obstacle course high score from server while playing a guest account!");
            return null;
        }

        Debug.Log("Start SetProfile (Obstacle Course) Request");

        Dictionary<string, string> userDict = new Dictionary<string, string>();

        userDict.Add("obstacle_course_high_score", a_ObstacleCourseHiScore.ToString());

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "user", userDict }
        });

        string url = urlPrefix + "/api/user.json";

        ServerRequest request = BuildPUTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.SET_PROFILE_OBSTACLE_COURSE, DeserializeJsonDictionary, a_Callback);

        return request;
    }
    
    // Set Player Game State / Current Room
    public static ServerRequest SetProfileGameStatus(string a_GameStatus, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to save profile game status to server while playing a guest account!");
            return null;
        }

        Debug.Log("Start SetProfile (Game Status) Request");

        Dictionary<string, string> userDict = new Dictionary<string, string>();

        // The string is sent as given. DecipherFriendsList maps "not set" and exact GameStates
        // names to enum values and keeps any other text as a room name.
        userDict.Add("game_status", a_GameStatus);

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "user", userDict }
        });

        string url = urlPrefix + "/api/user.json";

        ServerRequest request = BuildPUTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.SET_PROFILE_GAME_STATUS, DeserializeJsonDictionary, a_Callback);
        
        return request;
    }
    
    // Set Player Game State / Current Room
    public static ServerRequest SetProfileGameStatus(GameStates a_GameStatus, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to save profile game status to server while playing a guest account!");
            return null;
        }

        Debug.Log("Start SetProfile (Game Status) Request");

        Dictionary<string, string> userDict = new Dictionary<string, string>();

        // Sends the enum name, for example "MY_ROOM", which Enum.Parse in DecipherFriendsList
        // reads back to the same value.
        userDict.Add("game_status", a_GameStatus.ToString());

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "user", userDict }
        });

        string url = urlPrefix + "/api/user.json";

        ServerRequest request = BuildPUTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.SET_PROFILE_GAME_STATUS, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    // Send a quest completed as the user, authenticated through the token.
    public static ServerRequest SendQuestCompleted(int a_QuestCompleted, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            // Guests record the quest count through JALVIBEXLocalSaveManager and get their
            // callback from it.
            JALVIBEXLocalSaveManager.SendQuestCompleted(a_QuestCompleted, a_Callback);
            return null;
        }

        Debug.Log("Start SetProfile Request");

        Dictionary<string, string> userDict = new Dictionary<string, string>();

        // The value is sent as a total under quests_completed_total, not as a single quest id.
        userDict.Add("quests_completed_total", a_QuestCompleted.ToString());

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "user", userDict }
        });

        string url = urlPrefix + "/api/user.json";

        ServerRequest request = BuildPUTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.SEND_QUEST_COMPLETED, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    // Update all Dungeon PROFILE data
    public static ServerRequest UpdateProfileDungeon(int a_PlayTime, int a_EnemiesDefeated, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to update profile dungeon settings to server while playing a guest account!");
            return null;
        }

        Debug.Log("Start Update Profile Request");

        Dictionary<string, string> userDict = new Dictionary<string, string>();

        // Both counters are sent together, as integer strings.
        userDict.Add("play_time", a_PlayTime.ToString());
        userDict.Add("enemies_defeated", a_EnemiesDefeated.ToString());

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "user", userDict }
        });

        string url = urlPrefix + "/api/user.json";

        ServerRequest request = BuildPUTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.UPDATE_PROFILE_DUNGEON, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    // Update only Settings PROFILE data
    public static ServerRequest UpdateProfileSettings(System.Object m_Settings, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to save profile settings to server while playing a guest account!");
            return null;
        }

        Debug.Log("Start Update Profile (Settings) Request");

        Dictionary<string, string> userDict = new Dictionary<string, string>();

        // Only ToString of the object is sent, so the argument must already render itself as the
        // intended settings text.
        userDict.Add("game_settings", m_Settings.ToString());

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "user", userDict }
        });

        string url = urlPrefix + "/api/user.json";

        ServerRequest request = BuildPUTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.UPDATE_PROFILE_SETTINGS, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Stores the time the last daily reward was given, as a profile field.
    /// </summary>
    public static ServerRequest UpdateProfileLastReward(DateTime a_LastDailyReward, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to update last daily reward bonus timestamp to server while playing a guest account!");
            return null;
        }

        Debug.Log("Start Update Profile (Last Reward) Request");

        Dictionary<string, string> userDict = new Dictionary<string, string>();

        // The "O" round-trip format keeps full precision and the DateTime's kind or offset, so the
        // server receives an unambiguous timestamp.
        userDict.Add("last_bonus_at", a_LastDailyReward.ToString("O"));

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "user", userDict }
        });

        string url = urlPrefix + "/api/user.json";

        ServerRequest request = BuildPUTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.UPDATE_PROFILE_LAST_REWARD, DeserializeJsonDictionary, a_Callback);

        return request;
    }
    #endregion

    #region ONLINE STATUS
    /// <summary>
    /// Sets the website status shown to friends. With the defaults, the description is "playing
    /// game", the exact text DecipherFriendsList compares to set m_PlayingGameWebsite.
    /// </summary>
    public static ServerRequest SetOnlineStatus(int a_Priority = 10, string a_Description = "playing game", Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            // Guests get the same parameters passed to the local save manager.
            JALVIBEXLocalSaveManager.SetOnlineStatus(a_Priority, a_Description, a_Callback);
            return null;
        }

        Dictionary<string, object> websiteStatusDict = new Dictionary<string, object>();
        // Priority is added as an int in an object dictionary, so it is serialized as a JSON
        // number, unlike the string values in most other bodies.
        websiteStatusDict.Add("priority", a_Priority);
        websiteStatusDict.Add("description", a_Description);

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "website_status", websiteStatusDict }
        });

        string url = urlPrefix + "/api/website_status.json";

        ServerRequest request = BuildPUTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.SET_ONLINE_STATUS, DeserializeJsonDictionary, a_Callback);

        return request;
    }
    #endregion

    #region SAVE
    // Do a save game GET response; providing a Security - Key, User Auth Token and Json data describing the request.
	public static ServerRequest StartSaveGetRequest(Action<bool, ServerResponse> a_Callback = null)
	{
        // Both save calls send guests to JALVIBEXLocalSaveManager, so guest progress is loaded and
        // saved locally.
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.StartSaveGetRequest(a_Callback);
            return null;
        }

		Debug.Log("Getting the save request.");
	
		// Work out the url of the request to create
		string url = urlPrefix + "/api/games/" + 1.ToString() + "/savegame.json";
		
		// This command has no body.
		ServerRequest request = BuildGETRequest(url, currentUser.Token);
		
		// Expecting a JSON returned that describes the Response.
		ProcessServerRequest(request, RequestType.SAVE_GET, DeserializeJsonDictionary, a_Callback);
		
		return request;
	}

    // Do a simple POST request to send a save GAME request.
    // Data is expected which explains the save that is going to take place, so is- save- data with data = raw save string.
	public static ServerRequest StartSavePostRequest(string _SaveString, Action<bool, ServerResponse> a_Callback = null)
	{
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.StartSavePostRequest(_SaveString, a_Callback);
            return null;
        }

        // The whole save string goes into "data" inside "savegame", POSTed to the same fixed
        // game-1 URL that StartSaveGetRequest reads, "/api/games/1/savegame.json".
        Dictionary<string, object> saveGameDict = new Dictionary<string, object>();
        saveGameDict.Add("data", _SaveString);

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "savegame", saveGameDict },
        });
		
		string url = urlPrefix + "/api/games/" + 1.ToString() + "/savegame.json";

        ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);

        // Expecting a JSON returned that describes the Response.
        ProcessServerRequest(request, RequestType.SAVE_POST, DeserializeJsonDictionary, a_Callback);
		
		return request;
	}
    #endregion
	
	#region UPLOAD IMAGE

    /// <summary>
    /// Uploads an avatar image for the given character as form data under the field "avatar".
    /// </summary>
    public static ServerRequest UploadAvatarImage(byte[] a_AvatarImageData, int a_CharacterId, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to upload avatar data to server while playing a guest account!");
            return null;
        }

        Debug.Log("Started upload avatar image request.");

        string url = urlPrefix + "/api/characters/" + a_CharacterId + "/avatar.json";

        // UploadImage builds the form request. The Security-Key is then the hash of the encoded
        // form bytes, not of any JSON text.
        return UploadImage(url, RequestType.UPLOAD_AVATAR_IMAGE, "avatar", a_AvatarImageData, a_Callback);
    }

    /// <summary>
    /// Same as the avatar upload, but the image goes to the character's room URL under the field
    /// "room".
    /// </summary>
    public static ServerRequest UploadLairImage(byte[] a_LairImageData, int a_CharacterId, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to upload lair image data to server while playing a guest account!");
            return null;
        }

        Debug.Log("Started upload lair image request.");

        string url = urlPrefix + "/api/characters/" + a_CharacterId + "/room.json";

        return UploadImage(url, RequestType.UPLOAD_LAIR_IMAGE, "room", a_LairImageData, a_Callback);
    }

    /// <summary>
    /// Wraps the image bytes in a binary-only form and POSTs it with the user's token. No text
    /// fields are passed, so the form holds the single binary entry.
    /// </summary>
    private static ServerRequest UploadImage(string a_URL, RequestType a_RequestType, string a_ImageKey, byte[] a_ImageData, Action<bool, ServerResponse> a_Callback = null)
    {
        Dictionary<string, byte[]> binaryPostData = new Dictionary<string, byte[]>();
        binaryPostData.Add(a_ImageKey, a_ImageData);

        // The null text dictionary and the binary dictionary select the form BuildRequest
        // overload.
        ServerRequest request = BuildPOSTRequest(a_URL, currentUser.Token, null, binaryPostData);

        ProcessServerRequest(request, a_RequestType, DeserializeJsonDictionary, a_Callback);

        return request;
    }
    #endregion

    #region MEDALS

    /// <summary>
    /// Reads achievements for the current user by id without sending a token. Only GetMedalsRequest
    /// calls it, for users whose vault is read-only.
    /// </summary>
    static ServerRequest GetMedalsPublicUserRequest(Action<bool, ServerResponse> a_Callback = null)
    {
        // Work out the url of the request to create
        string url = urlPrefix + "/api/" + currentUser.Id + "/achievements.json";

        // This command has no body.
        ServerRequest request = BuildGETRequest(url);

        // Expecting an array of medal JSON dictionaries.
        ProcessServerRequest(request, RequestType.GET_MEDALS, DeserializeJsonArrayOfDictionary, a_Callback);

        return request;
    }

	/// <summary>
	/// Fetches the user's medals as an array. Read-only vault users take the public by-id URL
	/// instead of the token-authenticated one.
	/// </summary>
	public static ServerRequest GetMedalsRequest(Action<bool, ServerResponse> a_Callback = null)
	{
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to get medals from server while playing a guest account!");
            return null;
        }

        // Tested after the guest check, so guests never reach the public path.
        if (currentUser.IsVaultReadOnly)
        {
            return GetMedalsPublicUserRequest(a_Callback);
        }
        
		// Work out the url of the request to create
		string url = urlPrefix + "/api/achievements.json";
		
		// This command has no body.
		ServerRequest request = BuildGETRequest(url, currentUser.Token);
		
		// Expecting an array of medal JSON dictionaries.
		ProcessServerRequest(request, RequestType.GET_MEDALS, DeserializeJsonArrayOfDictionary, a_Callback);
		
		return request;
	}
	
	/// <summary>
	/// Records one medal by id, with no progress field.
	/// </summary>
	public static ServerRequest StartMedalPostRequest(string a_MedalID, Action<bool, ServerResponse> a_Callback = null)
	{
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to record medals to server while playing a guest account!");
            return null;
        }

        Dictionary<string, object> dataDict = new Dictionary<string, object>();
        dataDict.Add("achievable_id", a_MedalID);

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "achievement", dataDict }
        });
		
		string url = urlPrefix + "/api/achievements.json";

		ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);
		
		ProcessServerRequest(request, RequestType.POST_MEDAL, DeserializeJsonDictionary, a_Callback);
		
		return request;
	}
	
	/// <summary>
	/// Same endpoint as the single-medal overload, with progress added as a string, for example 3
	/// becomes "3".
	/// </summary>
	public static ServerRequest StartMedalPostRequest(string a_MedalID, int progress, Action<bool, ServerResponse> a_Callback = null)
	{
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to record medals to server while playing a guest account!");
            return null;
        }

        Dictionary<string, object> dataDict = new Dictionary<string, object>();
        dataDict.Add("achievable_id", a_MedalID);
        dataDict.Add("progress", progress.ToString());
        
        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "achievement", dataDict }
        });
		
		string url = urlPrefix + "/api/achievements.json";

		ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);
		
		ProcessServerRequest(request, RequestType.POST_MEDAL, DeserializeJsonDictionary, a_Callback);
		
		return request;
	}
	
	/// <summary>
	/// Records several medals in one call. Each id gets its own achievement dictionary, and all of
	/// them share the same progress value.
	/// </summary>
	public static ServerRequest StartMultiMedalPostRequest(string[] a_MedalIDs, int progress, Action<bool, ServerResponse> a_Callback = null)
	{
        if (CorePersistent.Instance.IsGuestAccount)
        {
            Debug.LogError("[JALVIBEXServerManager] Attempting to record multiple medals to server while playing a guest account!");
            return null;
        }
        
		List<System.Object> achievements = new List<System.Object>();
		
		// For example, ids {"a", "b"} with progress 2 produce two entries, each holding
		// achievable_id and progress "2".
		for(int i = 0; i < a_MedalIDs.Length; i++)
		{
			Dictionary<string,System.Object> dataDict = new Dictionary<string,System.Object>();
			dataDict.Add("achievable_id", a_MedalIDs[i]);
        	dataDict.Add("progress", progress.ToString());
        	
        	achievements.Add(dataDict);
		}
        
        string medalString = string.Empty;
        
        // Builds only the log text, with ", " after every id, including the last one.
        foreach(string medalID in a_MedalIDs)
        {
        	medalString = medalString + medalID + ", ";
        }
        
		Debug.Log("[API] - Sending off a Multimedal with params: " + medalString + ". Progress: " + progress.ToString());
        
        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "achievements", achievements }
        });
		
        string url = urlPrefix + "/api/achievements/multiple.json";
		
		ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);
		
		ProcessServerRequest(request, RequestType.POST_MEDALS, DeserializeJsonDictionary, a_Callback);
		
		return request;
	}
	#endregion

    #region FRIENDS LIST
    /// <summary>
    /// Requests one page of friends. For page 2 with 20 per page, the URL ends in
    /// "/api/friends.json?per_page=20&amp;page=2".
    /// </summary>
    public static ServerRequest GetFriendsList(int a_PageNumber = 1, Action<bool, ServerResponse> a_Callback = null, int a_PerPage = 20)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.GetFriendsList(a_PageNumber, a_Callback, a_PerPage);
            return null;
        }

        Debug.Log("Start Get Friends List Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/friends.json?per_page=" + a_PerPage.ToString() + "&page=" + a_PageNumber.ToString();

        // This command has no body.
        ServerRequest request = BuildGETRequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.GET_FRIENDS_LIST, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Pulls the friend array out of a friends-list response and stores the total and online counts
    /// in static fields on FriendsListGUI and CourtyardFriendsGUI. If any of the read keys is
    /// missing or not a boxed int, the cast throws and null is returned.
    /// </summary>
    public static System.Collections.Generic.Dictionary<string, object>[] ParseGetFriendsListResponseDict(Dictionary<string, object> a_ResponseDict)
    {
        try
        {
            Debug.Log("Parsing friends list response dictionary...");

            // Direct unboxing casts, so the deserializer must have produced int values. A long or
            // a string throws and sends control to the catch.
            int totalCount = (int)a_ResponseDict["total_count"];
            int totalOnline = (int)a_ResponseDict["total_online"];

            // These statics are written before the friends array is read, so the counts can be
            // updated even if the method later returns null.
            FriendsListGUI.m_NumberOfTotalFriends = totalCount;
            CourtyardFriendsGUI.m_NumberOnlineFriends = totalOnline;

            // per_page must be present and an int as well, since a missing key throws here and the
            // whole parse returns null.
            int perPage = (int)a_ResponseDict["per_page"];

            // An "as" cast, so a friends value of another type returns null without an exception.
            System.Collections.Generic.Dictionary<string, object>[] response = a_ResponseDict["friends"] as System.Collections.Generic.Dictionary<string, object>[];
            return response;
        }
        catch(Exception e)
        {
            Debug.LogError("Error parsing friends list response dictionary. Exception: " + e.Message);
        }

        return null;
    }

    /// <summary>
    /// Turns raw friend dictionaries into FriendProfileData objects. A null input gives an empty
    /// list, and each missing field falls back to a default such as -1, empty text or false.
    /// </summary>
    public static List<FriendProfileData> DecipherFriendsList(System.Collections.Generic.Dictionary<string, object>[] a_Friends)
    {
        List<FriendProfileData> friends = new List<FriendProfileData>();

        if(a_Friends == null)
        {
            return friends;
        }

        foreach(Dictionary<string, object> friend in a_Friends)
        {
            FriendProfileData newFriend = new FriendProfileData();

            newFriend.m_UserId = DatabaseBaseObject.GetValueFromDict<int>(friend, "user_id", -1);
            newFriend.m_UserName = DatabaseBaseObject.GetValueFromDict<string>(friend, "username", string.Empty);
            newFriend.m_Favourite = DatabaseBaseObject.GetValueFromDict<bool>(friend, "favorite", false);
            string gameStatus = DatabaseBaseObject.GetValueFromDict<string>(friend, "game_status", string.Empty);
            
            // "not set" is checked before Enum.Parse, since no GameStates name matches it.
            if(gameStatus == "not set")
            {
            	newFriend.m_GameStatus = JALVIBEXServerManager.GameStates.NOT_SET;
            }
            else
            {
	            try
	            {
		            // Enum.Parse is case-sensitive here, so "QUESTING" becomes QUESTING while
		            // "questing" fails. A numeric string such as "3" is also accepted and maps to
		            // MY_ROOM.
		            newFriend.m_GameStatus = (JALVIBEXServerManager.GameStates)Enum.Parse(typeof(JALVIBEXServerManager.GameStates), gameStatus);
		        }
		        catch
		        {
		        	// Any text that is not a GameStates name is treated as a room. For example,
		        	// "Forest" gives GREENHAVEN with m_CurrentRoom "Forest", and an empty status
		        	// also ends up here.
		        	newFriend.m_GameStatus = JALVIBEXServerManager.GameStates.GREENHAVEN;
		        	newFriend.m_CurrentRoom = gameStatus;
		        }
		    }

            DateTime lastActionAt = DateTime.MinValue;

            // Missing or unparsable text leaves the value at DateTime.MinValue, which the else
            // branch also assigns.
            if (DateTime.TryParse(DatabaseBaseObject.GetValueFromDict<string>(friend, "last_action_at", string.Empty), out lastActionAt))
            {
                newFriend.m_LastActionAt = lastActionAt;
            }
            else
            {
                newFriend.m_LastActionAt = DateTime.MinValue;
            }

            newFriend.m_Online = DatabaseBaseObject.GetValueFromDict<bool>(friend, "online", false);
            // True only for this exact description, the default that SetOnlineStatus sends.
            newFriend.m_PlayingGameWebsite = DatabaseBaseObject.GetValueFromDict<string>(friend, "website_status_description", string.Empty) == "playing game";

            // A friend with no active_character keeps the default m_ActiveCharacter and is still
            // added to the list after the warning.
            Dictionary<string, object> activeCharDict = DatabaseBaseObject.GetValueFromDict<Dictionary<string, object>>(friend, "active_character", null, true);

            if (activeCharDict != null)
            {
                FriendCharacterData character = new FriendCharacterData();

                character.m_CharacterId = DatabaseBaseObject.GetValueFromDict<int>(activeCharDict, "id", -1);
                character.m_Name = DatabaseBaseObject.GetValueFromDict<string>(activeCharDict, "name", string.Empty);
                character.m_Level = DatabaseBaseObject.GetValueFromDict<int>(activeCharDict, "level", -1);
                character.m_PetName = DatabaseBaseObject.GetValueFromDict<string>(activeCharDict, "pet_name", string.Empty);
                character.m_Region = DatabaseBaseObject.GetValueFromDict<string>(activeCharDict, "region_name", string.Empty);

                newFriend.m_ActiveCharacter = character;
            }
            else
            {
                Debug.LogWarning("Friend with username: " + newFriend.m_UserName + " doesn't have any active characters.");
            }

            friends.Add(newFriend);
        }

        return friends;
    }

    /// <summary>
    /// Asks for a one-item page, since the caller only needs the counts in the response, such as
    /// total_count.
    /// </summary>
    public static ServerRequest GetNumFriends(Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.GetNumFriends(a_Callback);
            return null;
        }

        Debug.Log("Start Get Number of Friends Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/friends.json?per_page=1&page=1";

        // This command has no body.
        ServerRequest request = BuildGETRequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.GET_NUM_FRIENDS, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Sends a friend invitation by username. Guests, as for all friend calls below, are passed to
    /// JALVIBEXLocalSaveManager.
    /// </summary>
    public static ServerRequest AddAsFriend(string a_UserName, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.AddAsFriend(a_UserName, a_Callback);
            return null;
        }

        Debug.Log("Start Add as Friend Request");

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "username", a_UserName },
        });

        string url = urlPrefix + "/api/friends/invitations.json";

        ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.ADD_FRIEND, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Pending invitations come back as a top-level array, read through the array deserializer.
    /// </summary>
    public static ServerRequest GetFriendRequests(Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.GetFriendRequests(a_Callback);
            return null;
        }

        Debug.Log("Start Get Requests List Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/friends/invitations.json";

        // This command has no body.
        ServerRequest request = BuildGETRequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.GET_FRIEND_REQUESTS, DeserializeJsonArrayOfDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Accepts with a POST to the invitation's accept URL and no body, so the body sent and hashed
    /// is "{}".
    /// </summary>
    public static ServerRequest AcceptFriendInvitation(int a_RequestId, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.AcceptFriendInvitation(a_RequestId, a_Callback);
            return null;
        }

        Debug.Log("Start Accept Friend Invitation Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/friends/invitations/" + a_RequestId.ToString() + "/accept.json";

        // This command has no body.
        ServerRequest request = BuildPOSTRequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.ACCEPT_FRIEND_REQUEST, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Rejecting deletes the invitation resource itself, sent as a POST with
    /// X-Http-Method-Override: DELETE.
    /// </summary>
    public static ServerRequest RejectFriendInvitation(int a_RequestId, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.RejectFriendInvitation(a_RequestId, a_Callback);
            return null;
        }

        Debug.Log("Start Reject Friend Invitation Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/friends/invitations/" + a_RequestId.ToString() + ".json";

        // This command has no body.
        ServerRequest request = BuildDELETERequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.DECLINE_FRIEND_REQUEST, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Removes by user id, not by invitation id.
    /// </summary>
    public static ServerRequest RemoveFriend(int a_UserId, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.RemoveFriend(a_UserId, a_Callback);
            return null;
        }

        Debug.Log("Start Remove Friend Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/friends/" + a_UserId.ToString() + ".json";

        // This command has no body.
        ServerRequest request = BuildDELETERequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.REMOVE_FRIEND, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// The blocked list is a top-level array, like the invitation list.
    /// </summary>
    public static ServerRequest GetBlockedList(Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.GetBlockedList(a_Callback);
            return null;
        }

        Debug.Log("Start Get Blocked List Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/friends/blocked.json";

        // This command has no body.
        ServerRequest request = BuildGETRequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.GET_BLOCKED_LIST, DeserializeJsonArrayOfDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Block and unblock share one URL. POST blocks, and DELETE (a POST with the override header)
    /// unblocks.
    /// </summary>
    public static ServerRequest BlockUser(int a_UserId, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.BlockUser(a_UserId, a_Callback);
            return null;
        }

        Debug.Log("Start Block User Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/friends/" + a_UserId.ToString() + "/block.json";

        // This command has no body.
        ServerRequest request = BuildPOSTRequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.BLOCK_USER, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    public static ServerRequest UnBlockUser(int a_UserId, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.UnBlockUser(a_UserId, a_Callback);
            return null;
        }

        Debug.Log("Start UnBlock User Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/friends/" + a_UserId.ToString() + "/block.json";

        // This command has no body.
        ServerRequest request = BuildDELETERequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.UNBLOCK_USER, DeserializeJsonDictionary, a_Callback);

        return request;
    }
    #endregion

    #region MULTIPLAYER
    /// <summary>
    /// Sends a multiplayer invite to a user id. Every field is sent as a string, including
    /// receiver_id and time_out.
    /// </summary>
    public static ServerRequest SendMultiplayerInvitation(int a_ReceiverId, string a_Message, string a_GameData, int a_TimeOut, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.SendMultiplayerInvitation(a_ReceiverId, a_Message, a_GameData, a_TimeOut, a_Callback);
            return null;
        }

        Debug.Log("Start Send Invitation Request");

        Dictionary<string, string> invitationData = new Dictionary<string, string>();

        invitationData.Add("receiver_id", a_ReceiverId.ToString());
        invitationData.Add("message", a_Message);
        invitationData.Add("game_data", a_GameData);
        invitationData.Add("time_out", a_TimeOut.ToString());
		
        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "invitation", invitationData }
        });

        string url = urlPrefix + "/api/multiplayer/invitations.json";

        ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.SEND_MULTIPLAYER_INVITE, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Invitations this user sent, returned as a top-level array.
    /// </summary>
    public static ServerRequest GetMySentMultiplayerInvitations(Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.GetMySentMultiplayerInvitations(a_Callback);
            return null;
        }

        Debug.Log("Start Get My Sent Invitations Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/multiplayer/invitations/sent_by_me.json";

        // This command has no body.
        ServerRequest request = BuildGETRequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.GET_SENT_MULTIPLAYER_INVITES, DeserializeJsonArrayOfDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Same URL as SendMultiplayerInvitation, but a GET, which lists invitations received by this
    /// user as an array.
    /// </summary>
    public static ServerRequest GetMyReceivedMultiplayerInvitations(Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.GetMyReceivedMultiplayerInvitations(a_Callback);
            return null;
        }

        Debug.Log("Start Get Received Invitations Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/multiplayer/invitations.json";

        // This command has no body.
        ServerRequest request = BuildGETRequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.GET_RECEIVED_MULTIPLAYER_INVITES, DeserializeJsonArrayOfDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Accept and decline are PUTs with no body, sent as POSTs with the override header.
    /// </summary>
    public static ServerRequest AcceptMultiplayerInvitation(int a_InvitationId, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.AcceptMultiplayerInvitation(a_InvitationId, a_Callback);
            return null;
        }

        Debug.Log("Start Accept Invitation Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/multiplayer/invitations/" + a_InvitationId.ToString() + "/accept.json";

        // This command has no body.
        ServerRequest request = BuildPUTRequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.ACCEPT_MULTIPLAYER_INVITE, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    public static ServerRequest DeclineMultiplayerInvitation(int a_InvitationId, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.DeclineMultiplayerInvitation(a_InvitationId, a_Callback);
            return null;
        }

        Debug.Log("Start Decline Invitation Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/multiplayer/invitations/" + a_InvitationId.ToString() + "/decline.json";

        // This command has no body.
        ServerRequest request = BuildPUTRequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.DECLINE_MULTIPLAYER_INVITE, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Reads the shared multiplayer wait time, which SubmitWaitTime reports to through the same URL
    /// via POST.
    /// </summary>
    public static ServerRequest GetGlobalWaitTime(Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.GetGlobalWaitTime(a_Callback);
            return null;
        }

        Debug.Log("Start Get Wait Time Request");

        // Work out the url of the request to create
        string url = urlPrefix + "/api/multiplayer/wait_time.json";

        // This command has no body.
        ServerRequest request = BuildGETRequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.GET_GLOBAL_WAIT_TIME, DeserializeJsonDictionary, a_Callback);

        return request;
    }
    
    /// <summary>
    /// Reports a wait time in seconds, as a string under wait_time.
    /// </summary>
    public static ServerRequest SubmitWaitTime(int a_WaitTime, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.SubmitWaitTime(a_WaitTime, a_Callback);
            return null;
        }

        Debug.Log("Start Send Wait Time Request");

        Dictionary<string, string> waitTimeData = new Dictionary<string, string>();

        waitTimeData.Add("seconds", a_WaitTime.ToString());

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "wait_time", waitTimeData }
        });

        string url = urlPrefix + "/api/multiplayer/wait_time.json";

        ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.SUBMIT_WAIT_TIME, DeserializeJsonDictionary, a_Callback);

        return request;
    }
    #endregion

    #region REGISTER/FORGOT PASSWORD

    /// <summary>
    /// Fetches the word categories for building a screen name. No token is sent, since the user may
    /// not have an account yet.
    /// </summary>
    public static ServerRequest GetUsernameCategories(Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.GetUsernameCategories(a_Callback);
            return null;
        }

        Debug.Log("Start Get Screen Name Categories/Words Request");

        string url = urlPrefix + "/plus/registration/screenname/categories.json";

        // The token-free GET overload, so this request carries no Auth-Token header.
        ServerRequest request = BuildGETRequest(url);

        ProcessServerRequest(request, RequestType.GET_USERNAME_CATEGORIES, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Sends two chosen words and receives the server's reply for that pair. The current user's
    /// token is attached if one exists.
    /// </summary>
    public static ServerRequest GetUsernameNumber(string a_FirstWord, string a_SecondWord, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.GetUsernameNumber(a_FirstWord, a_SecondWord, a_Callback);
            return null;
        }

        Debug.Log("Start Get Screen Name Number Request");

        Dictionary<string, string> screenNameDict = new Dictionary<string, string>();

        screenNameDict.Add("username_word_1", a_FirstWord);
        screenNameDict.Add("username_word_2", a_SecondWord);

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "screenname", screenNameDict },
        });

        string url = urlPrefix + "/plus/registration/screenname.json";

        ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.GET_USERNAME_NUMBER, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Registers an account from three username words plus password, confirmation and email. The
    /// body is hidden from the request log because its type is REGISTER_USER.
    /// </summary>
    public static ServerRequest RegisterUser(string a_Word1, string a_Word2, string a_Word3, string a_Pass, string a_PassConfirm, string a_Email, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.RegisterUser(a_Word1, a_Word2, a_Word3, a_Pass, a_PassConfirm, a_Email, a_Callback);
            return null;
        }

        Debug.Log("Start Register User Request");

        Dictionary<string, string> userDict = new Dictionary<string, string>();

        userDict.Add("password", a_Pass);
        userDict.Add("password_confirmation", a_PassConfirm);
        userDict.Add("email", a_Email);

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "username_word_1", a_Word1 },
            { "username_word_2", a_Word2 },
            { "username_word_3", a_Word3 },
            { "user", userDict }
        });

        string url = urlPrefix + "/plus/registration.json";

        ServerRequest request = BuildPOSTRequest(url, null, jsonData); // No Auth-Token, a token will be created for the username that is created here.

        ProcessServerRequest(request, RequestType.REGISTER_USER, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Starts account recovery by username and email. The log line prints both values in plain
    /// text.
    /// </summary>
    public static ServerRequest ForgotMyPassword(string a_Username, string a_Email, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.ForgotMyPassword(a_Username, a_Email, a_Callback);
            return null;
        }

        Debug.Log("Start Forgot my Password Request for username [" + a_Username + "], email [" + a_Email + "].");
        
        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "username", a_Username },
            { "email", a_Email }
        });

        string url = urlPrefix + "/plus/account_recovery.json";

        ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.FORGOT_PASSWORD, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Answers the recovery secret question. The body is hidden from the log because its type is
    /// SECRET_QUESTION.
    /// </summary>
    public static ServerRequest ForgotMyPasswordSecretQuestion(string a_Username, string a_Answer, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.ForgotMyPasswordSecretQuestion(a_Username, a_Answer, a_Callback);
            return null;
        }

        Debug.Log("Start Forgot my Password Request SQ for username [" + a_Username + "].");

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "username", a_Username },
            { "answer", a_Answer }
        });

        string url = urlPrefix + "/plus/account_recovery.json/kups.json";

        ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.SECRET_QUESTION, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    #endregion

    #region REDEEM CODE

    /// <summary>
    /// Redeems a plain code. It passes -1 for every number and null for every string, so the long
    /// overload sends only the code field.
    /// </summary>
    public static ServerRequest RedeemCode(string a_Code, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.RedeemCode(a_Code, a_Callback);
            return null;
        }

        // This overload already sent guests to the local manager, and the long overload repeats
        // the same check, so a guest never reaches a request here.
        return RedeemCode(a_Code, -1, -1, -1, -1, null, null, null, a_Callback);
    }

    /// <summary>
    /// Redeems a code with optional extra data. The extra fields are sent together or not at all.
    /// </summary>
    public static ServerRequest RedeemCode(string a_Code, int a_Fragment1ID, int a_Position1, int a_Fragment2ID, int a_Position2, string a_Word1, string a_Word2, string a_Signature, Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.RedeemCode(a_Code, a_Fragment1ID, a_Position1, a_Fragment2ID, a_Position2, a_Word1, a_Word2, a_Signature, a_Callback);
            return null;
        }

        Debug.Log("Start Redeem Code for Code [" + a_Code + "], other info [" + a_Fragment1ID + ", " + a_Position1 + ", " + a_Fragment2ID + ", " + a_Position2 + ", " + a_Word1 + ", " + a_Word2 + ", " + a_Signature + "].");

        Dictionary<string, object> redeemCodeDict = new Dictionary<string, object>();
        redeemCodeDict.Add("code", a_Code);

        // Any non-negative number or any non-null string adds all seven fields. For example,
        // a_Fragment1ID 5 with every other argument at its default sends 5 and three -1 values
        // alongside null words and signature.
        if (a_Fragment1ID >= 0 || a_Position1 >= 0 || a_Fragment2ID >= 0 || a_Position2 >= 0 || a_Word1 != null || a_Word2 != null || a_Signature != null)
        {
            redeemCodeDict.Add("fragment1_id", a_Fragment1ID);
            redeemCodeDict.Add("position1", a_Position1);
            redeemCodeDict.Add("fragment2_id", a_Fragment2ID);
            redeemCodeDict.Add("position2", a_Position2);
            redeemCodeDict.Add("word1", a_Word1);
            redeemCodeDict.Add("word2", a_Word2);
            redeemCodeDict.Add("signature", a_Signature);
        }

        // The dictionary is sent at the top level, with no wrapping key, unlike most other bodies.
        string jsonData = SerializeJsonDictionary(redeemCodeDict);

        string url = urlPrefix + "/api/redeem_code.json";

        ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.REDEEM_CODE, DeserializeJsonDictionary, a_Callback);

        return request;
    }
    #endregion

    #region NEWSLETTER REGISTRATION

    /// <summary>
    /// Subscribes an email and a parent's email to one fixed newsletter. This method has no guest
    /// check, so it always builds and sends a request.
    /// </summary>
    public static ServerRequest RegisterForNewsletter(string a_Email, string a_ParentsEmail, Action<bool, ServerResponse> a_Callback = null)
    {
        Debug.Log("Start Newsletter Subscription Request for email [" + a_Email + "], parent's email [" + a_ParentsEmail + "].");

        Dictionary<string, object> newsletterDict = new Dictionary<string, object>();
        newsletterDict.Add("email", a_Email);
        newsletterDict.Add("parents_email", a_ParentsEmail);
        // The newsletter list is a string array with one fixed name.
        newsletterDict.Add("newsletter_names", new string[] { "Spirit Animals" });

        string jsonData = SerializeJsonDictionary(new Dictionary<string, object>()
        {
            { "newsletter_subscription", newsletterDict }
        });

        string url = urlPrefix + "/api/newsletter-subscriptions.json";

        ServerRequest request = BuildPOSTRequest(url, currentUser.Token, jsonData);

        ProcessServerRequest(request, RequestType.REGISTER_FOR_NEWSLETTER, DeserializeJsonDictionary, a_Callback);
    
        return request;
    }

    #endregion

    #region DIGITIZABLES
    /// <summary>
    /// Fetches digitization status as a top-level array. The URL has no ".json" suffix.
    /// </summary>
    public static ServerRequest CheckDigitizationStatus(Action<bool, ServerResponse> a_Callback = null)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.CheckDigitizationStatus(a_Callback);
            return null;
        }

        // Work out the url of the request to create.
        string url = urlPrefix + "/api/digitizables";

        // This command has no body.
        ServerRequest request = BuildGETRequest(url, currentUser.Token);

        // Expecting an array of dictionaries.
        ProcessServerRequest(request, RequestType.CHECK_DIGITIZATION_STATUS, DeserializeJsonArrayOfDictionary, a_Callback);

        return request;
    }
    #endregion

    #region CRISP
    /// <summary>
    /// Checks content through a GET whose parameters are all appended to the query string. Every
    /// value is inserted as given, so the caller must pass text already fit for a URL.
    /// </summary>
    public static ServerRequest CrispCheckContent(string a_ApiKey, string a_Sender, string a_Receiver, string a_Content, string a_Policy, Action<bool, ServerResponse> a_Callback)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.CrispCheckContent(a_ApiKey, a_Sender, a_Receiver, a_Content, a_Policy, a_Callback);
            return null;
        }

        // None of these values is escaped here, unlike the Reason value in CrispReportPlayer.
        string url = urlPrefix + "/api/crisp/rmf/check_content?APIKey=" + a_ApiKey + "&Sender=" + a_Sender + "&Receiver=" + a_Receiver + "&Content=" + a_Content + "&Policy=" + a_Policy;

        ServerRequest request = BuildGETRequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.CRISP_CHECK_CONTENT, DeserializeJsonDictionary, a_Callback);

        return request;
    }

    /// <summary>
    /// Reports a player through a GET whose query string carries the sender, the reported handle
    /// and the reason.
    /// </summary>
    public static ServerRequest CrispReportPlayer(string a_ApiKey, string a_ThisUserID, string a_Offender, string a_Message, Action<bool, ServerResponse> a_Callback)
    {
        if (CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXLocalSaveManager.CrispReportPlayer(a_ApiKey, a_ThisUserID, a_Offender, a_Message, a_Callback);
            return null;
        }

        string url = urlPrefix + "Rmf/AbuseReport?APIKey=" + a_ApiKey + "&Sender=" + a_ThisUserID + "&HandleReported=" + a_Offender + "&Reason=" + WWW.EscapeURL(a_Message);

        ServerRequest request = BuildGETRequest(url, currentUser.Token);

        ProcessServerRequest(request, RequestType.CRISP_REPORT_PLAYER, DeserializeJsonDictionary, a_Callback);

        return request;
    }
    #endregion
}
