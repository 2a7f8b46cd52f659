/*
 * Shows a titled item with a checkmark: setting the state toggles the checkmark and, when checked,
 * tints the background, and the whole box can be hidden.
 */
using UnityEngine;

public class QuestItemCheckmark : MonoBehaviour
{
	private bool m_Checked = false;

	public UILabel m_Title;

	public GameObject m_CheckmarkObject;

	public UISlicedSprite m_BackgroundToTint;

	public Color m_CheckedBackgroundTint;

	public GameObject m_CheckmarkBox;

	public void InitiateItem (bool a_CheckState, string a_Title)
	{
		m_Title.text = a_Title;
		SetCheckedState(a_CheckState);
	}


	public void SetCheckedState(bool a_CheckState)
	{
		m_Checked = a_CheckState;

		DoCheckmark();
	
	}

	public void DoCheckmark()
	{

		m_CheckmarkObject.SetActive(m_Checked);
		
		// The tint is applied only when checked; unchecking leaves the background color unchanged.
		if(m_BackgroundToTint != null && m_Checked)
		{
			m_BackgroundToTint.color = m_CheckedBackgroundTint;
		}
	}

	public void HideEntireCheckBox(bool a_Hide)
	{
		if(m_CheckmarkBox != null)
		{
			m_CheckmarkBox.SetActive(!a_Hide);
		}

		// Showing the box shows the checkmark only when m_Checked.
		m_CheckmarkObject.SetActive(!a_Hide && m_Checked);
	}

}
