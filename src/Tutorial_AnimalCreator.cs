using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

//-----------------------------------------
//	Creature customisation script that handles all creature selection UI.
//-----------------------------------------
public class Tutorial_AnimalCreator : MonoBehaviour
{
	//-----------------------------------------
	//	Variables
	//-----------------------------------------

	//	Tutorial manager reference
	public TutorialManager m_refTutorialManager = null; // Reference to the tutorial manager script

	//	Animal genus selection
	public GameObject m_goAnimalGenusMenu = null; // Menu for selecting genus
	public UILabel    m_AnimalGenusLabel = null;  // Genus label

	//	Animal type selection
	public GameObject m_goAnimalSpeciesMenu = null; // Menu for selecting species
	public UILabel    m_AnimalSpeciesLabel = null;  // Species label

	//	Player size slider
	public UISlider m_AnimalScalarSlider = null; // Player scale slider
	public UILabel  m_AnimalScalarLabel  = null; // Player shape label

	//	Player name selection
	public GameObject m_goAnimalNameMenu   = null; // Menu for entering a player name
	public UILabel    m_AnimalNameLabel    = null; // Player name label

	//	Model holders
	public GameObject m_goUIPetHolder         = null; // Pet model holder
	public GameObject m_goOffscreenPetHolder  = null; // Off screen pet holder - for resetting model position
	/// <summary>
	/// The camera is toggled through its GameObject, so showing or hiding the preview is a matter
	/// of setting it active or inactive.
	/// </summary>
	public GameObject m_refPetPreviewCamera   = null; // Camera that creates the preview pet texture

	//	Entry validation label
	public UILabel m_ConfirmAnimalLabel = null; // Confirm button label

	//	Pets
	public LairPetManager[] m_arrPetPrefabs = null;	// Reference to all pet prefabs placed inside the editor

	/// <summary>
	/// This stays null until a genus with at least one species is selected.
	/// </summary>
	private List< EPetSpecies > m_listValidAnimalTypes = null; // List of creatures available from choice of genus

	//	Pet preview
	public float          m_fViewScalar     = 50f; // Inspector variable to tweak the preview scale
	private LairPetManager m_refPreviewPet    = null; // Preview pet reference
	private float         m_fPetHolderRotation = 0f;   // Dragged rotation

	//	Animal data
	private EPetGenus   m_eSelectedAnimalClass = EPetGenus.INVALID;
	/// <summary>
	/// -1 means no species is chosen from the list. IterateUp from -1 goes to index 0, and
	/// IterateDown goes to the last entry.
	/// </summary>
	private int         m_iPetSpeciesLocalIndex = -1;               // Index within valid types, for setting from menus
	private EPetSpecies m_eSelectedAnimalType  = EPetSpecies.INVALID;      // Selected by player, in selection menu
	private float       m_fAnimalScalar         = 0.5f;                    // Selected by player, in selection menu
	private string      m_strAnimalName        = string.Empty;             // Player name

	//-----------------------------------------
	//	Functions
	//-----------------------------------------

	// This function is called when the instance of the script is being loaded
	void Awake()
	{
		//-------------------------------
		//	Check for tutorial manager
		//-------------------------------
		if( m_refTutorialManager == null )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No TutorialManager script has been linked!", gameObject );
		}

