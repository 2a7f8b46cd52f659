/*
 * An equipped-skill slot that, on click, plays the voice line for its type and filters the skill
 * list to that type by passing the enum name to the list manager.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquippedSkillGUI : UISkillSlotBaseGUI
{
	public DatabaseSkill.SkillType slot;

	public UISprite m_Highlight;

	public SkillGUIListManager m_SkillGUIManager;

	public void OnClick()
	{
		if (slot == DatabaseSkill.SkillType.OFFENSIVE)
		{
			QuickNavDialogueManager.instance.PlaySkillOffenceVO();
		}
		else if (slot == DatabaseSkill.SkillType.DEFENSIVE)
		{
			QuickNavDialogueManager.instance.PlaySkillDefenceVO();
		}
		else if (slot == DatabaseSkill.SkillType.POTION)
		{
			QuickNavDialogueManager.instance.PlaySkillPotionVO();
		}
		else if (slot == DatabaseSkill.SkillType.ANIMAL)
		{
			QuickNavDialogueManager.instance.PlaySkillAnimalVO();
		}
		m_SkillGUIManager.OnSelectionChange(slot.ToString());
	}
}
