// Stand-in for the Unity engine (UnityEngine.WWW): a stand-in-only table, filled by the start's
// settings, that points the server addresses the code names at the servers of this machine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class WWW
	{
		/// <summary>Address prefix the code names -> the address the start's settings give for it.</summary>
		public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>();

		static string MapHost(string url)
		{
			if (url != null)
				foreach (KeyValuePair<string, string> kv in HostMap)
					if (url.StartsWith(kv.Key, StringComparison.OrdinalIgnoreCase))
						return kv.Value + url.Substring(kv.Key.Length);
			return url;
		}
	}
}
