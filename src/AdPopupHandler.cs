/*
 * On each enable this shows the first book advert, points the click callback at the destination's
 * ClickedBook1 and records an impression. A visit records a click, runs that callback once, clears
 * it and hides the popup; closing only hides it.
 */
using System;
using UnityEngine;

public class AdPopupHandler : MonoBehaviour
{
	public UITexture m_Texture;
	public Texture2D m_Book1Ad;
	public Texture2D m_Book4Ad;
	public Texture2D m_Maze1Ad;
	public AboutTheBooks m_DestinationHandler;
	
	private event Action m_ToCall;
	
	private void	OnEnable()
	{
		m_Texture.mainTexture = m_Book1Ad;
		// Each enable sets the handler afresh, so it never stacks up across showings.
		m_ToCall = m_DestinationHandler.ClickedBook1;
		AppMeasurementBinding.SpiritAnimals_Mobile_GlobalPopup_Impression("Popup_Book1_v04");
	}
	
	private void	VisitPressed()
	{
		AppMeasurementBinding.SpiritAnimals_Mobile_GlobalPopup_Click("Popup_Book1_v04");
		if(this.m_ToCall != null)
		{
			this.m_ToCall();
		}
		
		this.m_ToCall = null;
		this.gameObject.SetActive(false);
	}
	
	private void	Close()
	{
		this.gameObject.SetActive(false);
	}
}
