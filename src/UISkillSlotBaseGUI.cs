/*
 * Base for a skill slot widget. Replace sets the skill and whether it is usable, updating name,
 * icon, lock badge, level and type text, new-skill banner and background. Clicking an enabled slot
 * finds the scene's SkillGUIListManager and opens its popup for the skill; hovering shows or hides
 * the skill tooltip.
 */
using UnityEngine;

public abstract class UISkillSlotBaseGUI : MonoBehaviour
{
	public UISprite icon;

	public UIWidget background;

	public UILabel label;

	public UILabel type;

	public AudioClip grabSound;

	public AudioClip placeSound;

	public AudioClip errorSound;

	protected DatabaseSkill mSkill;

	protected bool m_IsEnabled;

	public bool draggable = true;

	public Texture m_EnabledBackgroundSprite;

	public Texture m_DisabledBackgroundSprite;

	public GameObject m_LockedBadge;

	public GameObject m_NewSkillBanner;

	public bool makePixelPerfect;

	/// <summary>
	/// Keeps the label's first non-empty text, captured on the first Replace.
	/// </summary>
	protected string mText = string.Empty;

	public DatabaseSkill Skill
	{
		get
		{
			return mSkill;
		}
	}

	/// <summary>
	/// Locked slots ignore clicks; the popup texture is loaded from Resources by the skill's 2D
	/// icon name.
	/// </summary>
	protected void OnClick()
	{
		if (!m_IsEnabled)
		{
			return;
		}
		SkillGUIListManager skillGUIListManager = UnityEngine.Object.FindObjectOfType(typeof(SkillGUIListManager)) as SkillGUIListManager;
		if (skillGUIListManager != null && Skill != null)
		{
			skillGUIListManager.ShowPopup(Skill, Resources.Load(Skill.Get2DIconName()) as Texture);
		}
	}

	/// <summary>
	/// A null skill blanks the name and hides the icon; the level and type text is only touched
	/// when a skill is given.
	/// </summary>
	public void Replace(DatabaseSkill skill, bool a_Enabled = true)
	{
		m_IsEnabled = a_Enabled;
		mSkill = skill;
		if (label != null)
		{
			string skillName = ((skill != null) ? skill.GetSkillName() : null);
			if (string.IsNullOrEmpty(mText))
			{
				mText = label.text;
			}
			label.text = skillName ?? string.Empty;
		}
		if (icon != null)
		{
			if (skill == null || skill.Get2DIconName() == null || skill.Get2DIconName() == string.Empty)
			{
				icon.enabled = false;
			}
			else
			{
				icon.spriteName = skill.Get2DIconName();
				icon.enabled = true;
				if (makePixelPerfect)
				{
					icon.MakePixelPerfect();
				}
			}
		}
		UIImageButton imageButton = GetComponent<UIImageButton>();
		if (a_Enabled)
		{
			if (imageButton != null)
			{
				imageButton.enabled = true;
			}
			if (m_LockedBadge != null)
			{
				m_LockedBadge.SetActive(false);
			}
		}
		else
		{
			if (imageButton != null)
			{
				imageButton.enabled = false;
			}
			if (m_LockedBadge != null)
			{
				m_LockedBadge.SetActive(true);
			}
		}
		if (type != null && skill != null)
		{
			if (a_Enabled)
			{
				string typeSuffix = string.Empty;
				if (skill.GetSkillType() == DatabaseSkill.SkillType.OFFENSIVE)
				{
					typeSuffix = " Offensive ability";
				}
				else if (skill.GetSkillType() == DatabaseSkill.SkillType.DEFENSIVE)
				{
					typeSuffix = " Defensive ability";
				}
				else if (skill.GetSkillType() == DatabaseSkill.SkillType.POTION)
				{
					typeSuffix = " Potion";
				}
				else if (skill.GetSkillType() == DatabaseSkill.SkillType.ANIMAL)
				{
					typeSuffix = " Class skill";
				}
				// Reads the level from the attained-skills dictionary, so the tag must be a key
				// there; a stored 0 shows as Lvl 1. Types with no case get no suffix.
				type.text = "Lvl " + (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills[skill.GetSkillTag()] + 1) + typeSuffix;
			}
			else
			{
				type.text = "[FFFFFF]Unlock this skill by leveling up your hero.[-]";
			}
		}
		if (m_NewSkillBanner != null)
		{
			if (skill != null && PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains(skill.GetSkillTag()))
			{
				m_NewSkillBanner.SetActive(true);
			}
			else
			{
				m_NewSkillBanner.SetActive(false);
			}
		}
		// The background sprite is named after one of the two texture fields, so both must be set
		// when the background is a UISprite.
		if (!(background != null))
		{
			return;
		}
		background.color = Color.white;
		if (background is UISprite)
		{
			if (a_Enabled)
			{
				(background as UISprite).spriteName = m_EnabledBackgroundSprite.name;
			}
			else
			{
				(background as UISprite).spriteName = m_DisabledBackgroundSprite.name;
			}
		}
	}

	private void OnHover(bool isOver)
	{
		if (isOver && mSkill != null)
		{
			HoverTooltip.instance.InitSkill(mSkill, false);
		}
		else
		{
			HoverTooltip.instance.HideDelayed();
		}
	}
}
