/*
 * Grants a random legendary piece of equipment when saved tutorial data flags a legendary unlock,
 * then shows a popup announcing it. Start gathers droppable weapons and armour of rarity 3 whose
 * equipment level equals the player's level capped at 40. It adds one random pick to the
 * inventory, opens the popup and turns NPC outlines off. The unlock flag is cleared whether or not
 * an item was found. LegendPopupClosed hides the popup, restores outlines and saves tutorial
 * screens to the server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LegendaryUnlockedPopup : MonoBehaviour
{
    public GameObject m_PopupParent;

	public GameObject m_WindowPopup;
	public UILabel m_WindowTitle;
	public UILabel m_WindowDesc;

    // Use this for initialization
    void Start()
    {
        int currentLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        // Candidate items use the player's level capped at 40. For example, level 45 looks for
        // level-40 items, and level 12 looks for level-12 items.
        int checkLevel = Mathf.Min ( currentLevel, 40 );
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_LegendaryUnlocked)
        {
            List < DatabaseEquipment > possibleItems = new List < DatabaseEquipment > ();
            foreach (DatabaseEquipment a_Equipment in DatabaseManagerSpiritAnimals.m_DatabaseData.GetAllEquipment())
            {
                if ( !a_Equipment.GetItemDroppable() )
                {
                    continue;
                }

                // Only items with rarity 3 at exactly the capped level qualify, and only if they
                // are weapons or armour.
                if ( a_Equipment.GetItemRarity() == 3 && a_Equipment.GetEQLevel() == checkLevel )
                {
                    if ( a_Equipment is DatabaseWeapon || a_Equipment is DatabaseArmour )
                    {
                        possibleItems.Add ( a_Equipment );
                    }
                }
            }

            if ( possibleItems.Count > 0 ) 
            {
                // The int overload of Random.Range excludes its upper bound, so the index runs
                // from 0 to Count - 1.
                DatabaseEquipment newEquipment = possibleItems [ UnityEngine.Random.Range ( 0, possibleItems.Count ) ];
         
                Debug.Log( "Player received Item (lvlUP): " + newEquipment.GetItemTag () + ", with Name: " + newEquipment.GetItemName () + "!" );
				adv_InventoryManager.m_InventManager.AddItem ( newEquipment.GetItemTag () );

                m_PopupParent.SetActive(true);

                m_WindowTitle.text = "New Legendary Item!";

                // The bracketed code before "Armory" and the [-] after it are NGUI color markup
                // around that word.
                m_WindowDesc.text = "You've reached level " + PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level + " and have acquired a new legendary item! Visit the [BCF5A9]Armory[-] in the courtyard to equip it for your next quest.";
			
                m_WindowPopup.SetActive(true);

                NPCOutline.m_EnableNPCOutlines = false;
            }
            else
            {
                // When nothing qualifies, no item is given and no popup appears, but the flag
                // below is still cleared.
                Debug.LogError("No legendary item to give to player...");
            }

            PersistentPlayerData.m_PlayerData.m_TutorialData.m_LegendaryUnlocked = false;
        }
    }

    public void LegendPopupClosed()
    {
        NPCOutline.m_EnableNPCOutlines = true;

        m_WindowPopup.SetActive(false);
        m_PopupParent.SetActive(false);

        PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);
    }
}
