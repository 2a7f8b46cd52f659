/*
 * Shows a set of objects while the pointer hovers over this UI element and hides them on exit. A
 * TurnedOn event fires each time they are shown.
 */
using UnityEngine;
using System;

public class TurnOnGameObjectHover : MonoBehaviour 
{
	public GameObject[] m_GameObjectsToShow;

	public bool m_IsEnabled = true;

    /// <summary>
    /// Raised only when objects are shown, never when they are hidden.
    /// </summary>
    public event Action<GameObject[]> TurnedOn;    
	
	void OnHover(bool isOver)
	{
		if( m_IsEnabled )
		{
			if(isOver == true)
			{
				// Every array entry must be set, because each one is activated without a null
				// check.
				GameObject[] objectsToShow = m_GameObjectsToShow;
				foreach(GameObject obj in objectsToShow)
				{
					obj.SetActive(true);
				}      

                if (TurnedOn != null) 
                {
                    TurnedOn(objectsToShow);
                }
			}
			else
			{
				GameObject[] objectsToShow = m_GameObjectsToShow;
				foreach(GameObject obj in objectsToShow)
				{
					obj.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Disabling hides the objects at once. Enabling does not show them until the next hover.
	/// </summary>
	public void SetEnabled( bool a_Enabled )
	{
		m_IsEnabled = a_Enabled;
		
		if( !a_Enabled )
		{
			GameObject[] objectsToShow = m_GameObjectsToShow;
			foreach(GameObject obj in objectsToShow)
			{
				obj.SetActive(false);
			}
		}
	}
}
