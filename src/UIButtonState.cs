/*
 * Turns hover and press events into NORMAL, OVER or ACTIVE; releasing a press returns to OVER
 * while still hovered.
 */
using UnityEngine;

public class UIButtonState : MonoBehaviour
{
	public ButtonState m_State;
	
	private bool m_IsOver = false;
	
	void OnHover (bool isOver)
	{
		m_IsOver = isOver;
		if (isOver)
			m_State = ButtonState.OVER;
		else if (m_State == ButtonState.OVER)
			m_State = ButtonState.NORMAL;
	}
	
	void OnPress (bool isPressed)
	{
		if (isPressed)
			m_State = ButtonState.ACTIVE;
		else if (m_IsOver)
			m_State = ButtonState.OVER;
		else
			m_State = ButtonState.NORMAL;
	}
}
