/*
 * Acts as one entry in a quality-level list: it shows the level name, marks itself selected and
 * reports clicks to the callback given at Initialise. A static CurrentlySelected deselects the
 * previous entry whenever another becomes selected.
 */
using UnityEngine;
using System;

public class UIListItem_QualitySettingDropdown : MonoBehaviour
{
    private static UIListItem_QualitySettingDropdown m_CurrentlySelected = null;
    private static UIListItem_QualitySettingDropdown CurrentlySelected
    {
        get
        {
            return m_CurrentlySelected;
        }
        set
        {
            // Reassigning the same item does nothing, so selecting an entry that is already
            // selected never resets it.
            if (value == CurrentlySelected) return;

            if (CurrentlySelected != null)
            {
                CurrentlySelected.ResetSelectedState();
            }
            m_CurrentlySelected = value;
        }
    }

    [Header("UIListItem_QualitySettingDropdown")]
    [SerializeField] private UILabel m_QualityNameText;
    [SerializeField] private GameObject m_QualitySelectedNode;

    private JALVIBEXQualityLevel m_QualityLevel;
    public JALVIBEXQualityLevel QualityLevel
    {
        get
        {
            return m_QualityLevel;
        }
    }

    public string QualityNameText
    {
        get
        {
            return m_QualityLevel.ToString();
        }
    }

    private bool m_Initialised = false;

    private event Action<UIListItem_QualitySettingDropdown, JALVIBEXQualityLevel> m_OnClickE;
    private void OnClickE()
    {
        if (m_OnClickE != null)
        {
            m_OnClickE(this, m_QualityLevel );
        }
    }

    /// <summary>
    /// Runs once: later calls, or a null callback, return false and change nothing.
    /// </summary>
    public bool Initialise(JALVIBEXQualityLevel a_QualityLevel, Action<UIListItem_QualitySettingDropdown, JALVIBEXQualityLevel> a_OnClickCallback, bool a_Selected)
    {
        if (m_Initialised) return false;
        if (a_OnClickCallback == null) return false;

        m_QualityLevel = a_QualityLevel;
        m_OnClickE = a_OnClickCallback;
        SetSelectedState(a_Selected);
        m_Initialised = true;

        return m_Initialised;
    }

    public void ResetSelectedState()
    {
        SetSelectedState(false);
    }

    // Private functions
    //---------------------------------
    private void SetSelectedState(bool a_State)
    {
        if (a_State)
        {
            CurrentlySelected = this;
            // Wraps the name in NGUI colour markup to mark the selection.
            m_QualityNameText.text = "[0093B0]" + this.QualityNameText + "[-]";
        }
        else
        {
            // Deselecting leaves CurrentlySelected pointing at this item; only selecting another
            // entry replaces it.
            m_QualityNameText.text = this.QualityNameText;
        }

        m_QualitySelectedNode.SetActive(a_State);
    }

    // Callbacks
    //------------------
    public void OnItemClicked()
    {
        // Selection is updated before the callback, so the listener already sees the previous
        // entry reset.
        SetSelectedState(true);
        OnClickE();
    }
}
