/*
 * Builds a character name from three scrolling wheels of labels (first, middle and last name)
 * filled from the text resource "InitialDatabase/CharacterNames". The resource holds four
 * ';'-separated records, each a ':'-separated list, read in NameTypes order. Start fills the
 * wheels, scrolls each to a random entry, writes the name and then closes the panel. While the
 * panel is active, Update rebuilds the name each frame from the label each wheel centers on.
 * Update also plays a click sound when a wheel's centered item changes height.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterNameSelector : MonoBehaviour 
{
	/// <summary>
	/// Values index the records in the names file, so record order must match: boy, girl, middle,
	/// last.
	/// </summary>
	private enum NameTypes
	{
		BoyFirstName,
		GirlFirstName,
		MiddleName,
		LastName
	}

	private TextAsset m_NamesTextFile;

	public string m_CharacterName = "Inspector Defaulto";

	public UILabel m_NameDisplay;

	public UILabel m_NamePrefab;

	public UICenterOnChild m_CenteredFirstName;
	public UIDraggablePanel m_FirstNamePanel;

	public UICenterOnChild m_CenteredMiddleName;
	public UIDraggablePanel m_MiddleNamePanel;

	public UICenterOnChild m_CenteredLastName;
	public UIDraggablePanel m_LastNamePanel;

	public GameObject[] m_MenuHidden;

	private string[] maleFirstNames;
	private string[] femaleFirstNames;

	public void Start() 
	{
		// The "as" cast yields null if the resource is missing, and the next line would then
		// throw.
		m_NamesTextFile = Resources.Load("InitialDatabase/CharacterNames", typeof(TextAsset)) as TextAsset;

		// Trim below only strips the ends of each record, so empty or newline-only entries can
		// remain after splitting; ProcessNames skips them.
		string namesText = m_NamesTextFile.text.Replace(System.Environment.NewLine, string.Empty);
		// Fewer than four records makes one of the record lookups below throw
		// IndexOutOfRangeException.
		string[] records = namesText.Split(';');
		
		string firstName = records[(int)NameTypes.BoyFirstName].Trim();
		string[] boyFirstNames = firstName.Split(':');
		maleFirstNames = boyFirstNames;
		
		string girlFirstName = records[(int)NameTypes.GirlFirstName].Trim();
		string[] girlFirstNames = girlFirstName.Split(':');
		femaleFirstNames = girlFirstNames;
										
		// Both first-name arrays are kept in fields so that RandomiseName(bool) can refill the
		// wheel later for either gender.
		if (PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerIsMale == true)
		{
			ProcessNames(boyFirstNames, m_CenteredFirstName);
		}
		else
		{
			ProcessNames(girlFirstNames, m_CenteredFirstName);
		}
	
		string middleName = records[(int)NameTypes.MiddleName].Trim();
		string[] midNames = middleName.Split(':');
        ProcessNames(midNames, m_CenteredMiddleName);
		
		string lastName = records[(int)NameTypes.LastName].Trim();
		string[] lastNames = lastName.Split(':');
        ProcessNames(lastNames, m_CenteredLastName);
		// Order matters: the wheels must be filled before they are scrolled, and scrolled before
		// CheckNames reads the centered labels.
		RandomName();
		CheckNames();
		
		// Close deactivates this object, so OnEnable runs again when Open is next called.
		Close();
	}

	/// <summary>
	/// Seeds the last-frame heights of the centered items so that Update does not play a sound on
	/// the first frame after opening; null is skipped because a wheel may have nothing centered.
	/// </summary>
	private void OnEnable() 
	{
		m_CenteredFirstName.GetComponent<UIGrid>().Reposition();

		Transform firstNameCurrent = m_CenteredFirstName.IfIWereToCenter();
		Transform secondNameCurrent = m_CenteredMiddleName.IfIWereToCenter();
		Transform lastNameCurrent = m_CenteredLastName.IfIWereToCenter();

		if (firstNameCurrent != null)
		{
			m_LastWheelYFirstName = firstNameCurrent.localPosition.y;
		}
		if (secondNameCurrent != null)
		{
			m_LastWheelYMidName = secondNameCurrent.localPosition.y;
		}
		if (lastNameCurrent != null)
		{
			m_LastWheelYLastName = lastNameCurrent.localPosition.y;
		}
	}

	/// <summary>
	/// Refills the first-name wheel with the given gender's list, then draws a first name from that
	/// list.
	/// </summary>
	public void RandomiseName(bool a_IsMale)
	{
		if (a_IsMale == true)
		{
			ProcessNames(maleFirstNames, m_CenteredFirstName);
		}
		else
		{
			ProcessNames(femaleFirstNames, m_CenteredFirstName);
		}

		DefaultName(a_IsMale);
	}

	/// <summary>
	/// Clears the wheel, adds one prefab label per usable name, then lays out the grid and snaps to
	/// the nearest label.
	/// </summary>
	public void ProcessNames(string[] a_NamesList, UICenterOnChild a_CenterOnObject)
	{
		//Grab each existing name and destroy it, we want to start with a fresh list each time
		List<GameObject> childrenObjects = new List<GameObject>();
		foreach (Transform child in a_CenterOnObject.transform) 
		{
			childrenObjects.Add(child.gameObject);
		}
		// The old labels are destroyed immediately, so they are no longer children when
		// Reposition runs below.
		childrenObjects.ForEach(child => DestroyImmediate(child));
		
		//then bring in the names from the textfile and do a bit more initialisation on them
		for (int i = 0; i < a_NamesList.Length; i++)
		{
			// Removes entries that are empty or a bare newline left by the split.
			if (a_NamesList[i] != string.Empty && a_NamesList[i] != "\n")
			{
				UILabel newName = Instantiate(m_NamePrefab) as UILabel;
				newName.text = a_NamesList[i];
				newName.transform.parent = a_CenterOnObject.transform;
				newName.transform.localPosition = Vector3.zero;
				newName.transform.localScale = Vector3.one * 40f;
			}
		}
		
		a_CenterOnObject.GetComponent<UIGrid>().Reposition();
		a_CenterOnObject.Recenter();
	}
	
	void Update() 
	{
		CheckNames();

		float newWheelYPosFirstName = m_CenteredFirstName.IfIWereToCenter().localPosition.y;
		float newWheelYPosMidName = m_CenteredMiddleName.IfIWereToCenter().localPosition.y;
		float newWheelYPosLastName = m_CenteredLastName.IfIWereToCenter().localPosition.y;

		// The else-if chain plays at most one sound per frame, even if several wheels moved.
		if (m_LastWheelYFirstName != newWheelYPosFirstName)
		{
			NGUITools.PlaySound(m_NameWheelAudio);
		}
		else if (m_LastWheelYMidName != newWheelYPosMidName)
		{
			NGUITools.PlaySound(m_NameWheelAudio);
		}
		else if (m_LastWheelYLastName != newWheelYPosLastName)
		{
			NGUITools.PlaySound(m_NameWheelAudio);
		}

		// Stored each frame whether or not a sound played, so each move is heard only on the frame
		// it happens.
		m_LastWheelYFirstName = newWheelYPosFirstName;
		m_LastWheelYMidName = newWheelYPosMidName;
		m_LastWheelYLastName = newWheelYPosLastName;
	}

	/// <summary>
	/// The first name comes from the array, not from the wheel; the middle and last names come from
	/// the centered labels. Nothing is written unless all three wheels have a centered object.
	/// </summary>
	private void DefaultName(bool a_IsMale)
	{
		string firstName = a_IsMale ? maleFirstNames[Random.Range(0, maleFirstNames.Length)] : femaleFirstNames[Random.Range(0, femaleFirstNames.Length)];

		if (m_CenteredFirstName.centeredObject != null && m_CenteredMiddleName.centeredObject != null && m_CenteredLastName.centeredObject != null)
		{
			m_NameDisplay.text = m_CharacterName = firstName + " " 
				+ m_CenteredMiddleName.centeredObject.GetComponent<UILabel>().text 
				+ m_CenteredLastName.centeredObject.GetComponent<UILabel>().text;
		}
	}

	private void CheckNames()
	{
		if (m_CenteredFirstName.centeredObject != null && m_CenteredMiddleName.centeredObject != null && m_CenteredLastName.centeredObject != null)
		{
			m_NameDisplay.text = m_CharacterName = m_CenteredFirstName.centeredObject.GetComponent<UILabel>().text + " " 
				+ m_CenteredMiddleName.centeredObject.GetComponent<UILabel>().text 
					+ m_CenteredLastName.centeredObject.GetComponent<UILabel>().text;
		}
	}

	/// <summary>
	/// Shows this panel and hides each object in m_MenuHidden; Close reverses both.
	/// </summary>
	public void Open()
	{
		gameObject.SetActive(true);

		foreach (GameObject gObj in m_MenuHidden)
		{
			gObj.SetActive(false);
		}
	}

	public void Close()
	{
		gameObject.SetActive(false);

		foreach (GameObject gObj in m_MenuHidden)
		{
			gObj.SetActive(true);
		}
	}

	/// <summary>
	/// Writes the name from the current wheel positions before closing.
	/// </summary>
	public void AcceptName()
	{
		CheckNames();
		
		Close();
	}

	#region WHEELS!

	public void RandomName()
	{
		RandomiseName(m_CenteredFirstName, m_FirstNamePanel);
		RandomiseName(m_CenteredMiddleName, m_MiddleNamePanel);
		RandomiseName(m_CenteredLastName, m_LastNamePanel);
	} 

	/// <summary>
	/// Finds the index of the centered child. If no child is centered, it falls back to half the
	/// child count. It then scrolls by a random whole number of grid cells measured from that
	/// index. Example: 10 children with index 3 centered gives Random.Range(-3, 6), which is a step
	/// from -3 to 5. Each step is multiplied by the rounded cell height.
	/// </summary>
	private void RandomiseName(UICenterOnChild a_CenteredName, UIDraggablePanel a_NamePanel)
	{
		int childCount = Mathf.RoundToInt((float)a_CenteredName.transform.childCount / 2f);
		for (int i = 0; i < a_CenteredName.transform.childCount; i++)
		{
			//might as well find it as the current centered name while we're here
			if (a_CenteredName.transform.GetChild(i).gameObject == a_CenteredName.centeredObject)
			{
				childCount = i;
			}
		}

		//randomise backwards and forwards so that it's more random
		int topRange = -childCount; //From the centered: -9, -8...8,9 -> when we move 9 in the positive, it actually moves the names down, hence the range is negative - positive
		int bottomRange = (a_CenteredName.transform.childCount - childCount); // assumes that we don't want to go past half the numbers. eg 10/2 + 5 = max
		//the top range is negative and we need to know the amount between it and the bottom range so we take one off.

		int randMoveAmount = Random.Range(topRange, bottomRange - 1) * Mathf.RoundToInt(a_CenteredName.GetComponent<UIGrid>().cellHeight);
		a_NamePanel.MoveRelative(new Vector3(0f, randMoveAmount, 0f));

		// Snaps the wheel onto the label nearest its new position.
		a_CenteredName.Recenter();
	}

	/// <summary>
	/// Scrolls by exactly one grid cell; moving up uses a negative offset.
	/// </summary>
	private void MoveName(UICenterOnChild a_CenteredName, UIDraggablePanel a_NamePanel, bool a_MoveUp)
	{
		int moveDirectionModifier = a_MoveUp ? -1 : 1; //true == move up
		int randMoveAmount = moveDirectionModifier * Mathf.RoundToInt(a_CenteredName.GetComponent<UIGrid>().cellHeight);
		a_NamePanel.MoveRelative(new Vector3(0f, randMoveAmount, 0f));

		a_CenteredName.Recenter();
	}

	private void FirstNameUp()
	{
		MoveName(m_CenteredFirstName, m_FirstNamePanel, true);
	}

	private void FirstNameDown()
	{
		MoveName(m_CenteredFirstName, m_FirstNamePanel, false);
	}

	private void MidNameUp()
	{
		MoveName(m_CenteredMiddleName, m_MiddleNamePanel, true);
	}

	private void MidNameDown()
	{
		MoveName(m_CenteredMiddleName, m_MiddleNamePanel, false);
	}

	private void LastNameUp()
	{
		MoveName(m_CenteredLastName, m_LastNamePanel, true);
	}

	private void LastNameDown()
	{
		MoveName(m_CenteredLastName, m_LastNamePanel, false);
	}

	#endregion

	#region Sounds
	
	public AudioClip m_NameWheelAudio;
	
	/// <summary>
	/// Heights of each wheel's centered item from the last frame, compared in Update.
	/// </summary>
	protected float m_LastWheelYFirstName;
	protected float m_LastWheelYMidName;
	protected float m_LastWheelYLastName;

	#endregion
}
