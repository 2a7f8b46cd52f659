/*
 * Keeps an object name and a method name as plain strings beside the action tag. They are saved
 * under "objectName" and "method"; nothing here resolves either of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Holds all data about a method on a named object that gets called as a result of this action
[System.Serializable]
public class DatabaseActionCallMethod : DatabaseAction
{
	/// <summary>
	/// Both start as string.Empty, and LoadFromDictionary passes string.Empty as the fallback for
	/// an absent key.
	/// </summary>
	private string m_ObjectName = string.Empty;
	private string m_Method = string.Empty;
	
#region Setup
	public DatabaseActionCallMethod() : base() 
	{
		
	}
	public DatabaseActionCallMethod(DatabaseActionCallMethod other) : base(other) 
	{
		this.m_ObjectName = other.m_ObjectName;
		this.m_Method = other.m_Method;
	}
	
	public override string ToString()
	{
		return "Call Method Action - {Tag = " + GetActionTag() + ", ObjectName = " + m_ObjectName + ", Method = "+ m_Method + "}";
	}
#endregion
#region Save and Load

	public override Dictionary<string, object> SaveToDictionary()
	{				
		Dictionary<string, object> retVal = base.SaveToDictionary();
		// These keys must match those read in LoadFromDictionary.
		retVal["objectName"] = m_ObjectName;
		retVal["method"] = m_Method;
		return retVal;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		try
		{
			// A failure inside the base load is caught by DatabaseAction, so both names are still
			// read afterwards.
			base.LoadFromDictionary(jsonDict, mainThread);
			m_ObjectName = GetValueFromDict<string>(jsonDict, "objectName", string.Empty);		
			m_Method = GetValueFromDict<string>(jsonDict, "method", string.Empty);		
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e.ToString());
		}
	}
#endregion
#region Getters and Setters
	public string GetObjectName()
	{
		return m_ObjectName;
	}
	public string GetMethod()
	{
		return m_Method;
	}
	public void SetObjectName(string a_Name)
	{
		m_ObjectName = a_Name;
	}
	public void SetMethod(string a_Method)
	{
		m_Method = a_Method;
	}
#endregion
}
