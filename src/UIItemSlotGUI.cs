/*
 * Equipment slot that shows its state through the background colour, an equipped icon and a
 * required-level banner, and that starts drags. ChangeState sets the visuals. OnDrag moves a
 * usable slot into a dragging state and raises the drag-start event. Drop restores NORMAL or
 * EQUIPPED from the state the slot had before the drag.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UIItemSlotGUI : UIItemSlotBaseGUI
{
    /// <summary>
    /// Black marks the colour as not yet captured. Awake copies the first slot's background colour
    /// into this static, which all slots share.
    /// </summary>
    private static Color m_OriginalColour = Color.black;
    private static Color m_EquippedColour = Color.black.FromHex("#80D589");
    private static Color m_DraggingColour = Color.black.FromHex("#808080");
    private static Color m_UnequippableColour = Color.black.FromHex("#FFB1B1");
    public enum State {
        NORMAL,
        EQUIPPED,
        EQUIPPED_DRAGGING,
        DRAGGING,
        UNEQUIPPABLE
    }

    private State m_State;
    public GameObject m_EquippedIcon;
    public UILabel m_ReqLvlLbl;
    public UITexture m_ReqLvlBanner;

    void Awake()
    {
        if( m_OriginalColour == Color.black )
        {
            m_OriginalColour = background.color;
        }
    }

    public void ChangeState(State a_NewState)
    {
        //Not the best solution, but kind of have to do
        m_State = a_NewState;

        int playerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;

        // Update the slot's equipped label
        if (m_State == State.DRAGGING)
        {
            this.background.color = m_DraggingColour;
        }
        else if (Item.m_Level > playerLevel)
        {
            this.background.color = Color.white;
            m_EquippedIcon.SetActive(false);
            HideReqLvlBanner(false);
            m_ReqLvlLbl.text = "REQ. LVL. " + Item.m_Level;
        }
        else if (m_State == State.EQUIPPED)
        {
            this.background.color = Color.white;
            m_EquippedIcon.SetActive(true);
            HideReqLvlBanner(true);
        }
        else if (m_State == State.NORMAL)
        {
            this.background.color = Color.white;
            m_EquippedIcon.SetActive(false);
            HideReqLvlBanner(true);
        }
        else if (m_State == State.EQUIPPED_DRAGGING)
        {
            this.background.color = m_DraggingColour;
        }
        else if (m_State == State.UNEQUIPPABLE)
        {
            this.background.color = m_UnequippableColour;
            m_EquippedIcon.SetActive(false);
        }
    }

    private void HideReqLvlBanner(bool a_Hide)
    {
        m_ReqLvlLbl.gameObject.SetActive(!a_Hide);
        m_ReqLvlBanner.gameObject.SetActive(!a_Hide);

    }

    void OnDrag(Vector2 delta)
    {
        int playerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        // A drag starts only for a draggable item that the player's level allows, and only while
        // no other drag is in progress.
        if (draggable && Item.m_Level <= playerLevel && !ArmouryItemListManager.IsDragging)
        {
            // Any state other than NORMAL, including UNEQUIPPABLE, is recorded as equipped, so
            // Drop returns the slot to EQUIPPED.
            if (m_State == State.NORMAL)
            {
                m_OnDragWasEquipped = false;
                ChangeState(State.DRAGGING);
            } else {
                m_OnDragWasEquipped = true;
                ChangeState(State.EQUIPPED_DRAGGING);
            }

            JustStartedItemDragEvent( this );
        }
    }

    private bool m_OnDragWasEquipped;
    //Called by the Draggable Panel after it has been releasedOn the last item, this is so I can get the state it had if it was previously an equipped item.
    public void Drop()
    {
        // An EQUIPPED slot is left alone; otherwise the state saved when the drag began is
        // restored.
        if (m_State != State.EQUIPPED)
        {
            if (!m_OnDragWasEquipped)
            {
                ChangeState(State.NORMAL);
            }
            else
            {
                ChangeState(State.EQUIPPED);
            }
        }
    }
}
