/*
 * Runs a list of action strings through one interface method as a dialogue node and writes itself
 * out as an action node. Initialise turns the interface name into an enum and an interface object,
 * Process calls that object once per string, and ToXML serializes the same fields.
 */
using UnityEngine;

public class adv_DialogueAction : adv_DialogueNode
{
	private adv_DialogueNodeStructs.InterfaceTypes m_Interface;
	private string m_MethodToInvoke;
	private string[] m_ActionString;
	private adv_DialogueNodeInterface m_InterfaceObject;
	
	public override void Process ()
	{
		// Actions run in array order, each as a separate CallAction with the same method name; an
		// empty array makes no calls.
		for(int count = 0; count < m_ActionString.Length; count++)
		{
			m_InterfaceObject.CallAction(m_MethodToInvoke, m_ActionString[count]);
		}
		// For the "Switch Dialogue" method Process does not call Continue itself; any other method
		// advances the dialogue right after the actions run.
		if(m_MethodToInvoke != "Switch Dialogue")
			adv_DialogueManager.m_DialogueManager.Continue();
	}
	
	public void Initialise(string _Interface, string _MethodToInvoke, string[] _ActionString, adv_DialogueTree _Tree)
	{
		m_Tree = _Tree;
		// Copies the caller's array so later changes to it don't reach this node.
		m_ActionString = new string[_ActionString.Length];
		m_MethodToInvoke = _MethodToInvoke;
		for(int count = 0; count < _ActionString.Length; count ++)
		{
			m_ActionString[count] = _ActionString[count];
		}
		m_Interface = adv_DialogueNodeStructs.GetInterfaceType(_Interface);
		m_InterfaceObject = adv_DialogueNodeStructs.GetInterface(m_Interface);
	}
	
	/// <summary>
	/// The function and action strings are escaped for XML text content.
	/// </summary>
	public override string ToXML ()
	{
		string XMLString = string.Empty;
		XMLString += "\t<node type = \"action\">\n";
		XMLString += "\t\t<interface>" + m_Interface.ToString("f") + "</interface>\n";
		XMLString += "\t\t<function>" + System.Security.SecurityElement.Escape(m_MethodToInvoke) + "</function>\n";
		XMLString += "\t\t<actions count = \"" + m_ActionString.Length.ToString() + "\">\n";
		for(int count = 0; count < m_ActionString.Length; count++)
		{
			XMLString += "\t\t\t<action>" + System.Security.SecurityElement.Escape(m_ActionString[count]) + "</action>\n";
		}
		XMLString += "\t\t</actions>\n";
		XMLString += "\t\t<next>" + m_Sibling.ToString() + "</next>\n";
		XMLString += "\t</node>\n";
		return XMLString;
	}
	
	public adv_DialogueNodeStructs.InterfaceTypes GetInterfaceType()
	{
		return m_Interface;
	}
	
	/// <summary>
	/// Changes only the stored type, which ToXML writes; Process keeps calling the interface object
	/// resolved in Initialise.
	/// </summary>
	public void SetInterfaceType(adv_DialogueNodeStructs.InterfaceTypes _Type)
	{
		m_Interface = _Type;
	}
	
	public string GetMethod()
	{
		return m_MethodToInvoke;
	}
	
	public void SetMethod(string _Method)
	{
		m_MethodToInvoke = _Method;
	}
	
	public int GetActionsLength()
	{
		return m_ActionString.Length;
	}
	
	public void SetActionsLength(int _Length)
	{
		// Lengths of zero or less are ignored. Existing entries are kept up to the new length and
		// new slots become empty strings, so resizing [a, b] to 4 gives [a, b, "", ""] and to 1
		// gives [a].
		if(_Length > 0)
		{
			string[] tempString = m_ActionString;
			m_ActionString = new string[_Length];
			
			for(int count = 0, max = Mathf.Min(_Length, tempString.Length); count < max; count++)
			{
				m_ActionString[count] = tempString[count];
			}
		
			if(tempString.Length < _Length)
			{
				for(int count = tempString.Length; count < _Length; count++)
				{
					m_ActionString[count] = string.Empty;
				}
			}
		}
	}
	
	public string GetAction(int _Index)
	{
		// Out-of-range indexes, negative ones included, return an empty string instead of
		// throwing.
		if(_Index < m_ActionString.Length && _Index > -1)
		{
			return m_ActionString[_Index];
		}
		else
		{
			return string.Empty;
		}
	}
	
	public void SetAction(int _Index, string _Action)
	{
		if(_Index < m_ActionString.Length && _Index > -1)
		{
			m_ActionString[_Index] = _Action;
		}
	}
}
