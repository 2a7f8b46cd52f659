/*
 * Looks up an item in the item database by tag or display name, shows its details in a label, and
 * lets the user add the found item to the inventory. Search fills m_FoundItem and Give reads it,
 * so Give only adds an item after a search has found one. Search results go to this window's
 * label, while Give writes straight to CheatManager's log label.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheatManagerItemSearch : MonoBehaviour
{
    public UIInput m_SearchField;
    public UILabel m_ItemDescription;
    public CheatManager m_Manager;

    private adv_Item m_FoundItem;

    private void OnEnable()
    {
        // The description is blanked each time the window opens.
        m_ItemDescription.text = string.Empty;
    }

    private void Search()
    {
        DatabaseItem itemFound = null;
        // Lowercasing both sides makes every comparison case-insensitive.
        string textToSearch = m_SearchField.text.ToLower();
        List<DatabaseItem> allPartialTextFinds = new List<DatabaseItem>();
        // first gather up all potentials
        foreach (DatabaseItem currItem in DatabaseManagerSpiritAnimals.m_DatabaseData.m_ItemsDatabase)
        {
            // An empty search text is contained in every string, so it gathers the whole database.
            if (currItem.GetItemTag().ToLower().Contains(textToSearch) || currItem.GetItemName().ToLower().Contains(textToSearch))
            {
                allPartialTextFinds.Add(currItem);
            }
        }
        // now look through them to check for exact matches which will override partial ones
        foreach (DatabaseItem currItem in allPartialTextFinds)
        {
            // An exact tag or name match takes priority over partial ones, and the first in
            // database order wins.
            if (currItem.GetItemTag().ToLower() == textToSearch || currItem.GetItemName().ToLower() == textToSearch)
            {
                itemFound = currItem;
                break;
            }
        }
        // Grab a random partial match if we don't have an exact one
        if (itemFound == null && allPartialTextFinds.Count > 0)
        {
            // Random.Range leaves out the upper bound; searching for sword with no exact match
            // picks any item whose tag or name contains sword.
            itemFound = allPartialTextFinds[Random.Range(0, allPartialTextFinds.Count)];
        }

        // Now use the item tag translator to get the EQ item & display it's info
        if (itemFound != null)
        {
            adv_Item itemGot = itemFound.ToItem();
            m_ItemDescription.text = "Item found:\nTag: " + itemGot.m_ItemTag + "\nName: " + itemGot.m_Name + "\nValue: " + itemGot.m_ItemValue;
            // Equipment adds its level plus DPS for weapons; any other equipment is cast to armour
            // for its overall armour and weight class, and anything other than LIGHT is shown as
            // Heavy.
            if (itemGot is adv_Equipment)
            {
                adv_Equipment equip = itemGot as adv_Equipment;
                m_ItemDescription.text += "\nLevel: " + equip.m_Level;

                if (equip is adv_Weapon)
                {
                    adv_Weapon weap = equip as adv_Weapon;
                    m_ItemDescription.text += "\nDPS: " + weap.GetDPS();
                }
                else
                {
                    adv_Armour armour = equip as adv_Armour;
                    m_ItemDescription.text += "\nArmor: " + armour.OverallArmour() + "\nType: " + (armour.m_WeightClass == ArmourWeight.LIGHT ? "Light" : "Heavy");
                }
            }
            else if (itemGot is adv_Furniture)
            {
                // Furniture shows its level requirement and bond amount.
                adv_Furniture furn = itemGot as adv_Furniture;
                m_ItemDescription.text += "\nLevel: " + furn.m_LevelReq;
                m_ItemDescription.text += "\nBond Amount: " + furn.m_BondAmount;
            }

            // Kept for Give; a failed search clears it.
            m_FoundItem = itemGot;
        }
        else
        {
            m_ItemDescription.text = "Item not found...";
            m_FoundItem = null;
        }
    }

    private void ClearText()
    {
        m_SearchField.ClearInput();
    }

    private void Give()
    {
        if (m_FoundItem != null)
        {
            // Adds a single copy of the found item by its tag.
            adv_InventoryManager.m_InventManager.AddItem(m_FoundItem.m_ItemTag, 1, true, true);
            CheatManager.instance.m_LogLabel.text = "LOG: Item (" + m_FoundItem.m_Name + ") added to inventory!";
        }
        else
        {
            CheatManager.instance.m_LogLabel.text = "LOG: No Item to give!";
        }
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }
}
