using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PetNameSelector : MonoBehaviour
{
	TextAsset m_NamesTextFile;
	
	public UILabel m_NameDisplay;
	public UILabel m_NamePrefab;
	
	public UICenterOnChild m_CenteredFirstName;
	public UIDraggablePanel m_FirstNamePanel;
	
	public string m_PetName = "Nameless";
	
	public GameObject[] m_MenuHidden;
	
	public AudioClip m_NameWheelAudio;
	protected float m_LastWheelY;
	
    public TutorialManager m_TutorialManager;
    public Tutorial_AnimalCreator m_refAnimalCreator;

	
	public void Start()
	{
        // Start throws if this resource is missing, because the text is read without a null check.
        m_NamesTextFile = Resources.Load("InitialDatabase/PetNames", typeof(TextAsset)) as TextAsset;
		
		//remove line breaks our else the parser will go insane
		string _NamesText = m_NamesTextFile.text.Replace("\r", string.Empty).Replace("\n", string.Empty);
		
		//split the file at ':'s to make it an array of values
		string[] _NamesList = _NamesText.Split(char.Parse(":"));
		
		//process the names
		ProcessNames(_NamesList, m_CenteredFirstName);
		
		//awake says we don't have children
		CheckNames();
		
		// Randomising is deferred a frame; see DelayedRandom.
		StartCoroutine(DelayedRandom());
	}
	
	//We don't have children at Awake time, but we should by now, so wait a frame then do our randomisation.
    private IEnumerator DelayedRandom()
	{
		// Wait a frame to make sure all children are initialised.
		yield return null;
		
		// Randomise our names.
		RandomName();
	}
	
	private void OnEnable()
	{
		// Records the starting wheel position so the first Update after enabling does not play the
		// tick sound.
		Transform tempTransform = m_CenteredFirstName.IfIWereToCenter();
		if(tempTransform != null)
		{
			m_LastWheelY = tempTransform.localPosition.y;
		}
	}
	
	private void ProcessNames(string[] a_NamesList, UICenterOnChild a_CenterOnObject)
	{
		// Prepare our list.
		List<GameObject> _Children = new List<GameObject>();
		
		// Gather our children.
		foreach(Transform _Child in a_CenterOnObject.transform)
		{
			// Add this child to list.
			_Children.Add(_Child.gameObject);
		}
		
		// Destroy our children.
		_Children.ForEach(child => Destroy(child));
		
		//loop through the array. if there's something there then create a corresponding name label
		for(int _NameIndex = 0; _NameIndex < a_NamesList.Length; _NameIndex++)
		{
			//if the name is valid
			if((a_NamesList[_NameIndex] != string.Empty)
				&& (a_NamesList[_NameIndex] != "\n"))
			{
				//create a label      //add it to the list
				UILabel _NameLabel = (UILabel)Instantiate(m_NamePrefab);
				_NameLabel.text = a_NamesList[_NameIndex];
				_NameLabel.transform.parent = a_CenterOnObject.transform;
				_NameLabel.transform.localPosition = Vector3.zero;
				// Labels are stacked at the origin; the UIGrid reposition below lays them out.
				// Children destroyed above are only removed at the end of the frame, so this
				// reposition still counts them.
				_NameLabel.transform.localScale = Vector3.one * 40f;
			}
		}
		
		a_CenterOnObject.GetComponent<UIGrid>().Reposition();
	}
	
	
	private void Update()
	{
		CheckNames();
		
		// Plays the tick sound once for each frame on which the child that would be centred
		// changes position.
		float _CurrentY = m_CenteredFirstName.IfIWereToCenter().localPosition.y;
		
		if(m_LastWheelY != _CurrentY)
		{
			NGUITools.PlaySound(m_NameWheelAudio);
		}
		
		m_LastWheelY = _CurrentY;
	}
	
	
	
	private void CheckNames()
	{
		//make sure the target object is valid
		if(m_CenteredFirstName.centeredObject != null)
		{
			//set the name to the label
			m_NameDisplay.text = m_PetName = m_CenteredFirstName.centeredObject.GetComponent<UILabel>().text;
		}
	}
	
	
	// Open/Close our name selector.
	public void Open()
	{
		gameObject.SetActive(true);
		
		foreach(GameObject _BlockingObject in m_MenuHidden)
		{
			_BlockingObject.SetActive(false);
		}
	}

    public void Close()
    {
         gameObject.SetActive(false);

         foreach (GameObject _BlockingObject in m_MenuHidden)
         {
               _BlockingObject.SetActive(true);
         }
    }

    /// <summary>
    /// Outside the tutorial the name is only stored in m_PetName.
    /// </summary>
    public void AcceptName()
    {
        // Ensure our name is up to date.
        CheckNames();

        // If we're not in the context of the tutorial,
        if (m_refAnimalCreator == null) { return; }

            // Set pet name,
            m_refAnimalCreator.AnimalName_Set(m_PetName);
    }
	
	// Randomise our selection.
	public void RandomName()
	{
		RandomiseName(m_CenteredFirstName, m_FirstNamePanel);
	}
	
	
	// Randomise a name.
	private void RandomiseName(UICenterOnChild a_CenteredName, UIDraggablePanel a_NamePanel)
	{		
		//figure out the index of the name we are centered on
		int _CenteredNameIndex = Mathf.RoundToInt(a_CenteredName.transform.childCount / 2.0f);
		
		//loop through all the children of a name
		for(int _NameIndex = 0; _NameIndex < a_CenteredName.transform.childCount; _NameIndex++)
		{
			//if the name is the one we are centered on
			if(a_CenteredName.transform.GetChild(_NameIndex).gameObject == a_CenteredName.centeredObject)
			{
				//it is our centered name
				_CenteredNameIndex = _NameIndex;
			}
		}
		
		//calculate how many places up or down we can move from this name
		int _MinIndexChange = - _CenteredNameIndex;
		// childCount minus the index, so the range below goes up to the last child.
		int _MaxIndexChange = a_CenteredName.transform.childCount - _CenteredNameIndex;
		
		//calculate a random name, one child down (because centering takes time)
		int _RandomNameOffset = Random.Range(_MinIndexChange, _MaxIndexChange -1) * 60;
		
		//change to the new name
		a_NamePanel.MoveRelative(new Vector3(0.0f, _RandomNameOffset, 0.0f));

        //make sure the mask is centered
        a_CenteredName.Recenter();
	}
	
	
	// Move (Down/Up) a name.
	private void MoveName(UICenterOnChild a_CenteredName, UIDraggablePanel a_NamePanel, bool a_MoveUp)
	{
		//turn the bool to a level change
		int _IndexChange = (a_MoveUp == true ? -1 : 1 ) * Mathf.RoundToInt(a_CenteredName.GetComponent<UIGrid>().cellHeight);
		
		//change to the new name
		a_NamePanel.MoveRelative(new Vector3(0.0f, _IndexChange, 0.0f));

        // Recentring snaps the wheel onto whichever label is now nearest the centre.
        a_CenteredName.Recenter();
	}
	
	
	
	//move the first name
	private void NameUp()
	{
		MoveName(m_CenteredFirstName, m_FirstNamePanel, true);
	}
	
	private void NameDown()
	{
		MoveName(m_CenteredFirstName, m_FirstNamePanel, false);
	}
}
