/*
 * Exposes the dialogue manager's actions and its speak-count query under display names, so
 * dialogue nodes can look them up by string. The constructor hands its name and type arrays to the
 * base fields. Only while the game is playing does it bind the manager singleton and fill the
 * lookup tables. The manager's OnEnable builds one of these right after setting its singleton, so
 * that binding finds it.
 */
using UnityEngine;

/// <summary>
/// Reflects the methods implemented by the dialogue manager.
/// Used by the editor to identify the relationship of dialogue
/// specific dialogue functions between the manager and nodes.
/// </summary>
public class adv_DialogueDialogueInterface : adv_DialogueNodeInterface
{
    public static adv_DialogueDialogueInterface m_DlgInterface;

    private string[] _AvailableVariables = new string[]
    {
        ""
    };

    private string[] _VariableTypes = new string[]
    {
        "BOOL"
    };

    private string[] _AvailableMethods = new string[]
    {
        "Get Speak Count"
    };

    private string[] _MethodReturnTypes = new string[]
    {
        "INT"
    };

    /// <summary>
    /// Parallel to _AvailableMethods: index 0 pairs the speak-count query with the character picker
    /// window.
    /// </summary>
    private CustomWindows[] _OpenCustomWindowM = new CustomWindows[]
    {
        CustomWindows.CHAR_PICKER
    };

    private string[] _Actions = new string[]
    {
        "Switch Dialogue",
        "Send Objective",
        "Set Tree Speak Count",
        "Randomise Count in Range"
    };

    /// <summary>
    /// One slot per entry in _Actions, each left at the enum's default value.
    /// </summary>
    private CustomWindows[] _OpenCustomWindowA = new CustomWindows[4];

    public adv_DialogueDialogueInterface()
    {
        m_AvailableVariables = _AvailableVariables;
        m_VariableTypes = _VariableTypes;
        m_AvailableMethods = _AvailableMethods;
        m_MethodReturnTypes = _MethodReturnTypes;
        m_ActionList = _Actions;
        m_OpenCustomWindowM = _OpenCustomWindowM;
        m_OpenCustomWindowA = _OpenCustomWindowA;

        m_DlgInterface = this;

        // In the editor no manager is bound, so the tables stay empty and only the name arrays are
        // available.
        if (Application.isPlaying)
        {
            m_InterfaceObject = adv_DialogueManager.m_DialogueManager;
            PopulateFunctions();
        }
    }

    protected override void PopulateFunctions()
    {
        base.PopulateFunctions();

        if (m_InterfaceObject != null)
        {
            adv_DialogueManager dlgManager = (m_InterfaceObject as adv_DialogueManager);

            // Keys come from _Actions by index, so reordering that array changes which manager
            // method each name calls.
            m_Actions.Add(_Actions[0], dlgManager.SwitchDialogue);
            m_Actions.Add(_Actions[1], dlgManager.SendDialogueObjective);
            m_Actions.Add(_Actions[2], dlgManager.SetSpeakCount);
            m_Actions.Add(_Actions[3], dlgManager.SetRandomSpeakCountInRange);

            m_IntFunctions.Add(_AvailableMethods[0], dlgManager.GetCharSpeakCount);

            m_Populated = true;
        }
        else
        {
            // Leaves m_Populated false so callers can tell the tables were not filled.
            Debug.LogError("Population failed! InterfaceObject is null!");
            m_Populated = false;
        }
    }
}
