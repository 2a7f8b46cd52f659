/*
 * NPC reachable through a static instance; it can swap in a new dialogue asset and reload its tree
 * on demand.
 */
using UnityEngine;

public class adv_InteractionDialogue : adv_NonPlayerCharacter
{
	public static adv_InteractionDialogue m_Instance;
	
	private void Awake()
	{
		m_Instance = this;
	}
	
	public void LoadNewTree(TextAsset a_NewTextAsset)
	{
		m_DialogueTree.m_Dialogue = a_NewTextAsset;
		m_DialogueTree.LoadTree();
	}
	
	void OnDestroy()
	{
		if(m_Instance == this)
		{
			m_Instance = null;
		}	
	}
}
