/*
 * A choice panel fills in a portrait, prompt and speaker name from character data, spawns one list
 * item per choice tagged with its index, and shows itself. A list item click or DefaultClose
 * reaches MakeChoice, which hides the panel and passes the chosen index to the dialogue manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class adv_DlgChoiceGUI : Generic_GUI 
{
	public GameObject m_CharPortrait;
	
	//Choice List
	public GameObject m_DefaultScrollablePrefab;
	public GameObject m_ChoicePrefab;
	public int m_Default;
	private int m_CurrentChoice;
	private int m_NumChoices;
	private float m_ChoiceTimer;
	public scrTimeKeeper m_TK;
	public float m_InputDelay = 0.15f;
	
	//Dialogue Manager
	public UILabel m_Text;
	public UILabel m_CharName;
	
	public override void Initialise()
	{
		Debug.Log("You cannot use a default constructor for a DialogueChoiceGUI");
	}
	
	public void Awake()
	{
	}
	
	private void Update()
	{
		
	}
	
	/// <summary>
	/// Use this overload rather than the parameterless Initialise, which only logs a message.
	/// a_Default should be a valid index into a_Choices, because DefaultClose selects it directly.
	/// </summary>
	public void Initialise(adv_CharacterData a_Character, string a_Text, string[] a_Choices, int a_Default)
	{
		if(m_TK == null)
		{
			m_TK = (scrTimeKeeper) FindObjectOfType(typeof(scrTimeKeeper));
		}
		
		if(m_CharPortrait != null)
		{
			m_CharPortrait.GetComponent<Renderer>().material.SetTexture("_MainTex", a_Character.GetPortrait());
		}
		
		m_Text.text = a_Text;
		m_CharName.text = a_Character.m_CharacterName;
		m_Default = a_Default;
		
		//Instantiate the correct number and position of Choice Prefabs
		for(int i = 0; i < a_Choices.Length; i ++)
		{
			GameObject choice = (GameObject)Instantiate(m_ChoicePrefab);
			// Each choice prefab needs a child named ActionScript that carries adv_ChoiceListItem;
			// the index set here is what its click reports.
			adv_ChoiceListItem scr = choice.transform.Find("ActionScript").gameObject.GetComponent<adv_ChoiceListItem>();
			scr.m_ChoiceIndex = i;
			// Stored upper-cased; the list item adds its colour prefix to this text every frame.
			scr.m_OriginalText = a_Choices[i].ToUpper();
		}
		
		m_NumChoices = a_Choices.Length;
		m_CurrentChoice = a_Default;

		Enable();
	}
	
	public override void DefaultClose()
	{
		MakeChoice(m_Default);
	}
	
	public void MakeChoice(int a_ChoiceIndex)
	{
		// The panel is hidden before SelectChoice, so it is already down when the manager moves
		// on.
		Disable();
		adv_DialogueManager.m_DialogueManager.SelectChoice(a_ChoiceIndex);
	}
	
	public void Close()
	{
		Disable();
	}
}