		//-------------------------------
		//	Check for UI references
		//-------------------------------
		if( m_goAnimalGenusMenu == null )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No animal genus selection menu gameobject has been linked!" , gameObject );
		}
		if( m_AnimalGenusLabel == null )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No animal genus UILabel has been linked!" , gameObject );
		}
		if( m_goAnimalSpeciesMenu == null )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No animal species selection menu gameobject has been linked!" , gameObject );
		}
		if( m_AnimalSpeciesLabel == null )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No animal species UILabel has been linked!" , gameObject );
		}
		if( m_AnimalScalarSlider == null )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No animal scalar UISlider has been linked!" , gameObject );
		}
		if( m_AnimalScalarLabel == null )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No animal scalar UILabel has been linked!" , gameObject );
		}
		if( m_goAnimalNameMenu == null )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No animal name selection menu gameobject has been linked!" , gameObject );
		}
		if( m_AnimalNameLabel == null )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No animal name label has been linked!" , gameObject );
		}

		//-------------------------------
		//	Check for player preview variables
		//-------------------------------
		if( m_goUIPetHolder == null )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No in-GUI pet holder gameobject has been linked!" , gameObject );
		}
		if( m_goOffscreenPetHolder == null )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No off-screen pet holder gameobject has been linked!" , gameObject );
		}
		if( m_refPetPreviewCamera == null )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No pet preview camera has been linked!" , gameObject );
		}
		// This is only a warning. The value is still used as it is to scale the preview.
		if( m_fViewScalar < 1f || m_fViewScalar > 100f )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : View scalar should be between 1 and 100!" , gameObject );
		}

		//-------------------------------
		//	Check for confirmation label
		//-------------------------------
		if( m_ConfirmAnimalLabel == null )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No confirm animal button label has been linked!" , gameObject );
		}

		//-------------------------------
		//	Check for pet prefab references
		//-------------------------------
		if( m_arrPetPrefabs == null || m_arrPetPrefabs.Length < 1 )
		{
			Debug.Log( "[" + gameObject.name + "] Tutorial_AnimalCreator.Awake() : No pet prefabs have been linked!" , gameObject );
		}

		//-------------------------------
		//	Initialise slider and label
		//-------------------------------
		if( m_AnimalScalarSlider != null )
		{
			// This sets the slider to the default 0.5. RandomiseAnimal below overwrites it when a
			// genus and species are found.
			m_AnimalScalarSlider.sliderValue = m_fAnimalScalar;
			m_AnimalScalarSlider.ForceUpdate();
		}

		//-------------------------------
		//	Prepare selection
		//-------------------------------
		RandomiseAnimal();
		// The labels are refreshed here as well, so the placeholder text shows even if
		// RandomiseAnimal returned false early.
		AnimalGenus_UpdateLabel();
		AnimalSpecies_UpdateLabel();

		//-------------------------------
		//	Initialise preview
		//-------------------------------
		AnimalPreview_Set();

		//-------------------------------
		//	Validate inputs
		//-------------------------------
		UpdateConfirmButton();
	}

	//-----------------------------------------

	//	Function to open animal selection menu and initialise it
	public void AnimalGenus_OpenMenu()
	{
		// Without a linked menu the preview camera stays on, because the return happens before it
		// is disabled.
		if( m_goAnimalGenusMenu == null )
		{
			return;
		}

		//	Hide player preview while menu is being selected
		AnimalPreview_DisableCamera();

		//	Show menu
		m_goAnimalGenusMenu.SetActive( true );
	}

	//	Called by AddEventDelegate that is attached to selection menu buttons
	public void AnimalGenus_Set( EPetGenus a_eGenus )
	{
		// INVALID and COUNT are sentinels, not genera. Ignoring them leaves the menu open and the
		// state unchanged.
		if( a_eGenus == EPetGenus.INVALID )
		{
			return;
		}
		if( a_eGenus == EPetGenus.COUNT )
		{
			return;
		}

		//	Set animal component parts
		m_eSelectedAnimalClass = a_eGenus;

		//	Close menu
		m_goAnimalGenusMenu.SetActive( false );

		// The list must be rebuilt before the species is randomised, because Randomise reads
		// m_listValidAnimalTypes. In the other order, the species would come from the previous
		// genus.
		AnimalSpecies_ResetList();
		AnimalSpecies_Randomise();
		AnimalGenus_UpdateLabel();
		AnimalSpecies_UpdateLabel();
		AnimalPreview_Set();

		//	Validate inputs
		UpdateConfirmButton();
	}

	//	Select an animal class
	public void AnimalGenus_IterateUp()
	{
		if( m_eSelectedAnimalClass == EPetGenus.INVALID || m_eSelectedAnimalClass == EPetGenus.COUNT )
		{
			//	Default to ursine
			m_eSelectedAnimalClass = EPetGenus.URSINE;
		}
		else
		{
			//	Iterate class index
			int iSpeciesClass = (int)m_eSelectedAnimalClass;
			iSpeciesClass++;

			//	Wrap around
			if( iSpeciesClass >= 8 )
			{
				iSpeciesClass = 0;
			}

			//	Set current animal
			m_eSelectedAnimalClass = (EPetGenus)iSpeciesClass;
		}


		//	Reset other animal components
		AnimalSpecies_ResetList();
		AnimalSpecies_Randomise();
		AnimalGenus_UpdateLabel();
		AnimalSpecies_UpdateLabel();
		AnimalName_UpdateLabel();

		//	Reset model rotation
		AnimalPreview_ResetRotation();

		//	Preview
		AnimalPreview_Set();

		//	Validate inputs
		UpdateConfirmButton();
	}

	/// <summary>
	/// This mirrors IterateUp, wrapping from 0 to 7.
	/// </summary>
	public void AnimalGenus_IterateDown()
	{
		if( m_eSelectedAnimalClass == EPetGenus.INVALID || m_eSelectedAnimalClass == EPetGenus.COUNT )
		{
			//	Default to last genus
			int iSpeciesClass = 7;
			m_eSelectedAnimalClass = (EPetGenus)iSpeciesClass;
		}
		else
		{
			//	Iterate class index
			int iSpeciesClass = (int)m_eSelectedAnimalClass;
			iSpeciesClass--;

			//	Wrap around
			if( iSpeciesClass < 0 )
			{
				iSpeciesClass = 7;
			}

			//	Set current animal
			m_eSelectedAnimalClass = (EPetGenus)iSpeciesClass;
		}


		//	Reset other animal components
		AnimalSpecies_ResetList();
		AnimalSpecies_Randomise();
		AnimalGenus_UpdateLabel();
		AnimalSpecies_UpdateLabel();
		AnimalName_UpdateLabel();

		//	Reset model rotation
		AnimalPreview_ResetRotation();

		//	Preview
		AnimalPreview_Set();

		//	Validate inputs
		UpdateConfirmButton();
	}
	
	//	Select genus
	private bool AnimalGenus_Randomise()
	{
		//	Select genus at random
		int iSpeciesClass = UnityEngine.Random.Range( 0, 8 );
		EPetGenus eSpeciesClass = (EPetGenus)iSpeciesClass;

		//	Get animals relating to this genus
		if( eSpeciesClass == EPetGenus.INVALID || eSpeciesClass == EPetGenus.COUNT )
		{
			return false;
		}

		//	Grab list of animals associated with this genus
		List< EPetSpecies > listSpecies = PetDataUtility.GetSpeciesListForGenus( eSpeciesClass );
		if( listSpecies == null )
		{
			return false;
		}
		if( listSpecies.Count < 1 )
		{
			return false;
		}

		//	Assign genus
		m_eSelectedAnimalClass = eSpeciesClass;
		// The list is assigned only when it is non-empty, so a later species randomise has
		// something to choose from.
		m_listValidAnimalTypes = listSpecies;


		//	Reset subsection bits
		AnimalSpecies_Reset();
		AnimalPreview_ResetRotation();

		UpdateConfirmButton();

		return true;
	}

	//	Update UI label
	private void AnimalGenus_UpdateLabel()
	{
		if( m_AnimalGenusLabel == null )
		{
			return;
		}

		string strAnimalClass = PetDataUtility.GetNameOfGenus( m_eSelectedAnimalClass );
		if( string.IsNullOrEmpty( strAnimalClass ) == true )
		{
			strAnimalClass = "(Select genus)";
		}

		m_AnimalGenusLabel.text = BinaryStringUtility.ToProperCase( strAnimalClass );
	}

	//-----------------------------------------

	//	Function to open animal selection menu and initialise it
	public void AnimalSpecies_OpenMenu()
	{
		if( m_goAnimalSpeciesMenu == null )
		{
			return;
		}

		//	Hide player preview while menu is being selected
		AnimalPreview_DisableCamera();

		//	Show menu
		m_goAnimalSpeciesMenu.SetActive( true );
	}

	//	Called by AddEventDelegate that is attached to selection menu buttons
	public void AnimalSpecies_Set( EPetSpecies a_eSpecies )
	{
		// The same sentinel rule applies to species. The species is not checked against the
		// current genus list, and m_iPetSpeciesLocalIndex is not updated.
		if( a_eSpecies == EPetSpecies.COUNT )
		{
			return;
		}
		if( a_eSpecies == EPetSpecies.INVALID )
		{
			return;
		}

		//	Set animal component parts
		m_eSelectedAnimalType = a_eSpecies;

		//	Close menu
		m_goAnimalSpeciesMenu.SetActive( false );

		//	Update label
		AnimalSpecies_UpdateLabel();

		//	Update preview
		AnimalPreview_Set();

		//	Validate inputs
		UpdateConfirmButton();
	}


	//	Select an animal type
	public void AnimalSpecies_IterateUp()
	{
		if( m_listValidAnimalTypes == null )
		{
			return;
		}
		if( m_listValidAnimalTypes.Count < 1 )
		{
			return;
		}


		//	Increment index
		m_iPetSpeciesLocalIndex++;

		//	Loop around
		if( m_iPetSpeciesLocalIndex >= m_listValidAnimalTypes.Count )
		{
			//	Default to first animal of this type
			m_iPetSpeciesLocalIndex = 0;
		}


		//	Set current animal species in data
		m_eSelectedAnimalType = m_listValidAnimalTypes[ m_iPetSpeciesLocalIndex ];


		AnimalSpecies_UpdateLabel();
		AnimalPreview_Set();

		//	Validate inputs
		UpdateConfirmButton();
	}

	public void AnimalSpecies_IterateDown()
	{
		if( m_listValidAnimalTypes == null )
		{
			return;
		}
		if( m_listValidAnimalTypes.Count < 1 )
		{
			return;
		}


		//	Decrement index
		m_iPetSpeciesLocalIndex--;

		//	Loop around
		if( m_iPetSpeciesLocalIndex < 0 )
		{
			//	Default to last animal of this type
			m_iPetSpeciesLocalIndex = m_listValidAnimalTypes.Count - 1;
		}


		//	Set current animal species in data
		m_eSelectedAnimalType = m_listValidAnimalTypes[ m_iPetSpeciesLocalIndex ];


		AnimalSpecies_UpdateLabel();
		AnimalPreview_Set();

		//	Validate inputs
		UpdateConfirmButton();
	}

	private bool AnimalSpecies_ResetList()
	{
		//	Clear index
		m_iPetSpeciesLocalIndex = -1;

		//	Null animal type
		m_eSelectedAnimalType = EPetSpecies.INVALID;

		//	Abort case
		if( m_eSelectedAnimalClass == EPetGenus.INVALID ||
			m_eSelectedAnimalClass == EPetGenus.COUNT )
		{
			//	Null out genus
			m_eSelectedAnimalClass = EPetGenus.INVALID;
			// A null list makes the species iterate and randomise calls return without changing
			// anything, until a valid genus is picked.
			m_listValidAnimalTypes = null;

			//	Update label
			AnimalSpecies_UpdateLabel();
			return false;
		}

		//	Update list
		m_listValidAnimalTypes = PetDataUtility.GetSpeciesListForGenus( m_eSelectedAnimalClass );

		//	Update label
		AnimalSpecies_UpdateLabel();

		//	Validate inputs
		UpdateConfirmButton();

		return true;
	}

	private bool AnimalSpecies_Randomise()
	{
		if( m_listValidAnimalTypes == null )
		{
			return false;
		}
		if( m_listValidAnimalTypes.Count < 1 )
		{
			return false;
		}

		//	Get index
		int iIndex = UnityEngine.Random.Range( 0, m_listValidAnimalTypes.Count );
		if( iIndex < 0 )
		{
			return false;
		}
		if( iIndex >= m_listValidAnimalTypes.Count )
		{
			return false;
		}

		//	Return species at index
		EPetSpecies eSpeciesResult = m_listValidAnimalTypes[ iIndex ];
		if( eSpeciesResult == EPetSpecies.INVALID || eSpeciesResult == EPetSpecies.COUNT )
		{
			return false;
		}

		//	Assign species
		m_iPetSpeciesLocalIndex = iIndex;
		m_eSelectedAnimalType = eSpeciesResult;

		//	Validate inputs
		UpdateConfirmButton();

		return true;
	}

	/// <summary>
	/// Unnamed species show the placeholder text, which also covers INVALID, where the name lookup
	/// gives nothing.
	/// </summary>
	private void AnimalSpecies_UpdateLabel()
	{
		if( m_AnimalSpeciesLabel == null )
		{
			return;
		}

		string strAnimalType = PetDataUtility.GetNameOfSpecies( m_eSelectedAnimalType );
		if( string.IsNullOrEmpty( strAnimalType ) == true )
		{
			strAnimalType = "(Select species)";
		}

		m_AnimalSpeciesLabel.text = BinaryStringUtility.ToProperCase( strAnimalType );
	}

	private void AnimalSpecies_Reset()
	{
		m_eSelectedAnimalType = EPetSpecies.INVALID;
		m_iPetSpeciesLocalIndex = -1;

		AnimalPreview_Reset();
		AnimalSpecies_UpdateLabel();
	}

	//-----------------------------------------

	//	Function controlling pet size
	private void AnimalScale_SelectBySlider()
	{
		if( m_AnimalScalarSlider == null )
		{
			return;
		}

		//	Grab slider value
		m_fAnimalScalar = m_AnimalScalarSlider.sliderValue;

		//	Update label
		AnimalScale_UpdateLabel();
	}

	//	Calculates a 3D scalar from the 0-1 scalar value
	private float AnimalScale_CalculateModelScalar( EPetSpecies a_ePetType )
	{
		//	Get pet height choice as world scalar
		float fPetHeight = Mathf.Lerp( 0.85f, 1.15f, m_fAnimalScalar );

		//	Apply UI preview scalar
		fPetHeight *= m_fViewScalar;

		return fPetHeight;
	}

	//	Random size
	private void AnimalScale_Randomise()
	{
		if( m_AnimalScalarSlider == null )
		{
			return;
		}

		//	Randomise value
		m_AnimalScalarSlider.sliderValue = m_fAnimalScalar = UnityEngine.Random.Range( 0f, 1f );
		m_AnimalScalarSlider.ForceUpdate();
	}

	//	Updates the label associated with this creature trait
	private void AnimalScale_UpdateLabel()
	{
		if( m_AnimalScalarLabel == null )
		{
			return;
		}

		if( m_AnimalScalarSlider == null )
		{
			return;
		}


		//	Create string describing the size
		string strLabel = "Size: ";
		// Each band is 0.2 wide and the lower bound is inclusive. Example: 0.5 shows "Average
		// sized", and 0.8 and above show "Huge".
		if( m_fAnimalScalar < 0.2f )
		{
			strLabel += "Tiny";
		}
		else if( m_fAnimalScalar < 0.4f )
		{
			strLabel += "Small";
		}
		else if( m_fAnimalScalar < 0.6f )
		{
			strLabel += "Average sized";
		}
		else if( m_fAnimalScalar < 0.8f )
		{
			strLabel += "Large";
		}
		else
		{
			strLabel += "Huge";
		}


		//	Mark the slider thumb sprite as changed so NGUI rebatches it
		m_AnimalScalarSlider.thumb.GetComponent< UISprite >().MarkAsChanged();

		//	Update label
		m_AnimalScalarLabel.text = strLabel;

		//	Update preview
		AnimalPreview_UpdateScale();
	}

	//-----------------------------------------

	//	Function to open animal selection menu and initialise it
	public void AnimalName_OpenMenu()
	{
		if( m_goAnimalNameMenu == null )
		{
			return;
		}

		//	Hide player preview while menu is being selected
		AnimalPreview_DisableCamera();

		//	Show menu
		m_goAnimalNameMenu.SetActive( true );
	}

	//	Called by AddEventDelegate that is attached to keyboard panel
	public void AnimalName_Set( string a_strName )
	{
		// An empty name is ignored, and the name menu stays open.
		if( string.IsNullOrEmpty( a_strName ) == true )
		{
			return;
		}

		//	Assign name
		m_strAnimalName = a_strName;

		//	Close menu
		m_goAnimalNameMenu.SetActive( false );

		//	Restore player preview
		AnimalPreview_EnableCamera();

		//	Update label
		AnimalName_UpdateLabel();

		//	Validate inputs
		UpdateConfirmButton();
	}

	//	Updates the label associated with this creature trait
	private void AnimalName_UpdateLabel()
	{
		if( m_AnimalNameLabel == null )
		{
			return;
		}

		//	Check for name
		if( string.IsNullOrEmpty( m_strAnimalName ) == true )
		{
			m_AnimalNameLabel.text = "Select a name";
			return;
		}

		//	Update label
		m_AnimalNameLabel.text = m_strAnimalName;
	}

	//-----------------------------------------

	//	Function to set pet model in the preview
	private void AnimalPreview_Set()
	{
		if( m_goUIPetHolder == null )
		{
			return;
		}

		//	Data checks
		if( m_arrPetPrefabs == null )
		{
			return;
		}
		if( m_arrPetPrefabs.Length < 1 )
		{
			return;
		}

		//	Abort cases
		bool bForceReset = false;
			 // Any missing genus or species also clears the preview, so no stale model stays on
			 // screen.
			 bForceReset = bForceReset || m_eSelectedAnimalClass == EPetGenus.INVALID;
			 bForceReset = bForceReset || m_eSelectedAnimalClass == EPetGenus.COUNT;
			 bForceReset = bForceReset || m_eSelectedAnimalType == EPetSpecies.INVALID;
			 bForceReset = bForceReset || m_eSelectedAnimalType == EPetSpecies.COUNT;
			 // An existing preview also forces a reset, so the previous pet goes back off screen
			 // and is hidden before another is shown. Without this, two pets could stay active
			 // under the holder.
			 bForceReset = bForceReset || m_refPreviewPet != null;


		//	Remove old pet from preview
		if( bForceReset == true )
		{
			AnimalPreview_Reset();
		}


		//	Get index
		int iSpeciesIndex = (int)m_eSelectedAnimalType;

		//	Check the index is valid for the prefab array
		if( iSpeciesIndex < 0 || iSpeciesIndex >= m_arrPetPrefabs.Length )
		{
			return;
		}

		//	Check for blank prefabs inside data
		if( m_arrPetPrefabs[ iSpeciesIndex ] == null )
		{
			return;
		}


		//	Reset holder scale
		m_goUIPetHolder.transform.localScale = Vector3.one;


		// The prefabs are scene instances indexed by the integer value of EPetSpecies, so the
		// array order must match the enum. They are reused, not instantiated: the chosen one is
		// activated and moved under the UI holder.
		m_refPreviewPet = m_arrPetPrefabs[ iSpeciesIndex ];
		m_refPreviewPet.gameObject.SetActive( true );
		m_refPreviewPet.PlayIdleAnimForever();

		m_refPreviewPet.gameObject.transform.SetParent( m_goUIPetHolder.transform );

		//	Have to account for NGUI scale factor when setting local position of pets
		m_refPreviewPet.gameObject.transform.localPosition = PetDataUtility.CalculateUIOffset( m_eSelectedAnimalType );
		m_refPreviewPet.gameObject.transform.localRotation = Quaternion.identity;
		m_refPreviewPet.gameObject.transform.localScale = Vector3.one;


		//	Update scale after setting parent
		AnimalPreview_UpdateScale();
		AnimalPreview_EnableCamera();
	}

	//	Function to reset and hide the creature model
	private void AnimalPreview_Reset()
	{
		if( m_refPreviewPet == null )
		{
			return;
		}

		//	Move pet back to it's holder while they grab a bite to eat
		if( m_goOffscreenPetHolder != null )
		{
			// The pet goes back under the off-screen holder so it stops being drawn in the UI. If
			// that holder is missing, the pet stays parented where it is.
			m_refPreviewPet.gameObject.transform.parent = m_goOffscreenPetHolder.transform;
		}

		//	Camera likes to go invisible if you don't handle it nicely
		AnimalPreview_DisableCamera();

		//	Reset position and hide the model
		m_refPreviewPet.gameObject.transform.localPosition = Vector3.zero;
		m_refPreviewPet.gameObject.SetActive( false );
		// Clearing the reference means the next AnimalPreview_Set does not treat this pet as a
		// preview to remove.
		m_refPreviewPet = null;

		//	Validate inputs
		UpdateConfirmButton();
	}

	private void AnimalPreview_ResetRotation()
	{
		if( m_goUIPetHolder == null )
		{
			return;
		}

		m_goUIPetHolder.transform.localRotation = Quaternion.identity;
	}

	private void AnimalPreview_UpdateScale()
	{
		if( m_goUIPetHolder == null )
		{
			return;
		}

		if( m_refPreviewPet == null )
		{
			return;
		}

		if( m_eSelectedAnimalClass == EPetGenus.INVALID )
		{
			return;
		}
		if( m_eSelectedAnimalClass == EPetGenus.COUNT )
		{
			return;
		}

		if( m_eSelectedAnimalType == EPetSpecies.INVALID )
		{
			return;
		}
		if( m_eSelectedAnimalType == EPetSpecies.COUNT )
		{
			return;
		}

		// The scale stays as it is until scrTimeKeeper.Instance exists, even when a pet is shown.
		if( scrTimeKeeper.Instance == null )
		{
			return;
		}

		//	Calculate scale from size choice
		float fPetScale = AnimalScale_CalculateModelScalar( m_eSelectedAnimalType );

		//	Update scale of preview model
		m_goUIPetHolder.transform.localScale = new Vector3( fPetScale, fPetScale, fPetScale );
	}

	//	Set the scene camera to active
	private void AnimalPreview_EnableCamera()
	{
		if( m_refPetPreviewCamera == null )
		{
			return;
		}

		//	Render nice pictures of avatar the player has made
		m_refPetPreviewCamera.gameObject.SetActive( true );
	}

	//	Set the scene camera to inactive
	private void AnimalPreview_DisableCamera()
	{
		if( m_refPetPreviewCamera == null )
		{
			return;
		}

		//	Stop rendering the preview
		m_refPetPreviewCamera.gameObject.SetActive( false );
	}

	//-----------------------------------------

	//	Function to randomise the custom creature
	private bool RandomiseAnimal()
	{
		//	Select animal and set region labels
		if( AnimalGenus_Randomise() == false )
		{
			// On failure nothing else is randomised. The genus may already have changed, but the
			// species and size have not.
			return false;
		}
		if( AnimalSpecies_Randomise() == false )
		{
			return false;
		}
		AnimalScale_Randomise();


		//	Update data
		AnimalGenus_UpdateLabel();
		AnimalSpecies_UpdateLabel();
		AnimalScale_UpdateLabel();


		//	Update player model preview
		AnimalPreview_Set();
		UpdateConfirmButton();

		return true;
	}

	//	Update the confirm button label
	private void UpdateConfirmButton()
	{
		if( m_ConfirmAnimalLabel == null )
		{
			return;
		}

		//	Add a message explaining what needs to be filled out
		string strMessage = string.Empty;

		// false means a routine label refresh never opens the name menu. Only ConfirmSpiritAnimal
		// passes true.
		bool bValidInputs = ValidateInputs(false);
		if( bValidInputs == true )
		{
			strMessage = "Confirm";
		}
		else
		{
			strMessage = "< Choose a name >";
		}

		m_ConfirmAnimalLabel.text = strMessage;
	}

	//	Validate inputs
	private bool ValidateInputs( bool a_bActivateInputField = false )
	{
		//	Check for incorrect selections
		if( m_eSelectedAnimalClass == EPetGenus.INVALID )
		{
			return false;
		}
		if( m_eSelectedAnimalClass == EPetGenus.COUNT )
		{
			return false;
		}
		if( m_eSelectedAnimalType == EPetSpecies.INVALID )
		{
			return false;
		}
		if( m_eSelectedAnimalType == EPetSpecies.COUNT )
		{
			return false;
		}

		//	Check for name
		if( string.IsNullOrEmpty( m_strAnimalName ) == true )
		{
			//	Optional
			if( a_bActivateInputField == true )
			{
				AnimalName_OpenMenu();
			}
			return false;
		}


		//	No issues found
		return true;
	}

	public void ConfirmSpiritAnimal()
	{
		if( m_refTutorialManager == null )
		{
			return;
		}

		//	Validate data
		if( ValidateInputs(true) == false )
		{
			return;
		}

		//	Set default value for character scalar
		m_fAnimalScalar = Mathf.Clamp( m_fAnimalScalar, 0f, 1f );


		Debug.Log( "[" + gameObject.name + "] " +
				   "Tutorial_AnimalCreator.ConfirmSpiritAnimal() : Player selected animal with the following data:\n" +
				   "    Name: "              + m_strAnimalName    + "\n" +
				   "    Type: "              + m_eSelectedAnimalType.ToString() + "\n" +
				   "Scale: "               + m_fAnimalScalar.ToString(), gameObject );


		//	Pass selected animal data to session
		PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_PetName  = m_strAnimalName;
		// The species is stored as its integer value, which is the same index used into
		// m_arrPetPrefabs.
		PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex = (int)m_eSelectedAnimalType;
		PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PetScalar = m_fAnimalScalar;

		//	Wipe pet id so creation triggers when the tutorial finishes
		PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetID = string.Empty;

		//	Notify the tutorial manager that the pet has been created
		m_refTutorialManager.PetCreatedByPlayer();
	}
}
