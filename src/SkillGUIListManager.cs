/*
 * Runs the skill screen: a scrollable list of owned and locked skills filtered by type, the
 * equipped-skill slots, and the new-skill banners on the left category buttons. OnEnable rebuilds
 * the owned list and equipped slots from saved player data, then shows an empty list with no
 * category chosen. OnSelectionChange sets the filter and refills the list.
 * OnSuccessfullyEquippedSkill stores the choice, saves, and refreshes the banners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillGUIListManager : MonoBehaviour
{
	public UISkillListGUI m_SkillListGUI;

	public UIDraggablePanel m_DraggablePanel;

	/// <summary>
	/// Owned skills, rebuilt on each enable; m_RemainingSkills holds the unlockable ones, which are
	/// shown disabled.
	/// </summary>
	private List<DatabaseSkill> m_DatabaseSkills = new List<DatabaseSkill>();

	private List<DatabaseSkill> m_RemainingSkills = new List<DatabaseSkill>();

	private DatabaseSkill m_SelectedItem;

	private DatabaseSkill.SkillType m_SelectedSlot = DatabaseSkill.SkillType.COUNT;

	/// <summary>
	/// "None" shows the selection prompt only, "All Items" shows every type, and any other value
	/// must be a key of m_SlotStringDict.
	/// </summary>
	private string m_CurrentItemTypesToDisplay = "None";

	public UIPopupList m_PopupList;

	public PopupDisplay m_PopupDisplay;

	public int m_SkillLevel = 3;

	public GameObject m_NoSelectionText;

	public GameObject m_NoSkillsText;

	public UILabel m_SkillSectionTitle;

	public UIEquippedSkillGUI[] m_LeftSlots;

	private UIEquippedSkillGUI[] m_EquippedSkillSlots;

	/// <summary>
	/// Maps the names of the first five SkillType values to those values, so a filter string can be
	/// compared with a skill's type.
	/// </summary>
	private Dictionary<string, DatabaseSkill.SkillType> m_SlotStringDict = new Dictionary<string, DatabaseSkill.SkillType>();

	private bool m_HasStartedAnim;

	private void OnEnable()
	{
		// The ContainsKey check lets repeat enables skip keys already added, since Add throws on
		// duplicates.
		for (int i = 0; i < 5; i++)
		{
			if (!m_SlotStringDict.ContainsKey(((DatabaseSkill.SkillType)i).ToString()))
			{
				m_SlotStringDict.Add(((DatabaseSkill.SkillType)i).ToString(), (DatabaseSkill.SkillType)i);
			}
		}
		m_DatabaseSkills.Clear();
		// Each scene UIEquippedSkillGUI is indexed by its slot, which must be below 5; a later one
		// with the same slot overwrites the earlier.
		m_EquippedSkillSlots = new UIEquippedSkillGUI[5];
		UIEquippedSkillGUI[] equippedSlots = UnityEngine.Object.FindObjectsOfType(typeof(UIEquippedSkillGUI)) as UIEquippedSkillGUI[];
		foreach (UIEquippedSkillGUI equippedSlot in equippedSlots)
		{
			m_EquippedSkillSlots[(int)equippedSlot.slot] = equippedSlot;
		}
		// Each attained tag is matched against every database skill; a match joins the owned list
		// and, if it is the tag saved for its type's slot, is shown in that equipped slot.
		foreach (KeyValuePair<string, int> attainedSkill in PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills)
		{
			foreach (DatabaseSkill databaseSkill in SkillRewardsManager.instance.m_DatabaseSkills)
			{
				if (databaseSkill.GetSkillTag() == attainedSkill.Key)
				{
					m_DatabaseSkills.Add(databaseSkill);
					if (databaseSkill.GetSkillTag() == PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[(int)databaseSkill.GetSkillType()])
					{
						m_EquippedSkillSlots[(int)databaseSkill.GetSkillType()].Replace(databaseSkill, true);
					}
				}
			}
		}
		m_RemainingSkills = SkillRewardsManager.instance.GetAllUnlockableSkills(true);
		m_CurrentItemTypesToDisplay = "None";
		m_SkillSectionTitle.text = I18nConstants.GetTranslatedSkillType(DatabaseSkill.SkillType.NULL);
		UIEquippedSkillGUI[] leftSlots = m_LeftSlots;
		foreach (UIEquippedSkillGUI leftSlot in leftSlots)
		{
			leftSlot.m_Highlight.gameObject.SetActive(false);
		}
		ClearSkillStorage();
		RefreshSkillList();
		RefreshLeftBanners();
	}

	private void Update()
	{
		if (!m_HasStartedAnim)
		{
			m_HasStartedAnim = true;
		}
	}

	/// <summary>
	/// Turns on each left button's banner when any tag grouped under it is still not yet equipped;
	/// the tag groups are fixed here, so a new skill needs adding to raise a banner.
	/// </summary>
	private void RefreshLeftBanners()
	{
		int slotIndex = 0;
		if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("charge") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("burst"))
		{
			m_LeftSlots[slotIndex].m_NewSkillBanner.SetActive(true);
		}
		else
		{
			m_LeftSlots[slotIndex].m_NewSkillBanner.SetActive(false);
		}
		slotIndex++;
		if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("heal") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("decoy"))
		{
			m_LeftSlots[slotIndex].m_NewSkillBanner.SetActive(true);
		}
		else
		{
			m_LeftSlots[slotIndex].m_NewSkillBanner.SetActive(false);
		}
		slotIndex++;
		if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("stickysap") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("wot"))
		{
			m_LeftSlots[slotIndex].m_NewSkillBanner.SetActive(true);
		}
		else
		{
			m_LeftSlots[slotIndex].m_NewSkillBanner.SetActive(false);
		}
		slotIndex++;
		if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("tigerclaw") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("getoverhere") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("foxspeed") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("foxtail") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("cascade") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("iceberg") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("emberseed") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("poisonchain") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("aimedshot") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("bananatoss") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("thunderstorm") || PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains("lifeleech"))
		{
			m_LeftSlots[slotIndex].m_NewSkillBanner.SetActive(true);
		}
		else
		{
			m_LeftSlots[slotIndex].m_NewSkillBanner.SetActive(false);
		}
	}

	/// <summary>
	/// Only edits the owned list; the display changes on the next RefreshSkillList.
	/// </summary>
	public void RemoveSkillFromList(DatabaseSkill a_SkillToRemove)
	{
		m_DatabaseSkills.Remove(a_SkillToRemove);
	}

	/// <summary>
	/// Both handlers are subscribed here and each one removes both, so one button press undoes one
	/// ShowPopup.
	/// </summary>
	public void ShowPopup(DatabaseSkill a_Skill, Texture a_Texture)
	{
		Debug.Log("Selected one");
		DatabaseSkill databaseSkill = a_Skill;
		if (databaseSkill != null)
		{
			m_SelectedItem = databaseSkill;
			m_PopupDisplay.OnAcceptButtonClicked += OnSkillEquipped;
			m_PopupDisplay.OnCancelButtonClicked += OnPopupClosed;
			m_PopupDisplay.InitPopup(databaseSkill.GetSkillName(), databaseSkill.GetSkillDesc(), a_Texture, "Equip Skill", "Derpa", string.Empty);
		}
	}

	private void OnPopupClosed()
	{
		Debug.Log("Pop up closed");
		m_PopupDisplay.OnCancelButtonClicked -= OnPopupClosed;
		m_PopupDisplay.OnAcceptButtonClicked -= OnSkillEquipped;
	}

	/// <summary>
	/// Only clears the selection and unsubscribes; it writes no player data.
	/// </summary>
	private void OnSkillEquipped()
	{
		Debug.Log("Skill Equipped");
		m_SelectedItem = null;
		m_PopupDisplay.OnCancelButtonClicked -= OnPopupClosed;
		m_PopupDisplay.OnAcceptButtonClicked -= OnSkillEquipped;
	}

	private void ClearSkillStorage()
	{
		ClearRestOfSkillStorage(0);
	}

	/// <summary>
	/// Has no effect when a_StartIndex is at or past maxItemCount.
	/// </summary>
	private void ClearRestOfSkillStorage(int a_StartIndex)
	{
		for (int i = a_StartIndex; i < m_SkillListGUI.maxItemCount; i++)
		{
			m_SkillListGUI.Replace(i, null, true);
		}
	}

	/// <summary>
	/// Enum.Parse throws for any string that is not a SkillType name. ANIMAL gets a fixed title;
	/// others are translated. Only the first four left buttons can be highlighted, the one whose
	/// index equals the parsed type.
	/// </summary>
	public void OnSelectionChange(string a_ItemType)
	{
		m_CurrentItemTypesToDisplay = a_ItemType;
		DatabaseSkill.SkillType skillType = (DatabaseSkill.SkillType)Enum.Parse(typeof(DatabaseSkill.SkillType), a_ItemType);
		if (a_ItemType == "ANIMAL")
		{
			m_SkillSectionTitle.text = "Special Abilities";
		}
		else
		{
			m_SkillSectionTitle.text = I18nConstants.GetTranslatedSkillType(skillType);
		}
		for (int i = 0; i < 4; i++)
		{
			if (i == (int)skillType)
			{
				m_LeftSlots[i].m_Highlight.gameObject.SetActive(true);
			}
			else
			{
				m_LeftSlots[i].m_Highlight.gameObject.SetActive(false);
			}
		}
		Debug.Log("List Tag: " + a_ItemType);
		ClearSkillStorage();
		RefreshSkillList();
	}

	/// <summary>
	/// Fills entries from 0: matching owned skills, marked EQUIPPED when saved in their type's
	/// slot, then matching unlockable ones disabled, then clears the rest and resets the panel.
	/// Example: 2 owned and 3 locked matches fill 0–1 enabled, 2–4 disabled, 5 onward empty. The
	/// no-skills text depends only on owned matches.
	/// </summary>
	private void RefreshSkillList()
	{
		int itemIndex = 0;
		if (m_CurrentItemTypesToDisplay == "None")
		{
			m_NoSelectionText.SetActive(true);
			m_NoSkillsText.SetActive(false);
		}
		else
		{
			m_NoSkillsText.SetActive(false);
			m_NoSelectionText.SetActive(false);
			for (int i = 0; i < m_DatabaseSkills.Count; i++)
			{
				if (m_CurrentItemTypesToDisplay == "All Items" || m_SlotStringDict[m_CurrentItemTypesToDisplay] == m_DatabaseSkills[i].GetSkillType())
				{
					m_SkillListGUI.Replace(itemIndex, m_DatabaseSkills[i], true);
					if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[(int)m_DatabaseSkills[i].GetSkillType()] != null && PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[(int)m_DatabaseSkills[i].GetSkillType()] == m_DatabaseSkills[i].GetSkillTag())
					{
						m_SkillListGUI.GetItem(itemIndex).ChangeState(UISkillSlotGUI.State.EQUIPPED);
					}
					itemIndex++;
				}
			}
			if (itemIndex == 0 && m_CurrentItemTypesToDisplay != "None")
			{
				m_NoSkillsText.SetActive(true);
			}
			else
			{
				m_NoSkillsText.SetActive(false);
			}
			for (int k = 0; k < m_RemainingSkills.Count; k++)
			{
				if (m_CurrentItemTypesToDisplay == "All Items" || m_SlotStringDict[m_CurrentItemTypesToDisplay] == m_RemainingSkills[k].GetSkillType())
				{
					m_SkillListGUI.Replace(itemIndex, m_RemainingSkills[k], false);
					itemIndex++;
				}
			}
		}
		ClearRestOfSkillStorage(itemIndex);
		m_DraggablePanel.ResetPosition();
	}

	/// <summary>
	/// Removing the tag from the not-yet-equipped set before RefreshLeftBanners is what lets the
	/// banner go off once no other new skill in that group remains.
	/// </summary>
	public void OnSuccessfullyEquippedSkill(DatabaseSkill.SkillType a_Slot, DatabaseSkill a_Skill)
	{
		m_EquippedSkillSlots[(int)a_Slot].Replace(a_Skill, true);
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[(int)a_Slot] = a_Skill.GetSkillTag();
		if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains(a_Skill.GetSkillTag()))
		{
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Remove(a_Skill.GetSkillTag());
		}
		PersistentPlayerData.m_PlayerData.SaveToFile(true);
		RefreshLeftBanners();
	}
}
