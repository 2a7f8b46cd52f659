// Stand-in for the Adobe Mobile analytics SDK (com.adobe.mobile.ADBMobile): nothing is sent anywhere; each call is
// written to the log with its data.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace com.adobe.mobile
{
	public class ADBMobile
	{
		public static void SetContext()
		{
			Debug.Log("[ADBMobile] SetContext");
		}

		public static void CollectLifecycleData()
		{
			Debug.Log("[ADBMobile] CollectLifecycleData");
		}

		public static void PauseCollectingLifecycleData()
		{
			Debug.Log("[ADBMobile] PauseCollectingLifecycleData");
		}

		/// <summary>
		/// Only the flag is logged here; the Adobe SDK switches its own debug output with it, while
		/// this stub logs every call either way.
		/// </summary>
		public static void SetDebugLogging(bool enabled)
		{
			Debug.Log("[ADBMobile] SetDebugLogging " + enabled);
		}

		public static void SetUserIdentifier(string userIdentifier)
		{
			Debug.Log("[ADBMobile] SetUserIdentifier " + userIdentifier);
		}

		public static void TrackState(string state, Dictionary<string, object> contextData)
		{
			Debug.Log("[ADBMobile] TrackState " + state + Describe(contextData));
		}

		public static void TrackAction(string action, Dictionary<string, object> contextData)
		{
			Debug.Log("[ADBMobile] TrackAction " + action + Describe(contextData));
		}

		static string Describe(Dictionary<string, object> contextData)
		{
			if (contextData == null || contextData.Count == 0)
			{
				return string.Empty;
			}
			StringBuilder text = new StringBuilder(" {");
			bool first = true;
			foreach (KeyValuePair<string, object> pair in contextData)
			{
				text.Append(first ? " " : ", ");
				text.Append(pair.Key).Append('=').Append(pair.Value);
				first = false;
			}
			return text.Append(" }").ToString();
		}
	}
}
