/*
 * Shows an NPC's hover info and hover ray while highlighted, and turns a press followed by a
 * release into an OnClick message with a click sound. TurnOnHighlighting reads mouse state on each
 * call. The press flag is static, shared by every instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPCOutline : MonoBehaviour
{
    private List<Material> m_OutlineMaterial;
    private Color m_DefaultColour;
    private Color m_HighlightColour;
    public AudioClip m_ClickSound;
    public GameObject m_HoverInfo;
    public GameObject m_HoverRay;
    public static bool m_StartedHeldOnThese;
    public bool m_ShowInfoAlwaysForMobile;
    public static bool m_EnableNPCOutlines = true;

    private void Awake()
    {
        // Every instance that wakes sets the shared switch back to true.
        m_EnableNPCOutlines = true;
    }

    private void Start()
    {
        TurnOffHighlighting();
    }

    public void TurnOnHighlighting()
    {
        if (SettingsPanel.m_SettingsPanelEnabled || !m_EnableNPCOutlines)
        {
            // With highlighting disabled, it clears state when no info object is set or the info
            // object is still showing.
            if (m_HoverInfo == null || m_HoverInfo.activeInHierarchy)
            {
                TurnOffHighlighting();
            }
            return;
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A release counts as a click only after a press seen by TurnOnHighlighting; the flag
            // is cleared on every release.
            if (m_StartedHeldOnThese)
            {
                GetComponent<UIButtonMessage>().SendMessage("OnClick");
                NGUITools.PlaySound(m_ClickSound);
            }
            m_StartedHeldOnThese = false;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            m_StartedHeldOnThese = true;
            if (PlayerCombatant.m_Instance != null)
            {
                PlayerCombatant.m_Instance.CancelMouseInputOrders();
                PlayerCombatant.AddMouseMovementBlocker(this, false);
                // Mouse movement stays blocked for half a second, then this coroutine removes this
                // instance's blocker.
                StartCoroutine(RemoveMovementBlocker());
            }
        }

        if (m_HoverInfo != null)
        {
            m_HoverInfo.SetActive(true);
        }
        if (m_HoverRay != null)
        {
            m_HoverRay.SetActive(true);
        }
    }

    private IEnumerator RemoveMovementBlocker()
    {
        yield return new WaitForSeconds(0.5f);
        if (PlayerCombatant.m_Instance != null)
        {
            PlayerCombatant.RemoveMouseMovementBlocker(this);
        }
    }

    public void TurnOffHighlighting()
    {
        m_StartedHeldOnThese = false;
        // Info set to show always for mobile stays visible; only the ray is hidden.
        if (m_HoverInfo != null && !m_ShowInfoAlwaysForMobile)
        {
            m_HoverInfo.SetActive(false);
        }
        if (m_HoverRay != null)
        {
            m_HoverRay.SetActive(false);
        }
    }
}
