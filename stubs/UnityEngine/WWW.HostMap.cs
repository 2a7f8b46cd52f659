// Stand-in for the Unity engine (UnityEngine.WWW): stand-in-only members for the start: a table, filled
// by its settings, that points the server addresses the code names at the servers of this machine, and
// the count of requests in flight.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class WWW
	{
		/// <summary>Address prefix the code names -> the address the start's settings give for it.</summary>
		public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>();

		static int s_InFlight;

		/// <summary>Requests sent and not yet answered (stand-in only: the start lets real time pass
		/// while there are some, as the network would take).</summary>
		public static int InFlight { get { return s_InFlight; } }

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
