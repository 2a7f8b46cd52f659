/*
 * Plain data holders: a ServerRequest carries one request's target, payload and retry count; a
 * ServerResponse pairs it with parsed results.
 */
using System.Collections.Generic;
using UnityEngine;

public class ServerRequest
{
	public WWW m_WWW;
	public WWWForm m_WWWForm;
	public int RetryCount { get; set; }
	public RequestType m_RequestType;
	public string m_URL;
	public string m_Token;
	public string m_JsonData;
	public string m_Method;
	public Dictionary<string, string> m_PostData;
	public Dictionary<string, byte[]> m_BinaryPostData;
}

public class ServerResponse
{
	public ServerRequest m_ServerRequest;
	public Dictionary<string, object> m_ResponseDict;
	public bool m_Success;
	/// <summary>
	/// Status and error start empty rather than null.
	/// </summary>
	public string m_Status = string.Empty;
	public string m_Error = string.Empty;
}
