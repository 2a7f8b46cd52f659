/*
 * Shows a gesture label over a player, with one of four background sprites picked each frame from
 * the screen edge that m_Follow reports. Non-static popups destroy themselves once the label is
 * hidden and the combatant is gone, except in the courtyard scene. SetAlpha fades the label and
 * the selected background together.
 */
using UnityEngine;

public class PlayerGesturePopup : MonoBehaviour
{
    public UILabel m_GestureText;
    public GameObject m_GestureBGParent;
    public UISprite m_GestureBGLeft;
    public UISprite m_GestureBGRight;
    public UISprite m_GestureBGTop;
    public UISprite m_GestureBGTopRight;

    public PlayerCombatant m_PlayerCombatant;
    public bool m_StaticPopup = false;

    public UISprite m_SelectedBG;

    public FollowTransformWithProjectionOffset m_Follow;

    /// <summary>
    /// Toggles only the label and the background parent; which sprite is selected is left to
    /// TurnOnBackground.
    /// </summary>
    public void TurnOn(bool a_Active)
    {
        m_GestureText.gameObject.SetActive(a_Active);
        m_GestureBGParent.SetActive(a_Active);
    }

    public void SetAlpha(float a_Alpha)
    {
        Color l_Colour = m_GestureText.color;
        l_Colour.a = a_Alpha;
        m_GestureText.color = l_Colour;

        // m_SelectedBG stays null until the first TurnOnBackground call, so only the label fades
        // before then.
        if( m_SelectedBG != null )
        {
            Color l_BGColour = m_SelectedBG.color;
            l_BGColour.a = a_Alpha;
            m_SelectedBG.color = l_BGColour;
        }
    }
	
	// Update is called once per frame
	void Update () 
	{
        // Static popups skip both self-destruction and background switching.
        if( m_StaticPopup )
            return;

        //Get rid of me if the player combatant was destroyed!
        if( ! m_StaticPopup && !m_GestureText.gameObject.activeInHierarchy && m_PlayerCombatant == null  && ! Helper.InCourtyardScene() )
        {
            Destroy(this.gameObject);
            return;
        }

        //Set bg according to where I am
        switch( m_Follow.m_EdgeOfScreen )
        {
            case FollowTransformWithProjectionOffset.EdgeOfScreen.NONE:
            case FollowTransformWithProjectionOffset.EdgeOfScreen.DOWN:
            case FollowTransformWithProjectionOffset.EdgeOfScreen.LEFT:
            case FollowTransformWithProjectionOffset.EdgeOfScreen.DOWN_LEFT:
                if(m_SelectedBG != m_GestureBGLeft )
                    TurnOnBackground(m_GestureBGLeft); 
                break;
            case FollowTransformWithProjectionOffset.EdgeOfScreen.RIGHT:
            case FollowTransformWithProjectionOffset.EdgeOfScreen.DOWN_RIGHT:
                if(m_SelectedBG != m_GestureBGRight )
                    TurnOnBackground(m_GestureBGRight); 
                break;
            case FollowTransformWithProjectionOffset.EdgeOfScreen.UP:
            case FollowTransformWithProjectionOffset.EdgeOfScreen.UP_LEFT:
                if(m_SelectedBG != m_GestureBGTop )
                    TurnOnBackground(m_GestureBGTop); 
                break;
            default:
                if(m_SelectedBG != m_GestureBGTopRight )
                    TurnOnBackground(m_GestureBGTopRight); 
                break;
        }
    }

    /// <summary>
    /// Sets the whole colour, alpha included, on all four sprites, so a later switch keeps the
    /// colour; SetAlpha afterwards changes only the selected one.
    /// </summary>
    public void SetBackgroundColour(Color a_Colour )
    {
        m_GestureBGLeft.color = a_Colour;
        m_GestureBGRight.color = a_Colour;
        m_GestureBGTop.color = a_Colour;
        m_GestureBGTopRight.color = a_Colour;
    }

    /// <summary>
    /// Leaves exactly the matching sprite active; a sprite other than the four deactivates all of
    /// them but is still stored as selected.
    /// </summary>
    public void TurnOnBackground(UISprite a_BG)
    {
        m_SelectedBG = a_BG;

        if( a_BG == m_GestureBGLeft )
            m_GestureBGLeft.gameObject.SetActive(true);
        else
            m_GestureBGLeft.gameObject.SetActive(false);

        if( a_BG == m_GestureBGRight )
            m_GestureBGRight.gameObject.SetActive(true);
        else
            m_GestureBGRight.gameObject.SetActive(false);

        if( a_BG == m_GestureBGTop )
            m_GestureBGTop.gameObject.SetActive(true);
        else
            m_GestureBGTop.gameObject.SetActive(false);

        if( a_BG == m_GestureBGTopRight )
            m_GestureBGTopRight.gameObject.SetActive(true);
        else
            m_GestureBGTopRight.gameObject.SetActive(false);
    }
}
