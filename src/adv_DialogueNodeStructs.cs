/*
 * Defines the enums shared by dialogue nodes and maps interface names and types to interface
 * objects. Each enum ends in COUNT, which loops use as the number of real members, so new members
 * belong before it.
 */
using UnityEngine;

public abstract class adv_DialogueNodeStructs
{
	public enum ValueTypes
	{
		BOOL,
		FLOAT,
		INT,
		STRING,
		COUNT,
	};

	public enum Operator
	{
		EQUAL,
		NOT_EQUAL,
		GREATER_THAN,
		LESS_THAN,
		LESS_EQUAL,
		GREATER_EQUAL,
		COUNT,
	}

	public enum InterfaceTypes
	{
		QUEST_MANAGER = 0,
		INVENTORY_MANAGER,
		CUTSCENE_MANAGER,
		CHAR_DATA,
		DIALOGUE_MANAGER,
		COUNT,
	};

	public static adv_DialogueNodeInterface GetInterface(InterfaceTypes _InterfaceType)
	{
		// Returns the interface class's static instance if it is set, otherwise a new instance;
		// CHAR_DATA and any unlisted type fall to the default case and get the quest interface.
		switch(_InterfaceType)
		{
		case InterfaceTypes.QUEST_MANAGER:
			if(adv_QuestDialogueInterface.m_QuestInterface == null)
				return new adv_QuestDialogueInterface();
			else 
				return adv_QuestDialogueInterface.m_QuestInterface;
		case InterfaceTypes.CUTSCENE_MANAGER:
			if(adv_CutsceneDialogueInterface.m_CutsceneInterface == null)
				return new adv_CutsceneDialogueInterface();
			else 
				return adv_CutsceneDialogueInterface.m_CutsceneInterface;
		case InterfaceTypes.INVENTORY_MANAGER:
			if(adv_InventoryDialogueInterface.m_InventInterface == null)
				return new adv_InventoryDialogueInterface();
			else
				return adv_InventoryDialogueInterface.m_InventInterface;
		case InterfaceTypes.DIALOGUE_MANAGER:
			if(adv_DialogueDialogueInterface.m_DlgInterface == null)
				return new adv_DialogueDialogueInterface();
			else
				return adv_DialogueDialogueInterface.m_DlgInterface;
		default:
			if(adv_QuestDialogueInterface.m_QuestInterface == null)
				return new adv_QuestDialogueInterface();
			else 
				return adv_QuestDialogueInterface.m_QuestInterface;
		}
	}

	public static InterfaceTypes GetInterfaceType(string _InterfaceString)
	{
		for(int count = 0; count < (int)InterfaceTypes.COUNT; count++)
		{
			// Matching is exact and case-sensitive against enum names; an unknown string gives
			// QUEST_MANAGER.
			if(_InterfaceString == ((InterfaceTypes)count).ToString("f"))
				return (InterfaceTypes)count;
		}
		return InterfaceTypes.QUEST_MANAGER;
	}
}
