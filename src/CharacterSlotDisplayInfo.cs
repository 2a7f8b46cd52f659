using UnityEngine;
using System;

//Holds all the information about a particular character slot
public class CharacterSlotDisplayInfo
{
	/// <summary>
	/// Only the full constructor sets this; the index-only constructor leaves it false, which marks
	/// a slot with no character.
	/// </summary>
	public bool m_Set;

	public int m_Id;
	public string m_Name;
	public bool m_Primary;
	public int m_Level;
	public string m_PetName;
	public float m_PetScale = 0.5f;
	public EPetSpecies m_PetType;
	public object m_Appearance;
	public object m_EquipSlots;

    public DateTime m_LastUpdated;

	public string m_Region;

	public CharacterSlotDisplayInfo(int a_Id, string a_Name, bool a_Primary, int a_Level, string a_PetName, EPetSpecies a_PetType, object a_Appearance, object a_EquipSlots, DateTime a_LastUpdated, string a_Region)
	{
		m_Set = true;

		m_Id = a_Id;
		m_Name = a_Name;
		m_Primary = a_Primary;
		m_Level = a_Level;
		m_PetName = a_PetName;
		m_PetType = a_PetType;

        Debug.Log("---- PET TYPE = " + a_PetType);

		m_Appearance = a_Appearance;

		m_EquipSlots = a_EquipSlots;
		m_LastUpdated = a_LastUpdated;

		m_Region = a_Region;

        // Appearance must be non-null here, since ToString is called on it; the pet scale comes
        // from the parsed appearance and replaces the 0.5 default.
        PlayerAppearanceData _appData = PlayerAppearanceData.GetFromJSON(a_Appearance.ToString());

        m_PetScale = _appData.m_PetScalar;
	}

	//A character slot that doesn't actually have a character in it, the index of it is just stored
	public CharacterSlotDisplayInfo(int a_Id)
	{
		m_Id = a_Id;
	}
}
