/*
 * Sends a message with a string parameter to a named scene object as a dialogue node, then
 * advances the dialogue. When the object is flagged as in the scene it is found once in Initialise
 * and reused; otherwise Process searches by name on each run. ToXML and the accessors keep the
 * name, flag, method and parameters.
 */
using System;
using UnityEngine;

public class adv_DialogueLocalCall : adv_DialogueNode 
{
	string m_GameObjectName;
	GameObject m_GameObject;
	string m_MethodToInvoke;
	string m_Parameters;
	bool m_ObjectInScene;
	adv_DialogueNodeInterface m_InterfaceObject;
	
	public override void Process ()
	{
		// With the flag off the object is looked up on each run, so an object created after
		// Initialise can still be found.
		if(!m_ObjectInScene)
			m_GameObject = GameObject.Find(m_GameObjectName);
		
		// A missing object only logs a warning, and the dialogue continues either way.
		if(m_GameObject != null)
			m_GameObject.SendMessage(m_MethodToInvoke, m_Parameters);
		else
			Debug.LogWarning("Local Call Error! Object: "+m_GameObjectName+" not found!");
		
		adv_DialogueManager.m_DialogueManager.Continue();
	}
	
	public void Initialise(string _ObjectName, bool _ObjectInScene, string _Method, string _Parameters, adv_DialogueTree _Tree)
	{
		m_ObjectInScene = _ObjectInScene;
		m_Tree = _Tree;
		m_MethodToInvoke = _Method;
		m_GameObjectName = _ObjectName;
		
		if(m_ObjectInScene)
			m_GameObject = GameObject.Find(_ObjectName);
		m_Parameters = _Parameters;
	}
	
	public override string ToXML ()
	{
		string XMLString = string.Empty;
		XMLString += "\t<node type = \"localcall\">\n";
		XMLString += "\t\t<objectIn>" + m_ObjectInScene.ToString().ToLower() + "</objectIn>\n";
		XMLString += "\t\t<gameobject>" + m_GameObjectName + "</gameobject>\n";
		XMLString += "\t\t<function>" + System.Security.SecurityElement.Escape(m_MethodToInvoke) + "</function>\n";
		XMLString += "\t\t<parameters>" + System.Security.SecurityElement.Escape(m_Parameters) + "</parameters>\n";
		XMLString += "\t\t<next>" + m_Sibling.ToString() + "</next>\n";
		XMLString += "\t</node>\n";
		return XMLString;
	}
	
	public GameObject GetGameObject()
	{
		return m_GameObject;
	}
	
	public void SetGameObject(GameObject _GO)
	{
		m_GameObject = _GO;
		// Keeps the stored name in step with the object, so ToXML writes the new object's name, or
		// an empty one for null.
		if(m_GameObject == null)
			m_GameObjectName = string.Empty;
		else
			m_GameObjectName = m_GameObject.name;
	}
	
	public string GetMethod()
	{
		return m_MethodToInvoke;
	}
	
	public void SetMethod(string _Method)
	{
		m_MethodToInvoke = _Method;
	}
	
	public string GetGameObjectName()
	{
		return m_GameObjectName;
	}
	
	public void SetGameObjectName(string _Name)
	{
		m_GameObjectName = _Name;
	}
	
	public string GetParameters()
	{
		return m_Parameters;
	}
	
	public void SetParameters(string _Params)
	{
		m_Parameters = _Params;
	}
	
	public bool GetObjectIn()
	{
		return m_ObjectInScene;
	}
	
	public void SetObjectIn(bool _Set)
	{
		m_ObjectInScene = _Set;
	}
}
