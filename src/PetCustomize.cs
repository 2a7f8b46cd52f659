/*
 * Tags an object with an armour length; MID is an alias of MEDIUM.
 */
using UnityEngine;

public class ArmourLength : MonoBehaviour {

	public Armour_Length m_Length;
}

public enum Armour_Length
{
	NONE        = -1,
	SHORT       = 0,
	MEDIUM      = 1,
	MID         = MEDIUM,
	LONG        = 2
}
