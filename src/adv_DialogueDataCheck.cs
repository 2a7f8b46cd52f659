/*
 * Branches the dialogue by calling a typed interface function, comparing its result with a stored
 * value and picking the true or false child as the next node. Initialise builds two shared
 * name-to-enum tables on first use, parses the comparison value by value type and resolves the
 * interface object. Process calls the function, compares, and sets m_Sibling before telling the
 * dialogue manager to continue. Numbers and booleans share the float m_Value, booleans as 1 or 0,
 * while string checks use m_ValueIfString, and ToXML writes the value back in the text forms
 * Initialise accepts.
 */
using System;
using System.Collections.Generic;
using System.Security;
using UnityEngine;

public class adv_DialogueDataCheck : adv_DialogueNode 
{	
	/// <summary>
	/// Static and shared by all check nodes; filled from enum names on the first Initialise, so
	/// SetValueType(string) needs an earlier Initialise.
	/// </summary>
	public static Dictionary<string, adv_DialogueNodeStructs.Operator> m_OperatorDictionary;
	public static Dictionary<string, adv_DialogueNodeStructs.ValueTypes> m_ValueDictionary;
	
	adv_DialogueNodeStructs.InterfaceTypes m_Interface;
	string m_MethodToInvoke;
	string m_Parameters;
	adv_DialogueNodeStructs.Operator m_Operator;
	float m_Value;
	string m_ValueIfString;
	int m_TrueChild;
	int m_FalseChild;
	adv_DialogueNodeStructs.ValueTypes m_ValueType;
	bool m_IsVariableCheck;
	adv_DialogueNodeInterface m_InterfaceObject;
	
	public override void Process ()
	{
		//Get Value from Interface Function, convert to bool or float + string
		float tempValue = 0;
		string tempString = string.Empty;
		bool result = false;
		int comparisonResult = 0;
		
		// Booleans become 1 or 0 so boolean, int and float results all go through the same float
		// comparison below.
		switch(m_ValueType)
		{
		case adv_DialogueNodeStructs.ValueTypes.BOOL:
			bool temp = m_InterfaceObject.CallBoolFn(m_MethodToInvoke, m_Parameters);
			if(temp)
				tempValue = 1f;
			else
				tempValue = 0f;
			break;
		case adv_DialogueNodeStructs.ValueTypes.STRING:
			tempString = m_InterfaceObject.CallStringFn(m_MethodToInvoke, m_Parameters);
			break;
		case adv_DialogueNodeStructs.ValueTypes.INT:
			tempValue = (float)m_InterfaceObject.CallIntFn(m_MethodToInvoke, m_Parameters);
			break;
		case adv_DialogueNodeStructs.ValueTypes.FLOAT:
			tempValue = m_InterfaceObject.CallFloatFn(m_MethodToInvoke, m_Parameters);
			break;
		// COUNT is the enum's size sentinel, not a real type; it only logs and leaves tempValue at
		// 0.
		case adv_DialogueNodeStructs.ValueTypes.COUNT:
			Debug.Log("ValueType set to Count in check for: "+m_Interface.ToString("f") + ", " + m_MethodToInvoke);
			break;
		}
		
		//Comparison
		if(m_ValueType == adv_DialogueNodeStructs.ValueTypes.STRING)
		{
			// Case-insensitive, so "Yes" equals "yes"; only the sign of the result matters to the
			// operator switch.
			comparisonResult = String.Compare(tempString, m_ValueIfString, true);
		}
		else if(tempValue > m_Value)
			comparisonResult = 1;
		else if(tempValue < m_Value)
			comparisonResult = -1;
		else
			comparisonResult = 0;
		
		// comparisonResult is -1, 0 or 1 for numbers; e.g. an INT check with stored 5 and a
		// returned 7 gives 1, so GREATER_THAN and GREATER_EQUAL are true and the true child is
		// taken.
		switch(m_Operator)
		{
		case adv_DialogueNodeStructs.Operator.EQUAL:
			result = (comparisonResult == 0);
			break;
		case adv_DialogueNodeStructs.Operator.NOT_EQUAL:
			result = (comparisonResult != 0); // "not equal" means "greater than" or "smaller than"
			break;
		case adv_DialogueNodeStructs.Operator.GREATER_EQUAL:
			result = (comparisonResult >= 0);
			break;
		case adv_DialogueNodeStructs.Operator.LESS_EQUAL:
			result = (comparisonResult <= 0);
			break;
		case adv_DialogueNodeStructs.Operator.GREATER_THAN:
			result = (comparisonResult > 0);
			break;
		case adv_DialogueNodeStructs.Operator.LESS_THAN:
			result = (comparisonResult < 0);
			break;
		// A COUNT operator only logs and leaves result false, which sends the dialogue to the
		// false child.
		case adv_DialogueNodeStructs.Operator.COUNT:
			Debug.Log("Operator set to Count in check for: "+m_Interface.ToString("f") + ", " + m_MethodToInvoke);
			break;
		}
		
		if(result)
		{
			// The chosen child goes into m_Sibling, the field ToXML of other nodes writes as their
			// next node, before Continue is called.
			m_Sibling = m_TrueChild;
		}
		else
		{	
			m_Sibling = m_FalseChild;
		}
		
		adv_DialogueManager.m_DialogueManager.Continue();
	}
	
