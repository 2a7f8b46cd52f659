using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class works as a parent for the GUI Scripts that manipulate the nodes.
/// </summary>
public abstract class adv_DialogueNodeInterface
{
    public enum CustomWindows { NONE, QUEST_PICKER, CHAR_PICKER, ITEM_PICKER }

    /// <summary>
    /// Reference of the actual MonoBehaviour behind the scene.
    /// </summary>
    protected adv_DialogueInterfaceType m_InterfaceObject;

    /// <summary>
    /// Dictionarys containing the functions that can get called from inside the Dialog System.
    /// </summary>
    protected Dictionary<string, Func<string, int>> m_IntFunctions;
    protected Dictionary<string, Func<string, bool>> m_BoolFunctions;
    protected Dictionary<string, Func<string, float>> m_FloatFunctions;
    protected Dictionary<string, Func<string, string>> m_StringFunctions;
    protected Dictionary<string, Action<string>> m_Actions;

    /// <summary>
    /// List of the names of accessable variables (ReflectedVariable node only)
    /// </summary>
    public string[] m_AvailableVariables;
    /// <summary>
    /// List of the types of the variables.
    /// </summary>
    public string[] m_VariableTypes;
    /// <summary>
    /// List of the callable methods. (ReflectedFunction and ReflectedAction node only)
    /// </summary>
    public string[] m_AvailableMethods;
    /// <summary>
    /// List of the return types of the methods.
    /// </summary>
    public string[] m_MethodReturnTypes;
    /// <summary>
    /// Indicators wheter the method should open a custom GUI Window for input paramters.
    /// </summary>
    public CustomWindows[] m_OpenCustomWindowM;
    /// <summary>
    /// Indicators wheter the parameter of the methods is fixed or can be entered via a extra window.
    /// </summary>
    public CustomWindows[] m_OpenCustomWindowA;

    /// <summary>
    /// List of all available Actions (DialogAction only)
    /// </summary>
    public string[] m_ActionList;
    /// <summary>
    /// Indicator wheter the available methods and callable actions got populated.
    /// </summary>
    protected bool m_Populated;

    /// <summary>
    /// Only creates empty tables; subclasses must fill them and set m_Populated, or every call
    /// repopulates.
    /// </summary>
    protected virtual void PopulateFunctions()
    {
        m_Actions = new Dictionary<string, Action<string>>();
        m_BoolFunctions = new Dictionary<string, Func<string, bool>>();
        m_FloatFunctions = new Dictionary<string, Func<string, float>>();
        m_IntFunctions = new Dictionary<string, Func<string, int>>();
        m_StringFunctions = new Dictionary<string, Func<string, string>>();
    }

    /// <summary>
    /// Precessor for an action that is called from the Dialog System.
    /// </summary>
    /// <param name="a_Name">Name of the Interface Method</param>
    /// <param name="a_Param">parameter for the Method</param>
    public void CallAction(string a_Name, string a_Param)
    {
        if (!m_Populated)
        {
            Debug.Log("Interface not populated!");
            PopulateFunctions();
        }

        Action<string> act;
        bool x = m_Actions.TryGetValue(a_Name, out act);
        if (x)
        {
            act(a_Param);
        }
        else
        {
            Debug.LogError("Action Failed! Function: " + a_Name + " does not exist!");
        }
    }

    /// <summary>
    /// Precessor for a method that is called from the Dialog System.
    /// </summary>
    /// <param name="a_Name">Name of the Interface Method</param>
    /// <param name="a_Param">parameter for the Method</param>
    /// <returns>Integer value that the method returns</returns>
    public int CallIntFn(string a_Name, string a_Param)
    {
        if (!m_Populated)
        {
            Debug.Log("Interface not populated!");
            PopulateFunctions();
        }

        Func<string, int> act;
        bool x = m_IntFunctions.TryGetValue(a_Name, out act);
        if (x)
        {
            return act(a_Param);
        }
        else
        {
            Debug.LogError("DataCheck Failed! Function: " + a_Name + " does not exist!");
        }

        return 0;
    }

    /// <summary>
    /// Precessor for an action that is called from the Dialog System.
    /// </summary>
    /// <param name="a_Name">Name of the Interface Method</param>
    /// <param name="a_Param">parameter for the Method</param>
    /// <returns>Bool value that the method returns</returns>
    public bool CallBoolFn(string a_Name, string a_Param)
    {
        if (!m_Populated)
        {
            Debug.Log("Interface not populated!");
            PopulateFunctions();
        }

        Func<string, bool> act;
        bool x = m_BoolFunctions.TryGetValue(a_Name, out act);
        if (x)
        {
            return act(a_Param);
        }
        else
        {
            Debug.LogError("DataCheck Failed! Function: " + a_Name + " does not exist!");
        }

        return false;
    }

    /// <summary>
    /// Precessor for an action that is called from the Dialog System.
    /// </summary>
    /// <param name="a_Name">Name of the Interface Method</param>
    /// <param name="a_Param">parameter for the Method</param>
    /// <returns>Float value that the method returns</returns>
    public float CallFloatFn(string a_Name, string a_Param)
    {
        if (!m_Populated)
        {
            Debug.Log("Interface not populated!");
            PopulateFunctions();
        }

        Func<string, float> act;
        bool x = m_FloatFunctions.TryGetValue(a_Name, out act);
        if (x)
        {
            return act(a_Param);
        }
        else
        {
            Debug.LogError("DataCheck Failed! Function: " + a_Name + " does not exist!");
        }

        return 0.0f;
    }

    /// <summary>
    /// Precessor for an action that is called from the Dialog System.
    /// </summary>
    /// <param name="a_Name">Name of the Interface Method</param>
    /// <param name="a_Param">parameter for the Method</param>
    /// <returns>string value that the method returns</returns>
    public string CallStringFn(string a_Name, string a_Param)
    {
        if (!m_Populated)
        {
            Debug.Log("Interface not populated!");
            PopulateFunctions();
        }

        Func<string, string> act;
        bool x = m_StringFunctions.TryGetValue(a_Name, out act);
        if (x)
        {
            return act(a_Param);
        }
        else
        {
            Debug.LogError("DataCheck Failed! Function: " + a_Name + " does not exist!");
        }

        return string.Empty;
    }
}
