// Stand-in for the Unity engine (UnityEngine.Animator, AnimatorStateInfo): the parameters are kept in memory. There is
// no state machine (no controller asset is loaded), so no transition is ever in progress.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string m_Name;   // null: no state

		public bool IsName(string name)
		{
			return m_Name != null && m_Name == name;
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value)
		{
			m_Bools[name] = value;
		}

		// The state a transition is heading to; with no state machine there is none.
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}
	}
}