	public void Initialise(string _Interface, bool _IsVariableCheck, string _Method, string _Parameters, string _Operator, string _ValueType, string _Value, int _TrueChild, int _FalseChild, adv_DialogueTree _Tree)
	{
		// Tables are built once from enum values 0 to COUNT-1 keyed by their names, e.g.
		// "GREATER_THAN", so a member added before COUNT is picked up here.
		if(m_OperatorDictionary == null)
		{
			m_OperatorDictionary = new Dictionary<string, adv_DialogueNodeStructs.Operator>();
			for(int count = 0; count < (int)adv_DialogueNodeStructs.Operator.COUNT; count++)
			{
				m_OperatorDictionary.Add(((adv_DialogueNodeStructs.Operator)count).ToString("f"), (adv_DialogueNodeStructs.Operator)count);
			}
		}
		
		if(m_ValueDictionary == null)
		{
			m_ValueDictionary = new Dictionary<string, adv_DialogueNodeStructs.ValueTypes>();
			for(int count = 0; count < (int)adv_DialogueNodeStructs.ValueTypes.COUNT; count++)
			{
				m_ValueDictionary.Add(((adv_DialogueNodeStructs.ValueTypes)count).ToString("f"), (adv_DialogueNodeStructs.ValueTypes)count);
			}
		}
		
		m_IsVariableCheck = _IsVariableCheck;
		m_Tree = _Tree;
		m_MethodToInvoke = _Method;
		m_Parameters = _Parameters;
		m_TrueChild = _TrueChild;
		m_FalseChild = _FalseChild;
		// An unknown operator or type name makes TryGetValue give the enum default, so the node
		// falls back to EQUAL and BOOL without an error.
		m_OperatorDictionary.TryGetValue(_Operator, out m_Operator);
		m_ValueDictionary.TryGetValue(_ValueType, out m_ValueType);
		
		switch(m_ValueType)
		{
		case adv_DialogueNodeStructs.ValueTypes.BOOL:
			// Only the exact text "false" is false; anything else, including "False" or "0",
			// stores 1.
			if(_Value == "false")
				m_Value = 0f;
			else
				m_Value = 1f;
			break;
		case adv_DialogueNodeStructs.ValueTypes.STRING:
			m_ValueIfString = _Value;
			break;
		case adv_DialogueNodeStructs.ValueTypes.INT:
			int temp;
			// On a failed parse the error is logged and m_Value keeps its previous value, 0 on a
			// fresh node.
			if(!int.TryParse(_Value, out temp))
				Debug.LogError("Int Parse failed!");
			else
				m_Value = (float)temp;
			break;
		case adv_DialogueNodeStructs.ValueTypes.FLOAT:
			// float.TryParse sets m_Value to 0 when parsing fails.
			if(!float.TryParse(_Value, out m_Value))
				Debug.LogError("Float Parse failed!");
			break;
		}
		m_Interface = adv_DialogueNodeStructs.GetInterfaceType(_Interface);
		m_InterfaceObject = adv_DialogueNodeStructs.GetInterface(m_Interface);
	}
	
