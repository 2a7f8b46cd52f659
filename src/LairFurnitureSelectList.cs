/*
 * Fills a scrolling grid with one button per furniture item, copying icon, name, footprint and
 * item data onto each button, then lays out the grid and resets the scroll position.
 */
using UnityEngine;

public class LairFurnitureSelectList : MonoBehaviour 
{
	public LairCustomiser m_LairCustomiser;
	public UIDraggablePanel m_DraggablePanel;
	public UIGrid m_Grid;
	public FurnitureButtonDisplay m_FurnitureButtonPrefab;
	
	public void SpawnButtonsFromInventoryFurniture(DatabaseFurniture[] a_Furniture, Texture2D[] a_Icons)
	{
		for (int i = 0; i < a_Furniture.Length; i++)
		{
			DatabaseFurniture _CurrentFurniture = a_Furniture[i];
			
			FurnitureButtonDisplay newButton = (FurnitureButtonDisplay)Instantiate(m_FurnitureButtonPrefab);
			newButton.transform.parent = m_Grid.transform;
			newButton.transform.localPosition = Vector3.zero;
			newButton.transform.localScale = Vector3.one;
			
			// a_Icons is read at the same index as a_Furniture, so it must have at least as many
			// entries.
			newButton.m_FurnitureIcon.mainTexture = a_Icons[i];
			newButton.m_FurnitureTag = _CurrentFurniture.GetItemTag();
			newButton.m_FurnitureName.text = _CurrentFurniture.GetSingularName();
			// Shows the footprint as width then length, e.g. 2x3.
			newButton.m_FurnitureSize.text = _CurrentFurniture.GetWidth().ToString() + "x" + _CurrentFurniture.GetLength().ToString();
			newButton.m_LairCustomiser = m_LairCustomiser;
			newButton.ShowBanner(false);
			newButton.m_Furniture = _CurrentFurniture.ToItem() as adv_Furniture;
		}
		
		m_Grid.Reposition();
		m_DraggablePanel.ResetPosition();
	}
} // End of LairFurnitureSelectList() ---------------------------
