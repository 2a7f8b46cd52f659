/*
 * On Awake, writes a fixed version string into the assigned label, if one is set.
 */
using UnityEngine;

public class VersionNumberLabel : MonoBehaviour
{
	public UILabel m_Label;
	
	
	void Awake () 
	{
		if(m_Label != null)
			m_Label.text = "v1.6.6";
	}
}
