using UnityEngine;

/// <summary>
/// Handles the displaying of each colour button in the dye shop.
/// </summary>
public class DyeColourButton : MonoBehaviour
{
    public DyeColours m_DyeColour;                  //The colour represented by this button.
    public UISprite m_Highlight;                    //The sprite to show behind this button when it's highlighted.
    public UISprite m_LockedSprite;                 //The sprite that represents that this button is locked.

    protected bool m_IsHighlighted = false;         //Bool that represents whether this button is currently highlighted or not.

    public DyeShopScript m_DyeShop;
    

    void OnEnable()
    {
        //At first, clear the highlight and refresh the locked state.
        Reset();
    }

    /// <summary>
    /// The dye shop also calls this after a purchase because OnEnable will not run again on a
    /// button that is already active.
    /// </summary>
    public void Reset() //Called by the onEnable function AND BY DYE SHOP after purchasing a dye, the onEnable function may not be called.
    {
        m_IsHighlighted = false;
       
        m_Highlight.gameObject.SetActive(m_IsHighlighted);

        // COUNT is not a real colour, and lock state is queried only in play mode.
        if (Application.isPlaying && m_LockedSprite != null && m_DyeColour != DyeColours.COUNT) //Hack for triggering in editor, the user shouldn't pay any mind to COUNT since uint
        {
            m_LockedSprite.enabled = !m_DyeShop.IsDyeUnlocked(m_DyeColour);
        }
    }

    public void SetAsSelected()
    {
        // Full alpha is restored first because a hover may have left the highlight at half alpha.
        RestoreHighlight();
        m_IsHighlighted = true;
        m_Highlight.gameObject.SetActive(m_IsHighlighted);
    }

    //--------------------------------------------------
    //[ Function Messages from other scripts/NGUI ]
    //--------------------------------------------------
    private void OnClick()
    {
        m_DyeShop.ColourSelected(m_DyeColour);
    }

    private void OnHover(bool isOver)
    {
        //If we're highlighted then we can't be hovered over...
        if (!m_IsHighlighted)
        {
            if (isOver)
            {
                m_Highlight.gameObject.SetActive(true);
                Color newColor = m_Highlight.color;
                // A hover preview uses the same sprite at half alpha.
                newColor.a = 0.5f;
                m_Highlight.color = newColor;
            }
            else
            {
                m_Highlight.gameObject.SetActive(false);
                RestoreHighlight();
            }
        }
    }

    private void RestoreHighlight()
    {
        Color newColor = m_Highlight.color;
        newColor.a = 1.0f;
        m_Highlight.color = newColor;
    }
}
