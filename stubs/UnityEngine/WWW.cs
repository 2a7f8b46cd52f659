// Stand-in for the Unity engine (UnityEngine.WWW, WWWForm): real HTTP through HttpClient on a background task
// (GET, or POST when there is a body), file:// URLs read from disk; isDone turns true when the answer is in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public partial class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly string m_Url;
		volatile bool m_IsDone;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		float m_UploadProgress;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			Dictionary<string, string> h = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
			System.Threading.Interlocked.Increment(ref s_InFlight);
			Task.Run(() => Fetch(MapHost(url), postData, h));
		}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = LocalPath(url);
					if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
					else if (Directory.Exists(path)) m_Bytes = new byte[0];
					else m_Error = "Couldn't open file " + path;
					return;
				}
				using (HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
				{
					string contentType = null;
					if (postData != null)
					{
						req.Content = new ByteArrayContent(postData);
						contentType = "application/x-www-form-urlencoded";
					}
					foreach (KeyValuePair<string, string> kv in headers)
					{
						if (string.Equals(kv.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = kv.Value; continue; }
						if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && req.Content != null)
							req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
					}
					if (req.Content != null && contentType != null)
						req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
					m_UploadProgress = 1f;
					using (HttpResponseMessage resp = await s_Client.SendAsync(req).ConfigureAwait(false))
					{
						Dictionary<string, string> rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						rh["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> kv in resp.Headers) rh[kv.Key] = string.Join(", ", kv.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> kv in resp.Content.Headers) rh[kv.Key] = string.Join(", ", kv.Value);
						m_ResponseHeaders = rh;
						m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						if (!resp.IsSuccessStatusCode)
							m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				m_IsDone = true;
				System.Threading.Interlocked.Decrement(ref s_InFlight);
			}
		}

		public override bool keepWaiting { get { return !m_IsDone; } }

		public string url { get { return m_Url; } }
		public bool isDone { get { return m_IsDone; } }
		/// <summary>
		/// Before the answer is in this stub always gives 0, and after it always gives 1. Unity
		/// instead reports progress that rises between 0 and 1 during the download.
		/// </summary>
		public float progress { get { return m_IsDone ? 1f : 0f; } }
		public string error { get { return m_IsDone ? m_Error : null; } }
		public byte[] bytes { get { return m_IsDone ? m_Bytes : new byte[0]; } }
		public Dictionary<string, string> responseHeaders { get { return m_IsDone ? m_ResponseHeaders : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); } }
		public ThreadPriority threadPriority { get; set; }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		/// <summary>
		/// This stub does nothing here, so a request that is still running goes on to its end on
		/// the background task. Unity stops a WWW that is still downloading when it is disposed and
		/// frees its resources.
		/// </summary>
		public void Dispose() { }

		static string LocalPath(string url)
		{
			return Uri.UnescapeDataString(url.Substring("file://".Length));
		}

		// The answer read as an image (blank if it is none).
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		// The answer read as an asset bundle: a zip archive, or for a file:// URL also a folder.
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_IsDone || m_Error != null) return null;
				if (m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return AssetBundle.FromPath(LocalPath(m_Url));
				return AssetBundle.FromArchive(m_Bytes, Path.GetFileNameWithoutExtension(new Uri(m_Url).AbsolutePath));
			}
		}

		// No cache is kept: the bundle is fetched again each time.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		/// <summary>
		/// This stub ignores crc as well as version, so the bundle is never checked against it.
		/// Unity fails the load when a nonzero crc doesn't match the downloaded bundle.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			return new WWW(url);
		}

		public static string EscapeURL(string s)
		{
			return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
		}

		public static string UnEscapeURL(string s)
		{
			return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
		}
	}

	public class WWWForm
	{
		readonly List<string> m_Names = new List<string>();
		readonly List<byte[]> m_Values = new List<byte[]>();
		readonly List<string> m_FileNames = new List<string>();
		readonly List<string> m_Types = new List<string>();
		readonly string m_Boundary = "----StandInFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
		bool m_Multipart;

		public void AddField(string fieldName, string value)
		{
			AddField(fieldName, value, Encoding.UTF8);
		}

		public void AddField(string fieldName, string value, Encoding e)
		{
			m_Names.Add(fieldName);
			m_Values.Add(e.GetBytes(value ?? string.Empty));
			m_FileNames.Add(null);
			m_Types.Add(null);
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			AddBinaryData(fieldName, contents, null, null);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			AddBinaryData(fieldName, contents, fileName, null);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_Multipart = true;
			m_Names.Add(fieldName);
			m_Values.Add(contents ?? new byte[0]);
			m_FileNames.Add(fileName ?? fieldName + ".dat");
			m_Types.Add(mimeType ?? "application/octet-stream");
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream ms = new MemoryStream();
				if (!m_Multipart)
				{
					for (int i = 0; i < m_Names.Count; i++)
					{
						string part = (i > 0 ? "&" : "") + WWW.EscapeURL(m_Names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_Values[i]));
						byte[] b = Encoding.ASCII.GetBytes(part);
						ms.Write(b, 0, b.Length);
					}
					return ms.ToArray();
				}
				for (int i = 0; i < m_Names.Count; i++)
				{
					StringBuilder sb = new StringBuilder();
					sb.Append("--").Append(m_Boundary).Append("\r\n");
					sb.Append("Content-Disposition: form-data; name=\"").Append(m_Names[i]).Append('"');
					if (m_FileNames[i] != null) sb.Append("; filename=\"").Append(m_FileNames[i]).Append('"');
					sb.Append("\r\n");
					sb.Append("Content-Type: ").Append(m_Types[i] ?? "text/plain; charset=\"utf-8\"").Append("\r\n\r\n");
					byte[] head = Encoding.UTF8.GetBytes(sb.ToString());
					ms.Write(head, 0, head.Length);
					ms.Write(m_Values[i], 0, m_Values[i].Length);
					ms.Write(new byte[] { 13, 10 }, 0, 2);
				}
				byte[] end = Encoding.ASCII.GetBytes("--" + m_Boundary + "--\r\n");
				ms.Write(end, 0, end.Length);
				return ms.ToArray();
			}
		}
	}
}
