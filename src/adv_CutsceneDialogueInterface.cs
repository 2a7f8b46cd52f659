/*
 * Exposes cutscene queries and actions to the dialogue system by name. Parallel arrays list the
 * names and their value types, and the constructor copies them into the base class fields. In play
 * mode it then binds each name to a delegate on the adv_CutsceneManager static instance. Outside
 * play mode only the name lists are set, so editors can offer them without a live manager.
 */
using UnityEngine;

public class adv_CutsceneDialogueInterface : adv_DialogueNodeInterface
{
    // Static access to this interface.
    public static adv_CutsceneDialogueInterface m_CutsceneInterface;

    // Declarations (See adv_GlobalDialogueVariableManager for comments).
    private string[] _AvailableVariables = new string[] { "Is Playing", "Cutscene Count" };
    /// <summary>
    /// Index-aligned with _AvailableVariables: "Is Playing" is BOOL and "Cutscene Count" is INT.
    /// PopulateFunctions relies on this pairing to choose the bool or int dictionary.
    /// </summary>
    private string[] _VariableTypes = new string[] { "BOOL", "INT" };
    private string[] _AvailableMethods = new string[] { "CanPlayCutscene" };
    private string[] _MethodReturnTypes = new string[] { "BOOL" };
    private string[] _Actions = new string[] { "StartCutscene",};

    public adv_CutsceneDialogueInterface() : base()
    {
        m_AvailableVariables = _AvailableVariables;
        m_VariableTypes = _VariableTypes;
        m_AvailableMethods = _AvailableMethods;
        m_MethodReturnTypes = _MethodReturnTypes;
        m_ActionList = _Actions;
        // Set before PopulateFunctions, so the static is already available while population
        // runs.
        m_CutsceneInterface = this;

        if (Application.isPlaying)
        {
            // Reads the manager static at construction time. If no manager has set it yet,
            // PopulateFunctions reports failure.
            m_InterfaceObject = adv_CutsceneManager.m_CutsceneManager;
            PopulateFunctions();
        }
    }

    protected override void PopulateFunctions()
    {
        base.PopulateFunctions();
        if (m_InterfaceObject != null)
        {
            // Load the CutsceneManager singleton.
            adv_CutsceneManager cutsceneManager = (adv_CutsceneManager)m_InterfaceObject;

            // Populate m_Actions.
            m_Actions.Add(_Actions[0], new System.Action<string>(cutsceneManager.StartCutscene));
            // Populate m_BoolFunctions.
            m_BoolFunctions.Add(_AvailableVariables[0], new System.Func<string, bool>(cutsceneManager.IsPlaying));
            // The method names share m_BoolFunctions with the bool variables, so names must stay
            // distinct across both arrays or Add throws on the duplicate key.
            m_BoolFunctions.Add(_AvailableMethods[0], new System.Func<string, bool>(cutsceneManager.CanPlayCutscene));
            // Populate m_IntFunctions.
            m_IntFunctions.Add(_AvailableVariables[1], new System.Func<string, int>(cutsceneManager.GetCutsceneNumber));

            // Marks the name tables as bound. Without a manager the flag stays false and no
            // delegates are added.
            m_Populated = true;
        }
        else
        {
            Debug.LogError("Population failed! InterfaceObject is null!");
            m_Populated = false;
        }
    }
}
