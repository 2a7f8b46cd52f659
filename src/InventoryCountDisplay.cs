/*
 * On each enable, shows the non-special item count against the initial container size, red once
 * full and white otherwise, then the special item count in yellow.
 */
using UnityEngine;

public class InventoryCountDisplay : MonoBehaviour
{
	public UILabel m_InfoLabel;

	public void OnEnable()
	{
		int containerSize = ConstantsHolder.instance.GetByTag("Initial_Container_Size").m_Integer;
		int itemCount = adv_InventoryManager.m_InventManager.NumItemsNoSpecials();
		int specialCount = adv_InventoryManager.m_InventManager.NumSpecialItems();
		bool isFull = itemCount >= containerSize;
		m_InfoLabel.text = "Item Count: " + (isFull ? "[FF3333]" : "[FFFFFF]") + itemCount + "/" + containerSize + "[-]  Specials: [FFFF00]" + specialCount + "[-]";
	}
}
