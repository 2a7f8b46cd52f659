/*
 * Holds references to two experience sliders and one label, with no logic.
 */
using UnityEngine;

public class DungeonExpBars : MonoBehaviour {
	public UISlider m_ExpBar;
	public UISlider m_DynamicExpBar;
	public UILabel m_ExpLabel;
}
