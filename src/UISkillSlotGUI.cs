using UnityEngine;
[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UISkillSlotGUI : UISkillSlotBaseGUI
{
    private static Color m_OriginalColour = Color.black;
    private static Color m_EquippedColour = Color.black.FromHex("#99FFA4");

    public enum State {
        NORMAL,
        EQUIPPED,
        UNEQUIPPABLE
    }

    private State m_State;
    public SkillGUIListManager m_SkillGUIManager;
    public GameObject m_EquippedBadge;

    private void Awake()
    {
        if( m_OriginalColour == Color.black )
        {
            m_OriginalColour = background.color;
        }

        if (mSkill != null && PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_NotYetEquippedUnlockedSkills.Contains(mSkill.GetSkillTag()))
        {
            m_NewSkillBanner.SetActive(true);
        }
    }

    private void Update()
    {
        // If another skill has been equipped, and it is not this one, un-equip this one
        if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills[(int)this.Skill.GetSkillType()] != this.Skill.GetSkillTag())
        {
            // Set it to normal state
            ChangeState(State.NORMAL);
        }
    }

    public void ChangeState(State a_NewState)
    {
        //Not the best solution, but kind of have to do
        m_State = a_NewState;

        if( m_State == State.EQUIPPED )
        {
            m_EquippedBadge.SetActive( true );
            m_NewSkillBanner.SetActive(false);
        }
        else
        {
            m_EquippedBadge.SetActive( false );
        }
    }

    public void OnClick()
    {
        // Disabled skills ignore clicks entirely.
        if( m_IsEnabled )
        {
            // let the skills menu gui manager know we have equipped this skill, so we can un-equip the other
            m_SkillGUIManager.OnSuccessfullyEquippedSkill( Skill.GetSkillType(), Skill );

            ChangeState( State.EQUIPPED );
        }
    }
}
