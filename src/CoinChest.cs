/*
 * Holds a gold total gathered from furniture income and shows it with a sparkle effect and an
 * optional label. CalculateFurnitureGold sets the total, and MoneyIndicatorOn/Off show or hide the
 * cue. PickUpMoney pays the total to the player, tells every furniture piece it was collected and
 * clears the chest. The sparkle object is required for both showing and collecting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CoinChest : MonoBehaviour
{
    public Vector3 m_PositionOffset = Vector3.zero;
    private Vector3 m_OriginalOffset;

    public int m_Gold;
    public GameObject m_Sparklies;

    [HideInInspector]
    public UILabel m_GoldAmountText;

    void Awake()
    {
        m_OriginalOffset = m_PositionOffset;
        // Looks for a child with this exact name. If none is found, the inspector-assigned value
        // is kept.
        Transform sparkliesTransform = transform.Find("particle-GoldSparklies");
        if(sparkliesTransform != null)
        {
            m_Sparklies = sparkliesTransform.gameObject;
        }
    }
    
    void Update()
    {

    }

    /// <summary>
    /// Resets the total and then adds each entry floored to a whole number. For example, [2.7, 1.2]
    /// adds 2 + 1 = 3. A negative entry such as -0.5 floors to -1. Null lists are skipped.
    /// </summary>
    public void CalculateFurnitureGold(List<float> a_FurnitureMoney, List<float> a_WallFurnitureMoney)
    {
        Debug.Log("Calculating furniture gold");

        m_Gold = 0;
        
        if(a_FurnitureMoney != null)
        {
            for (int i = 0; i < a_FurnitureMoney.Count; i++)
            {
                int addGold = Mathf.FloorToInt(a_FurnitureMoney[i]);
                Debug.Log("Adding " + addGold + " gold to coin chest");
                m_Gold += addGold;
            }
        }

        if(a_WallFurnitureMoney != null)
        {
            for (int i = 0; i < a_WallFurnitureMoney.Count; i++)
            {
                int addGold = Mathf.FloorToInt(a_WallFurnitureMoney[i]);
                Debug.Log("Adding " + addGold + " gold to coin chest");
                m_Gold += addGold;
            }
        }
    }

    /// <summary>
    /// Nothing shows unless the sparkle object exists. The label is left blank when the total is
    /// below 1.
    /// </summary>
    public void MoneyIndicatorOn()
    {
        if (m_Sparklies != null)
        {
            m_Sparklies.SetActive(true);
            if (m_GoldAmountText != null)
            {
                m_GoldAmountText.gameObject.SetActive(true);
                int amount = CurrentGold();
                if (amount >= 1)
                {
                    m_GoldAmountText.text = "+ " + amount.ToString() + " Gold!";
                }
                else
                {
                    m_GoldAmountText.text = String.Empty;
                }
            }
        }
    }

    public void MoneyIndicatorOff()
    {
        if (m_Sparklies != null)
        {
            m_Sparklies.SetActive(false);
            if (m_GoldAmountText != null)
            {
                m_GoldAmountText.gameObject.SetActive(false);
            }
        }
    }

    public bool HasGold()
    {
        return m_Gold > 0;
    }

    public int CurrentGold()
    {
        return m_Gold;
    }

    /// <summary>
    /// Collecting needs at least 1 gold and a sparkle object. The chest is zeroed only inside this
    /// branch, so a chest without sparkles keeps its gold.
    /// </summary>
    public void PickUpMoney()
    {
        Debug.Log("Collecting money from coin chest");
        if(m_Gold >= 1 && m_Sparklies != null)
        {
            PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(m_Gold, false);
            PopupTextManager.ShowMessage(("+ " + m_Gold), Color.yellow, PopupTextType.FLOATUP, m_Sparklies.transform.position, 1f);
            MoneyIndicatorOff();

            // Furniture in the lair customiser is told about the pickup and the on-screen gold
            // label is refreshed. This is skipped if no customiser is in the scene.
            LairCustomiser lairCustomiser = FindObjectOfType(typeof(LairCustomiser)) as LairCustomiser;
            if(lairCustomiser != null)
            {
                foreach (SingleFurniture furniture in lairCustomiser.m_Furniture)
                {
                    furniture.PickUpMoney();
                }
                foreach (SingleFurniture furniture in lairCustomiser.m_WallFurniture)
                {
                    furniture.PickUpMoney();
                }
                NGUITools.PlaySound(lairCustomiser.m_GainedGoldSound);
                lairCustomiser.m_Manager.m_GoldLabel.text = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold().ToString();
            }
            m_Gold = 0;
        }
    }
}