	public override string ToXML ()
	{
		string XMLString = string.Empty;
		XMLString += "\t<node type = \"datacheck\">\n";
		XMLString += "\t\t<interface>" + m_Interface.ToString("f") + "</interface>\n";
		XMLString += "\t\t<isVariableCheck>" + m_IsVariableCheck.ToString().ToLower() + "</isVariableCheck>\n";
		XMLString += "\t\t<function>" + SecurityElement.Escape(m_MethodToInvoke) + "</function>\n";
		XMLString += "\t\t<parameters>" + SecurityElement.Escape(m_Parameters) + "</parameters>\n";
		XMLString += "\t\t<operator>" + m_Operator.ToString("f") + "</operator>\n";
		XMLString += "\t\t<valuetype>" + m_ValueType.ToString("f") + "</valuetype>\n";
		string temp = string.Empty;
		switch(m_ValueType)
		{
		case adv_DialogueNodeStructs.ValueTypes.BOOL:
			// Mirrors Initialise: zero writes "false" and any other value "true"; a COUNT type
			// writes an empty value.
			if(m_Value == 0f)
				temp = "false";
			else
				temp = "true";
			break;
		case adv_DialogueNodeStructs.ValueTypes.FLOAT:
			temp = m_Value.ToString();
			break;
		// INT values come from the float too, so a stored 5 is written as "5".
		case adv_DialogueNodeStructs.ValueTypes.INT:
			temp = m_Value.ToString();
			break;
		case adv_DialogueNodeStructs.ValueTypes.STRING:
			temp = m_ValueIfString;
			break;
		}
		XMLString += "\t\t<value>" + SecurityElement.Escape(temp) + "</value>\n";
		XMLString += "\t\t<truechild>" + m_TrueChild.ToString() + "</truechild>\n";
		XMLString += "\t\t<falsechild>" + m_FalseChild.ToString() + "</falsechild>\n";
		XMLString += "\t</node>\n";
		return XMLString;
	}
	
	public adv_DialogueNodeStructs.InterfaceTypes GetInterface()
	{
		return m_Interface;
	}
	
	public void SetInterface(adv_DialogueNodeStructs.InterfaceTypes _InterfaceType)
	{
		m_Interface = _InterfaceType;
	}
	
	public adv_DialogueNodeStructs.Operator GetOperator()
	{
		return m_Operator;
	}
	
	public void SetOperator(adv_DialogueNodeStructs.Operator _Operator)
	{
		m_Operator = _Operator;
	}
	
	public adv_DialogueNodeStructs.ValueTypes GetValueType()
	{
		return m_ValueType;
	}
	
	public void SetValueType(adv_DialogueNodeStructs.ValueTypes _ValueType)
	{
		m_ValueType = _ValueType;
	}
	
	/// <summary>
	/// Sets returnType according to a string(should be same string as ToString(f))
	/// </summary>
	/// <param name="_ValueType"></param>
	public void SetValueType(string _ValueType)
	{		
		// On failure the type falls back to BOOL, the enum default, after the error is logged.
		bool success = m_ValueDictionary.TryGetValue(_ValueType, out m_ValueType);
		if(!success)
			Debug.LogError("Failed to get return type!");
	}
	
	public string GetValueIfString()
	{
		return m_ValueIfString;
	}
	
	public float GetValue()
	{
		return m_Value;
	}
	
	public bool GetValueAsBool()
	{
		// Any non-zero value counts as true.
		if(m_Value == 0f)
			return false;
		else
			return true;
	}
	
	/// <param name="_Value">String being compared to</param>
	public void SetValue(string _Value)
	{
		m_ValueIfString = _Value;
	}
	
	/// <param name="_Value">Int being copmared to</param>
	public void SetValue(int _Value)
	{
		m_Value = (float)_Value;
	}
	
	/// <param name="_Value">Float being compared to</param>
	public void SetValue(float _Value)
	{
		m_Value = _Value;
	}
	
	/// <param name="_Value">Bool being compared to</param>
	public void SetValue(bool _Value)
	{
		// Stored as 1 or 0 to match how Process converts boolean results.
		if(_Value)
			m_Value = 1f;
		else
			m_Value = 0f;
	}
	
	public bool GetIsVariableCheck()
	{
		return m_IsVariableCheck;
	}
	
	public void SetIsVariableCheck(bool _IsVariableCheck)
	{
		m_IsVariableCheck = _IsVariableCheck;
	}
	
	public void SetMethod(string _Method)
	{
		m_MethodToInvoke = _Method;
	}
	
	public string GetMethod()
	{
		return m_MethodToInvoke;
	}
	
	public void SetParameters(string _Params)
	{
		m_Parameters = _Params;
	}
	
	public string GetParameters()
	{
		return m_Parameters;
	}
	
	public int GetTrueChild()
	{
		return m_TrueChild;
	}
	
	public void SetTrueChild(int _TrueChild)
	{
		m_TrueChild = _TrueChild;
	}
	
	public int GetFalseChild()
	{
		return m_FalseChild;
	}
	
	public void SetFalseChild(int _FalseChild)
	{
		m_FalseChild = _FalseChild;
	}
}
