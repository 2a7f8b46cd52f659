// Stand-in for the Photon client library (ExitGames.Client.Photon): the property table and the debug levels, kept in memory.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	/// <summary>
	/// Key/value table used for room and player properties. As in the library, reading a key that
	/// is not there gives null instead of throwing.
	/// </summary>
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }

		public Hashtable(int x) : base(x) { }

		public new object this[object key]
		{
			get
			{
				object value;
				TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}

		public override string ToString()
		{
			return ToStringFull();
		}

		/// <summary>Every entry with the type names of key and value.</summary>
		public string ToStringFull()
		{
			List<string> entries = new List<string>();
			foreach (KeyValuePair<object, object> entry in this)
			{
				entries.Add("(" + (entry.Key == null ? "null" : entry.Key.GetType().Name) + ")" + entry.Key + "=(" + (entry.Value == null ? "null" : entry.Value.GetType().Name) + ")" + entry.Value);
			}
			return "{" + string.Join(", ", entries.ToArray()) + "}";
		}
	}

	public enum DebugLevel : byte
	{
		OFF = 0,
		ERROR = 1,
		WARNING = 2,
		INFO = 3,
		ALL = 5
	}
}
