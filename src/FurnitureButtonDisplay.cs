/*
 * Represents one furniture choice in the lair customiser UI. It forwards presses by tag and shows
 * a hover tooltip built from its furniture data and icon.
 */
using UnityEngine;

public class FurnitureButtonDisplay : MonoBehaviour
{
    public UILabel m_FurnitureSize;
    public UILabel m_FurnitureName;
    public UITexture m_FurnitureIcon;
	public GameObject m_BannerGroup;
	public adv_Furniture m_Furniture;
	public string m_FurnitureTag;
	public LairCustomiser m_LairCustomiser;
	
	public bool m_IsEnabled = true;

	private void Pressed ()
	{
        // When disabled, a press is ignored, but hovering still shows the tooltip.
        if(m_IsEnabled)
        {
		    m_LairCustomiser.FurniturePressed(m_FurnitureTag);
        }
	}

	public void ShowBanner(bool a_Show) 
	{ 
		m_BannerGroup.SetActive(a_Show);
	}
	
	/// <summary>
	/// Leaving the button hides the tooltip after a delay rather than at once.
	/// </summary>
	private void OnHover(bool isOver)
	{
		if( isOver == true )
		{
			HoverTooltip.instance.InitGeneralItem( m_Furniture, m_FurnitureIcon.mainTexture );
		}
		else
		{		
			HoverTooltip.instance.HideDelayed();
		}
	}
	
}
