using UnityEngine;

//This script holds a character in the game and populates the information of the display portion of the prefab.  
//It's used pretty much for the preview on the left side of the screen when in character selection scene and for the column section in first scene
public class CharacterSlot : MonoBehaviour 
{
    //Holders for the children we need to parent things with
	public GameObject m_LockedSlotGroup;
	public GameObject m_FreeSlotGroup;
	public GameObject m_HasCharacterGroup;
    //Labels and textures
	public UITexture m_PlayerAvatar;
	public UITexture m_PetAvatar;
	public UILabel m_CharName;

	public UILabel m_LevelLabel;
	public UILabel m_LastOnlineLabel;

	int m_CharId = 0;

	public CharacterSelection m_CSelection;
	public CharacterSlotDisplayInfo m_DisplayInfo;

	public int CharId
	{
		get{return m_CharId;}
	}

	/// <summary>
	/// Shows only the filled group and points the button's hover sprite at it; null avatar textures
	/// keep whatever texture was already shown.
	/// </summary>
	public void InitHasCharacter(Texture a_PlayerAvatar, Texture a_PetAvatar, string a_CharName, string a_Level, EPlayerClass a_eClass, string a_LastOnline, int a_CharId)
	{
		m_LockedSlotGroup.SetActive(false);
		m_FreeSlotGroup.SetActive(false);
		m_HasCharacterGroup.SetActive(true);

		if (a_PlayerAvatar != null)
        {
            m_PlayerAvatar.mainTexture = a_PlayerAvatar;
		}

		if (a_PetAvatar != null)
        {
            m_PetAvatar.mainTexture = a_PetAvatar;
		}
		
		m_CharName.text = a_CharName;

		m_LevelLabel.text = a_Level;
		
		// With a valid class the label reads class name, a space, then the level text, for example
		// a class name followed by "12".
		if(a_eClass != EPlayerClass.INVALID)
		{
			m_LevelLabel.text = ClassDataUtility.GetNameOfClass(a_eClass) + " " + m_LevelLabel.text;
		}

		m_LastOnlineLabel.text = a_LastOnline;

		m_CharId = a_CharId;

        GetComponent<UIImageButton>().target = m_HasCharacterGroup.GetComponentInChildren<UISprite>();
        GetComponent<UIButtonSound>().enabled = true;
	}

	public void InitLocked()
	{
		m_LockedSlotGroup.SetActive(true);
		m_FreeSlotGroup.SetActive(false);
		m_HasCharacterGroup.SetActive(false);

        // A locked slot gets no click sound, but the button and OnClick still respond.
        GetComponent<UIButtonSound>().enabled = false;
	}

	/// <summary>
	/// For an empty slot the index is stored as the character id, so CharId holds a slot index
	/// rather than a character id here.
	/// </summary>
	public void InitEmpty(int a_EmptyIndex)
	{
		m_CharId = a_EmptyIndex;
		m_DisplayInfo = new CharacterSlotDisplayInfo(a_EmptyIndex);//this should encapsulate all the info regarding this character slot

		m_LockedSlotGroup.SetActive(false);
		m_FreeSlotGroup.SetActive(true);
		m_HasCharacterGroup.SetActive(false);

        GetComponent<UIImageButton>().target = m_FreeSlotGroup.GetComponentInChildren<UISprite>();
        GetComponent<UIButtonSound>().enabled = true;
    }

	public void SetAsSelected(bool a_IsSelected)
	{
        // Passing false never restores the normal sprite, so deselecting has to be handled
        // elsewhere.
        if(a_IsSelected == true)
        {
            UIImageButton _button = GetComponent<UIImageButton>();
            _button.normalSprite = string.Empty;   
        }
    }

    public void OnClick()
    {
		// Whether the slot holds a character is read from which group is active, so the Init
		// methods must have run first.
		bool _hasCharacter = m_HasCharacterGroup.activeInHierarchy;
		if(m_CSelection != null)
		{
			m_CSelection.Selected(m_DisplayInfo, _hasCharacter);
		}
    }
}
