// Stand-in for the MeleeWeaponTrail plug-in (the swoosh drawn behind a swung weapon): a plain component that keeps
// whether it emits; nothing is drawn.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	bool m_Emit = true;

	public bool Emit
	{
		get { return m_Emit; }
		set { m_Emit = value; }
	}
}
