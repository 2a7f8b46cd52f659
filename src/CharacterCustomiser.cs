/*
 * Runs the avatar creation screen: it switches between male and female body-part objects, keeps
 * one instantiated hair prefab, drives three ColourCustomiser pickers and writes the result into
 * PersistentPlayerData. Awake prepares the saved data, sets up parts and pet, flips a coin for
 * gender (applied a frame later) and shows a loading screen that closes 0.6 s later. Update steps
 * a shared clip index every 7.5 s, and the body parts, hair and pet all crossfade to the clip at
 * that index. SavePlayerData checks the name, then a coroutine waits for the database, copies the
 * selections into the saved appearance and starts the tutorial.
 */
using UnityEngine;
using System.Collections;
using SpiritAnimal.MetaGame;

public class CharacterCustomiser : MonoBehaviour
{
    public const string	IS_MALE = "isMale";
    public const string	EYE_COLOUR = "eyeColour";
    public const string	SKIN_COLOUR = "skinColour";
    public const string	HAIR_COLOUR = "hairColour";
    public const string	HAIR_STYLE = "hairStyle";
    public const string	EYE_MESH = "eyeMesh";
    public const string	HEAD_MESH = "headMesh";

    public const string PET_INDEX = "EPetSpecies";

    /// <summary>
    /// Placeholder for the name label; ValidateNewPlayer refuses to save while the label still
    /// shows exactly this text.
    /// </summary>
    public const string	DEFAULT_NAME_LABEL_TEXT = "< Select a name >";

    public UILabel	m_GenderText;

    public ColourCustomiser	m_HairColour;
    public ColourCustomiser	m_SkinColour;
    public ColourCustomiser	m_EyeColour;

    /// <summary>
    /// The only live hair object; UpdateHairMesh destroys it and instantiates a replacement
    /// whenever the style changes, and every hair colour change writes into its renderer.
    /// </summary>
    private GameObject	m_CurrentHairInstance;
    /// <summary>
    /// Resource paths of hair prefabs, looked up with m_CurrentHairIndex for the gender on show.
    /// </summary>
    public string[]	m_MaleHairOptions;
    public string[]	m_FemaleHairOptions;
    public string	m_MaleHeadMesh;
    public string	m_MaleEyeMesh;
    public string	m_FemaleHeadMesh;
    public string	m_FemaleEyeMesh;
    /// <summary>
    /// One index serves both hair lists, so after a gender switch it can point past the end of the
    /// shorter list; CurrentHair then returns null and SetGender resets the index to 0.
    /// </summary>
    private int	m_CurrentHairIndex = 0;

    /// <summary>
    /// Keeps the hair texture most recently loaded by UpdateHairStyleColour.
    /// </summary>
    private Texture2D lastTexture;

	//Female body positions
    public GameObject	m_FemaleHead;
    public GameObject	m_FemaleEyes;
    public GameObject	m_FemaleBoots;
    public GameObject	m_FemaleChest;
    public GameObject	m_FemalePants;

	//Male body positions
    public GameObject	m_MaleHead;
    public GameObject	m_MaleEyes;
    public GameObject	m_MaleBoots;
    public GameObject	m_MaleChest;
    public GameObject	m_MalePants;

	//Special Female Parts
	public GameObject m_FemaleLeftArm;
	public GameObject m_FemaleRightArm;
	public GameObject m_FemaleLegs;

    /// <summary>
    /// Each new hair instance is parented here and then zeroed in position and rotation.
    /// </summary>
    public Transform	m_Parent;

    /// <summary>
    /// Gender on show; almost every picker call and list lookup in this class branches on it.
    /// </summary>
    public bool	m_ShowingMale = true;

    /// <summary>
    /// While INVALID, SpawnPet returns at once; Awake sets the species from the saved pet index.
    /// </summary>
    private EPetSpecies		m_PetSpecies = EPetSpecies.INVALID;

    /// <summary>
    /// InitCurrentParts points these at the male parts, and ChangeGender passes them to
    /// ChangeGenderMesh.
    /// </summary>
    private GameObject	m_CurrentHead;
    private GameObject	m_CurrentEyes;
    private GameObject	m_CurrentBoots;
    private GameObject	m_CurrentChest;
    private GameObject	m_CurrentPants;
    /// <summary>
    /// UpdatePetAnimation reads this object's Animation at every clip change.
    /// </summary>
    public GameObject	m_CurrentPet;
    /// <summary>
    /// Pet objects indexed by the numeric EPetSpecies value.
    /// </summary>
    public GameObject[]	m_Pets;

    public UILabel			m_NameLabel;
    public GameObject		m_PetToggleButton;
    public GameObject		m_PetNameButton;
    public GameObject[] 	m_PetNameDisplayGUI;
    public GameObject		m_NameMenu;
    public PetNameSelector	m_PetNameMenu;

    public Animation		m_BaseAnimation;
    /// <summary>
    /// PlayNextAnimation crossfades every non-null entry here to the same clip.
    /// </summary>
    public Animation[]		m_AnimationParts;
    /// <summary>
    /// Clip names played in turn; its length sets where m_CurrentAnimationIndex wraps, and the same
    /// index picks the pet clip from m_NewPetAnimations.
    /// </summary>
    public string[]			m_Animations;
    public string[]			m_NewPetAnimations;
    private int				m_CurrentAnimationIndex = 0;
    /// <summary>
    /// Seconds since the last clip change; Update moves to the next clip each time this reaches
    /// m_AnimationPlayTime.
    /// </summary>
    private float			m_AnimationPlayedForTime = 0f;

    public GameObject		m_LoadingScreen;

    /// <summary>
    /// Handle from LoadingScreen.ShowLoadingScreen, passed back to NotifyLoadingComplete so the
    /// same screen is closed.
    /// </summary>
    private int				m_LoadingScreenIndex = -1;
    private float			m_AnimationPlayTime = 7.50f;

    public string CurrentAnimationName
    {
        get
        {
            // The index is -1 only for a moment inside PlayFirstAnimation; any index out of range
            // logs an error and falls back to "idle".
            if (0 <= m_CurrentAnimationIndex && m_CurrentAnimationIndex < m_Animations.Length)
            {
                return m_Animations[m_CurrentAnimationIndex];
            }
            else
            {
                Debug.LogError("Current animation index of " + m_CurrentAnimationIndex + "] is out of range!" );
                return "idle";
            }
        }
    }

    public string CurrentNewPetAnimationName
    {
        get
        {
            // Uses the body clip index, so the pet clip at the same position is chosen; the
            // fallback is "Idle", spelled differently from the body fallback.
            if (0 <= m_CurrentAnimationIndex && m_CurrentAnimationIndex < m_NewPetAnimations.Length)
            {
                return m_NewPetAnimations[m_CurrentAnimationIndex];
            }
            else
            {
                Debug.LogError("Current animation index of " + m_CurrentAnimationIndex + "] is out of range!" );
                return "Idle";
            }
        }
    }

    /// <summary>
    /// Raised by LoadDefaultPlayerAppearance with the default appearance and a name; as a static
    /// event, its handlers stay attached across instances until removed.
    /// </summary>
    public static event System.Action<PlayerAppearanceData, string> SavedCharacterAppearanceDelegate;
    static private void SavedCharacterAppearanceEvent(PlayerAppearanceData a_Data, string a_Name)
    {
        if (CharacterCustomiser.SavedCharacterAppearanceDelegate != null)
        {
            CharacterCustomiser.SavedCharacterAppearanceDelegate(a_Data, a_Name);
        }
    }

    public static bool m_DoTutorial = true;
    void Awake()
    {
        AppMeasurementBinding.SpiritAnimals_CharacterCreation_Started();
        m_DoTutorial = true;

        // With a server, saved data is reset and the default appearance broadcast before the parts
        // are set up; without one, the saved data is initialised only after setup.
        if (Helper.IsUsingServer)
        {
            PersistentPlayerData.Reset();

            CharacterCustomiser.LoadDefaultPlayerAppearance();
        }

        m_NameMenu.gameObject.SetActive(true);

        InitialiseCharacter();
        InitialisePet();

        if (!Helper.IsUsingServer)
        {
            PersistentPlayerData.Initialise();
        }

        //set gender
        PlayerAppearanceData appearance = PersistentPlayerData.m_PlayerData.m_PlayerAppearance;
        // One coin flip sets both the saved appearance and m_ShowingMale.
        appearance.m_PlayerIsMale = m_ShowingMale = (UnityEngine.Random.value < 0.50f) ? true : false;

        // The visible switch waits one frame, so the matching loops below run against
        // m_ShowingMale before SetGender has run.
        StartCoroutine(DelayedSetGender(appearance.m_PlayerIsMale));

        // Each loop steps a picker forward until its current texture path equals the saved path;
        // the number of attempts is capped by the length of the current path string, so the loop
        // ends even when no texture matches.
        if (!m_ShowingMale)
        {
            for (int attempts = 0; appearance.m_PlayerEyeColour != m_EyeColour.CurrentFemaleTexture && attempts < m_EyeColour.CurrentFemaleTexture.Length; ++attempts)
            {
                m_EyeColour.NextTexture(m_ShowingMale);
            }

            for (int attempts = 0; appearance.m_PlayerSkinColour != m_SkinColour.CurrentFemaleTexture && attempts < m_SkinColour.CurrentFemaleTexture.Length; ++attempts)
            {
                m_SkinColour.NextTexture(m_ShowingMale);
            }

            for (int attempts = 0; appearance.m_PlayerHairColour != m_HairColour.CurrentFemaleTexture && attempts < m_HairColour.CurrentFemaleTexture.Length; ++attempts)
            {
                m_HairColour.NextTexture(m_ShowingMale);
            }
        }
        else
        {
            for (int attempts = 0; appearance.m_PlayerEyeColour != m_EyeColour.CurrentMaleTexture && attempts < m_EyeColour.CurrentMaleTexture.Length; ++attempts)
            {
                m_EyeColour.NextTexture(m_ShowingMale);
            }

            for (int attempts = 0; appearance.m_PlayerSkinColour != m_SkinColour.CurrentMaleTexture && attempts < m_SkinColour.CurrentMaleTexture.Length; ++attempts)
            {
                m_SkinColour.NextTexture(m_ShowingMale);
            }

            for (int attempts = 0; appearance.m_PlayerHairColour != m_HairColour.CurrentMaleTexture && attempts < m_HairColour.CurrentMaleTexture.Length; ++attempts)
            {
                m_HairColour.NextTexture(m_ShowingMale);
            }
        }

        int maxHair;
        if (m_ShowingMale)
        {
            maxHair = m_MaleHairOptions.Length;
        }
        else
        {
            maxHair = m_FemaleHairOptions.Length;
        }
        // Same matching for the hairstyle, capped by the option count for the current gender; each
        // NextMeshHair call rebuilds the hair instance.
        for( int attempts = 0; appearance.m_PlayerHairstyle != CurrentHair && attempts < maxHair; ++attempts)
        {
            NextMeshHair();
        }
        // The saved pet index replaces m_CurrentPet only when it lies inside m_Pets and names a
        // non-null entry. Example: with 4 pets, index 5 clamps to 3, the two differ, and the pet
        // is left as it was.
        m_PetSpecies = (EPetSpecies)PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex;
        int petIndex = (int)m_PetSpecies;
        if (petIndex == Mathf.Clamp(petIndex, 0, m_Pets.Length - 1) && m_Pets[petIndex] != null)
        {
            m_CurrentPet = m_Pets[petIndex];
        }

        // The screen stays up until FinishLoadingScreenDelayed reports completion 0.6 s later.
        m_LoadingScreenIndex = LoadingScreen.ShowLoadingScreen( LoadingScreen.LoadingStage.LoadingGameSetup, null, null );

        StartCoroutine(FinishLoadingScreenDelayed(0.6f));

        // m_DoTutorial was set true at the top of Awake, so pet objects and pet controls are
        // hidden here.
        if (m_DoTutorial)
        {
            DisablePetSelection();
        }

        // Randomising here overwrites the colours and hairstyle matched above.
        RandomiseAppearance();
    }

    // Use this for initialization
    void Start ()
    {
        // With the placeholder in place, SavePlayerData does nothing until a name has been chosen.
        m_NameLabel.text = DEFAULT_NAME_LABEL_TEXT;
    }

    /// <summary>
    /// A one frame delay used for when other things need to setup first.
    /// </summary>
    /// <param name="a_bIsMale"></param>
    private IEnumerator DelayedSetGender(bool a_bIsMale)
    {
        // One frame lets other components finish their setup before SetGender runs.
        yield return null;

        SetGender(a_bIsMale);
    }

    /// <summary>
    /// Delays the hiding of the loading screen because it needs to wait for something.
    /// </summary>
    /// <returns>The until complete.</returns>
    /// <param name="delay">Delay.</param>
    IEnumerator FinishLoadingScreenDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);

        LoadingScreen.NotifyLoadingComplete(m_LoadingScreenIndex);
    }

    // Update is called once per frame
    void Update ()
    {
        // Scaled frame time is summed, so the 7.5 s cycle pauses when time is scaled to zero.
        m_AnimationPlayedForTime += Time.deltaTime;

        if (m_AnimationPlayedForTime >= m_AnimationPlayTime)
        {
            m_AnimationPlayedForTime = 0f;

            PlayNextAnimation();
        }
    }

    /// <summary>
    /// Hides every pet object, the pet toggle and pet name buttons and each pet name display; null
    /// entries are skipped.
    /// </summary>
    void DisablePetSelection()
    {
        //Disable pets

        for (int i = 0; i < m_Pets.Length; i++)
        {
            if (m_Pets[i] != null)
            {
                m_Pets[i].SetActive(false);
            }
        }
        m_PetToggleButton.SetActive(false); //pet buttons
        m_PetNameButton.SetActive(false); //pet name buttons

        for (int i = 0; i < m_PetNameDisplayGUI.Length; i++)
        {
            if (m_PetNameDisplayGUI[i] != null)
            {
                m_PetNameDisplayGUI[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// The hair must be rebuilt before UpdateHairColour, because that call writes into the new
    /// instance's renderer; the method then picks a random name for the gender and randomises the
    /// whole look.
    /// </summary>
    void SetGender(bool a_bMale)
    {
        m_ShowingMale = a_bMale;
        // Example: index 5 fits a male list of 6 but not a female list of 4, so CurrentHair is
        // null and the index restarts at 0 before the hair is rebuilt.
        if (CurrentHair == null)
        {
            m_CurrentHairIndex = 0;
        }
        UpdateHairMesh();
        ChangeGender();
        UpdateHairColour();
        m_NameMenu.GetComponent<CharacterNameSelector>().RandomiseName(m_ShowingMale);
        RandomiseAppearance();
    }

    void ToggleGender()
    {
        StartCoroutine(DelayedSetGender(!m_ShowingMale));
    }

    /// <summary>
    /// Parts are set first and the hair instance is built before the hair picker is touched, so the
    /// picker has a renderer to colour; the first clip then starts and the gender label is set.
    /// </summary>
    void InitialiseCharacter()
    {
        InitCurrentParts();

        UpdateHairMesh();

        m_HairColour.Initialise(m_ShowingMale);
        m_HairColour.NextTexture(m_ShowingMale);

        m_SkinColour.Initialise(m_ShowingMale);

        m_EyeColour.Initialise(m_ShowingMale);

        PlayFirstAnimation();

        ChangeGenderText();
    }

    /// <summary>
    /// Changes the gender text.
    /// </summary>
    void ChangeGenderText()
    {
        if (m_ShowingMale)
        {
            m_GenderText.text = "MALE";
        }
        else
        {
            m_GenderText.text = "FEMALE";
        }
    }

    void InitialisePet()
    {
        SpawnPet();
    }

    /// <summary>
    /// Makes the male parts current and hides the female renderers, matching m_ShowingMale's
    /// initial value of true.
    /// </summary>
    private void InitCurrentParts()
    {
        m_CurrentHead = m_MaleHead;
        m_CurrentEyes = m_MaleEyes;
        m_CurrentBoots = m_MaleBoots;
        m_CurrentChest = m_MaleChest;
        m_CurrentPants = m_MalePants;
        Renderer renderer;
        renderer = m_FemaleHead.GetComponentInChildren<Renderer>();
        renderer.enabled = false;
        renderer = m_FemaleEyes.GetComponentInChildren<Renderer>();
        renderer.enabled = false;
        renderer = m_FemaleBoots.GetComponentInChildren<Renderer>();
        renderer.enabled = false;
        renderer = m_FemaleChest.GetComponentInChildren<Renderer>();
        renderer.enabled = false;
        renderer = m_FemalePants.GetComponentInChildren<Renderer>();
        renderer.enabled = false;
    }

    /// <summary>
    /// Initialises the animation by setting the first index and playing it.
    /// </summary>
    public void PlayFirstAnimation()
    {
        // Starting at -1 makes the increment land on 0, which differs from -1, so the first clip
        // is always started.
        m_CurrentAnimationIndex = -1;

        PlayNextAnimation();
    }

    /// <summary>
    /// Plays the next animation in the list.
    /// </summary>
    public void PlayNextAnimation()
    {
        if (m_AnimationParts == null)
        {
            return;
        }

        // Wrap example: with 3 clips, index 2 becomes 3 and then 0. With one clip the index goes 0
        // to 1 and back to 0, equal to the last index, so the running clip is not restarted.
        int lastAnimIndex = m_CurrentAnimationIndex;

        m_CurrentAnimationIndex++;

        if (m_CurrentAnimationIndex >= m_Animations.Length)
        {
            m_CurrentAnimationIndex = 0;
        }

        if (lastAnimIndex != m_CurrentAnimationIndex)
        {
            // Hair and pet follow the new index before the body parts are crossfaded.
            UpdateHairAnimation();
            UpdatePetAnimation();

            for (int animationIndex = 0; animationIndex < m_AnimationParts.Length; ++animationIndex)
            {
                if (m_AnimationParts[animationIndex] != null)
                {
                    Animation currentPartAnimation = m_AnimationParts[animationIndex];

                    AnimationState animationState = currentPartAnimation[CurrentAnimationName];

                    if (animationState != null)
                    {
                        // Each part loops the clip, rewinds it and crossfades over 0.5 s, so all
                        // parts restart together.
                        currentPartAnimation[CurrentAnimationName].wrapMode = WrapMode.Loop;
                        currentPartAnimation[CurrentAnimationName].time = 0f;
                        currentPartAnimation.CrossFade(CurrentAnimationName, 0.50f);
                    }
                    else
                    {
                        Debug.LogError("Couldnt get animation state for animation [" + CurrentAnimationName + "] on animation part [" + m_AnimationParts[animationIndex] + "].", m_AnimationParts[animationIndex]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Next colour for eyes.
    /// </summary>
    void NextColourEyes()
    {
        m_EyeColour.NextTexture(m_ShowingMale);
    }

    /// <summary>
    /// Prev colour for eyes.
    /// </summary>
    void PrevColourEyes()
    {
        m_EyeColour.PrevTexture(m_ShowingMale);
    }

    /// <summary>
    /// Next colour for skin.
    /// </summary>
    void NextColourSkin()
    {
        m_SkinColour.NextTexture(m_ShowingMale);
    }

    /// <summary>
    /// Prev colour for skin.
    /// </summary>
    void PrevColourSkin()
    {
        m_SkinColour.PrevTexture(m_ShowingMale);
    }

    /// <summary>
    /// Next colour for hair.
    /// </summary>
    void NextColourHair()
    {
        m_HairColour.NextTexture(m_ShowingMale);
    }

    /// <summary>
    /// Prev colour for hair.
    /// </summary>
    void PrevColourHair()
    {
        m_HairColour.PrevTexture(m_ShowingMale);
    }

    /// <summary>
    /// The new hair instance comes from the prefab with its own texture, so the current hair colour
    /// is applied again.
    /// </summary>
    void NextMeshHair()
    {
        NextMesh(m_ShowingMale);
        UpdateHairColour();
    }

    void PrevMeshHair()
    {
        PrevMesh(m_ShowingMale);
        UpdateHairColour();
    }

    void NextPet()
    {
        int petIndex = (int)m_PetSpecies;
        ++petIndex;
        // Going past the last species wraps to NONE; the else branch handles an index that is
        // still negative after the increment.
        if ( petIndex >= (int)EPetSpecies.COUNT )
        {
            petIndex = (int)EPetSpecies.NONE;
        }
        else if (petIndex < 0)
        {
            petIndex = (int)EPetSpecies.COUNT - 1;
        }
    }

    void ShowNameMenu()
    {
        m_NameMenu.GetComponent<CharacterNameSelector>().Open();
    }

    void HideNameMenu()
    {
        m_NameMenu.GetComponent<CharacterNameSelector>().Close();
    }

    void ShowPetNameMenu()
    {
        m_PetNameMenu.Open();
    }

    void HidePetNameMenu()
    {
        m_PetNameMenu.Close();
    }

    void PrevPet()
    {
        int petIndex = (int)m_PetSpecies;
        --petIndex;
        // Going below 0 wraps to the last species, COUNT - 1.
        if ( petIndex < 0 )
        {
            petIndex = (int)EPetSpecies.COUNT-1;
        }
        else if (petIndex >= (int)EPetSpecies.COUNT )
        {
            petIndex = 0;
        }
    }

    /// <summary>
    /// Turns on only the pet whose position equals the species value and turns off the rest, then
    /// plays the pet clip for the current index if that clip exists.
    /// </summary>
    void SpawnPet()
    {
        if (m_PetSpecies == EPetSpecies.INVALID)
        {
            return;
        }

        //pets are ordered alphabetically this allows for faster look ups
        for (int i = 0; i < m_Pets.Length; ++i)
        {
            if (i == (int)m_PetSpecies)
            {
                m_Pets[i].SetActive(true);
                m_CurrentPet = m_Pets[i];
            }
            else
            {
                m_Pets[i].SetActive(false);
            }
        }

        Animation petAnim = m_CurrentPet.GetComponentInChildren<Animation>();
        if (petAnim[CurrentNewPetAnimationName] != null)
        {
            petAnim.Play(CurrentNewPetAnimationName);
        }
    }

    /// <summary>
    /// Rewinds and crossfades the pet to the pet clip at the body clip's index; if the pet has no
    /// Animation or lacks that clip, it only logs.
    /// </summary>
    void UpdatePetAnimation()
    {
        Animation petAnim = m_CurrentPet.GetComponentInChildren<Animation>();
        if (petAnim != null && petAnim[CurrentNewPetAnimationName] != null)
        {
            petAnim[CurrentNewPetAnimationName].time = 0f;
            petAnim.CrossFade(CurrentNewPetAnimationName, 0.50f);
        }
        else
        {
            Debug.Log("No animation found for pet");
        }
    }

    /// <summary>
    /// Picks the gendered hair texture path from the hair picker and applies it to the hair
    /// instance.
    /// </summary>
    void UpdateHairColour()
    {
        if (m_ShowingMale)
        {
            UpdateHairStyleColour(m_HairColour.CurrentMaleTexture);
        }
        else
        {
            UpdateHairStyleColour(m_HairColour.CurrentFemaleTexture);
        }
    }

    /// <summary>
    /// Head and eyes get their picker's material through slot 0, while boots, chest and pants only
    /// switch renderers; then all three pickers refresh for the gender, the female-only limbs are
    /// toggled and the label is updated.
    /// </summary>
    void ChangeGender()
    {
        ChangeGenderMesh(m_CurrentHead, m_MaleHead, m_FemaleHead, m_SkinColour, 0);
        ChangeGenderMesh(m_CurrentEyes, m_MaleEyes, m_FemaleEyes, m_EyeColour, 0);
        ChangeGenderMesh(m_CurrentBoots, m_MaleBoots, m_FemaleBoots, null);
        ChangeGenderMesh(m_CurrentChest, m_MaleChest, m_FemaleChest, null);
        ChangeGenderMesh(m_CurrentPants, m_MalePants, m_FemalePants, null);

        m_HairColour.UpdateMaterial(m_ShowingMale);
        m_SkinColour.UpdateMaterial(m_ShowingMale);
        m_EyeColour.UpdateMaterial(m_ShowingMale);

        HideShowFemaleLimbs();
        ChangeGenderText();
    }

    /// <summary>
    /// Enables the renderer of the object for the gender on show and disables the other; both
    /// objects' Animations are started on the current clip in time with m_BaseAnimation. When a
    /// picker is given, it updates the shown object's renderer at a_RenderIndex.
    /// </summary>
    public void ChangeGenderMesh(GameObject a_CurrentMesh, GameObject a_MaleMesh, GameObject a_FemaleMesh, ColourCustomiser a_ColourComp, int a_RenderIndex = 0)
    {
        Renderer maleRenderer = a_MaleMesh.GetComponentInChildren<Renderer>();
        Renderer femaleRenderer = a_FemaleMesh.GetComponentInChildren<Renderer>();

        if (m_ShowingMale)
        {
            maleRenderer.enabled = true;
            femaleRenderer.enabled = false;
            a_CurrentMesh = a_MaleMesh;
        }
        else
        {
            maleRenderer.enabled = false;
            femaleRenderer.enabled = true;
            a_CurrentMesh = a_FemaleMesh;
        }

        Animation maleAnimation = a_MaleMesh.GetComponentInChildren<Animation>();
        Animation femaleAnimation = a_FemaleMesh.GetComponentInChildren<Animation>();

        if (maleAnimation != null)
        {
            StartCoroutine(SyncAnimationTime(maleAnimation, m_BaseAnimation, CurrentAnimationName));
        }

        if (femaleAnimation != null)
        {
            StartCoroutine(SyncAnimationTime(femaleAnimation, m_BaseAnimation, CurrentAnimationName));
        }

        //if we are doing some colouring
        if (a_ColourComp != null)
        {
            //For the other parts
            Renderer currentRenderer = a_CurrentMesh.GetComponentInChildren<Renderer>();

            if (currentRenderer != null)
            {
                a_ColourComp.UpdateRenderer(a_RenderIndex, currentRenderer);
            }
            else
            {
                Debug.LogError("No renderer found under current " + a_CurrentMesh.name);
            }
        }
    }

    /// <summary>
    /// These limbs exist only for the female body, so their renderers are on exactly when the
    /// female body is shown.
    /// </summary>
    protected void HideShowFemaleLimbs()
    {
        //Hide and show arms and legs for females
        m_FemaleLeftArm.GetComponentInChildren<Renderer>().enabled = !m_ShowingMale;
        m_FemaleRightArm.GetComponentInChildren<Renderer>().enabled = !m_ShowingMale;
        m_FemaleLegs.GetComponentInChildren<Renderer>().enabled = !m_ShowingMale;
    }

    /// <summary>
    /// Path of the chosen hair prefab, or null when the index lies outside the list for the gender
    /// on show.
    /// </summary>
    public string CurrentHair
    {
        get
        {
            if (m_ShowingMale)
            {
                if (m_CurrentHairIndex < 0 || m_CurrentHairIndex >= m_MaleHairOptions.Length)
                {
                    return null;
                }
                return m_MaleHairOptions[m_CurrentHairIndex];
            }
            else
            {
                if (m_CurrentHairIndex < 0 || m_CurrentHairIndex >= m_FemaleHairOptions.Length)
                {
                    return null;
                }
                return m_FemaleHairOptions[m_CurrentHairIndex];
            }
        }
    }

    /// <summary>
    /// Wraps to 0 past the end of the list for m_ShowingMale, then rebuilds the hair. Example: with
    /// 3 options, index 2 becomes 0.
    /// </summary>
    public void NextMesh(bool isMale)
    {
        m_CurrentHairIndex++;

        if (m_ShowingMale)
        {
            if (m_CurrentHairIndex >= m_MaleHairOptions.Length)
            {
                m_CurrentHairIndex = 0;
            }
        }
        else
        {
            if (m_CurrentHairIndex >= m_FemaleHairOptions.Length)
            {
                m_CurrentHairIndex = 0;
            }
        }

        UpdateHairMesh();
    }

    /// <summary>
    /// Wraps below 0 to the last option; an empty list leaves -1, for which CurrentHair is null.
    /// </summary>
    public void PrevMesh(bool isMale)
    {
        m_CurrentHairIndex--;

        if (m_ShowingMale)
        {
            if (m_CurrentHairIndex < 0)
            {
                m_CurrentHairIndex = m_MaleHairOptions.Length - 1;
            }
        }
        else
        {
            if (m_CurrentHairIndex < 0)
            {
                m_CurrentHairIndex = m_FemaleHairOptions.Length - 1;
            }
        }

        UpdateHairMesh();
    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so with 5 options the index is 0 to 4.
    /// </summary>
    public void RandomiseHairMesh(bool isMale)
    {
        if (m_ShowingMale)
        {
            m_CurrentHairIndex = UnityEngine.Random.Range(0, m_MaleHairOptions.Length);
        }
        else
        {
            m_CurrentHairIndex = UnityEngine.Random.Range(0, m_FemaleHairOptions.Length);
        }

        UpdateHairMesh();
    }

	public void UpdateHairMesh()
	{
		// The old instance is destroyed before the new one is made, so only one hair object is
		// kept.
		if (m_CurrentHairInstance != null)
		{
			Destroy(m_CurrentHairInstance);
		}

        // Loads the hair prefab for CurrentHair through bfsResources and creates a fresh
        // instance each time.
        m_CurrentHairInstance = Instantiate(bfsResources.Load(CurrentHair, typeof(GameObject)) as GameObject);
        if (m_CurrentHairInstance == null)
        {
            Debug.LogError("Resource not found at path" + CurrentHair);
        }
        else
        {
            // Setting parent keeps the world pose, so the local rotation and position are zeroed
            // below to seat the hair at m_Parent.
            m_CurrentHairInstance.transform.parent = m_Parent;

            //animation stuff
            Animation hairAnimation = m_CurrentHairInstance.GetComponentInChildren<Animation>();

            if(hairAnimation == null)
            {
                Debug.LogError("Could not find animation in the child of " + m_CurrentHairInstance.name + " of avatar hair", m_CurrentHairInstance);
            }
            else
            {
                //if this is the first instance of spawning the hair and your only switching hair then set the animation to playing
                if (m_BaseAnimation != null)
                {
                    // The hair is only synced when its prefab has the current clip; otherwise it
                    // logs and plays nothing.
                    if(hairAnimation.GetClip(CurrentAnimationName) != null)
                    {
                        StartCoroutine(SyncAnimationTime(hairAnimation, m_BaseAnimation, CurrentAnimationName));
                    }
                    else
                    {
                        Debug.LogError("Animation [" + hairAnimation.gameObject.name + "] does NOT have clip [" + CurrentAnimationName + "].", hairAnimation);
                    }
                }
            }

            Renderer renderer = m_CurrentHairInstance.GetComponentInChildren<Renderer>();
            if (renderer != null)
            {
                // The hair picker colours slot 0 of the new renderer.
                m_HairColour.UpdateRenderer(0, renderer);
            }
            else
            {
                Debug.LogError("No renderer found under current hair.");
            }

            m_CurrentHairInstance.transform.localEulerAngles = Vector3.zero;
            m_CurrentHairInstance.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Starts the clip and copies the base animation's playback time both now and again at end of
    /// frame, so a newly shown or spawned part lines up with the body.
    /// </summary>
    IEnumerator SyncAnimationTime(Animation a_Anim, Animation a_CopyAnim, string a_AnimationName)
    {
        a_Anim.Play(a_AnimationName);

        if (a_Anim != null && a_CopyAnim != null)
        {
            a_Anim[a_AnimationName].time = a_CopyAnim[a_AnimationName].time;
        }

        yield return new WaitForEndOfFrame();

        if (a_Anim != null && a_CopyAnim != null)
        {
            a_Anim[a_AnimationName].time = a_CopyAnim[a_AnimationName].time;
        }
    }

    /// <summary>
    /// Rewinds and crossfades the hair to the current clip, only when m_BaseAnimation is set.
    /// </summary>
    public void UpdateHairAnimation()
    {
        Animation hairAnimation = m_CurrentHairInstance.GetComponentInChildren<Animation>();
        if (hairAnimation == null)
        {
            Debug.LogError("Could not find animation in the child of " + m_CurrentHairInstance.name + " of avatar hair", m_CurrentHairInstance);
        }
        else
        {
            if (m_BaseAnimation != null)
            {
                hairAnimation[CurrentAnimationName].time = 0f;
                hairAnimation.CrossFade(CurrentAnimationName, 0.50f);
            }
        }
    }

	/// <summary>
	/// Loads the texture at the given path and puts it on the hair renderer's material; reading
	/// .material gives that renderer its own material copy, so other objects are not changed.
	/// </summary>
	public void UpdateHairStyleColour(string a_PathToHair)
	{
        lastTexture = bfsResources.Load(a_PathToHair, typeof(Texture2D)) as Texture2D;

        m_CurrentHairInstance.GetComponentInChildren<Renderer>().material.mainTexture = lastTexture;
    }

    /// <summary>
    /// A name counts as chosen only when the label exists, is not empty and no longer shows the
    /// placeholder.
    /// </summary>
    private bool ValidateNewPlayer()
    {
        if (m_NameLabel == null)
        {
            return false;
        }

        if (string.IsNullOrEmpty(m_NameLabel.text))
        {
            return false;
        }

        if (m_NameLabel.text == DEFAULT_NAME_LABEL_TEXT)
        {
            return false;
        }

        return true;
    }


    public void SavePlayerData()
    {
        if (!ValidateNewPlayer())
        {
            return;
        }

        // The loading screen opens at once and the save itself runs in a coroutine.
        m_LoadingScreenIndex = LoadingScreen.ShowLoadingScreen( LoadingScreen.LoadingStage.LoadingGameSetup, null, null );

        StartCoroutine(DelayedSaveNewCharacter());
    }

    /// <summary>
    /// Waits two frames, and when the database loads asynchronously it also waits until it is open
    /// and three more frames, before writing the saved data.
    /// </summary>
    private IEnumerator DelayedSaveNewCharacter()
    {
        yield return null;
        yield return null;

        if (Constants.LOAD_DATABASE_ASYNCHRONOUSLY)
        {
            while( !DatabaseManagerSpiritAnimals.IsDatabaseOpen() )
            {
                yield return null;
            }

            yield return null;
            yield return null;
            yield return null;
        }

        // Texture paths come from the pickers and mesh paths from the inspector fields for the
        // gender on show.
        PlayerAppearanceData data = new PlayerAppearanceData();

        data.m_PlayerIsMale = m_ShowingMale;
        if(m_ShowingMale)
        {
            data.m_PlayerEyeColour = m_EyeColour.CurrentMaleTexture;
            data.m_PlayerSkinColour = m_SkinColour.CurrentMaleTexture;
            data.m_PlayerHairColour = m_HairColour.CurrentMaleTexture;
            data.m_PlayerEyeMesh = m_MaleEyeMesh;
            data.m_PlayerHeadMesh = m_MaleHeadMesh;
        }
        else
        {
            data.m_PlayerEyeColour = m_EyeColour.CurrentFemaleTexture;
            data.m_PlayerSkinColour = m_SkinColour.CurrentFemaleTexture;
            data.m_PlayerHairColour = m_HairColour.CurrentFemaleTexture;
            data.m_PlayerEyeMesh = m_FemaleEyeMesh;
            data.m_PlayerHeadMesh = m_FemaleHeadMesh;
        }
        data.m_PlayerHairstyle = CurrentHair;

        // Writes the species read in Awake; nothing else in this class assigns m_PetSpecies.
        PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex = (int) m_PetSpecies;

        PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_PlayerName = m_NameLabel.text;

        PersistentPlayerData.m_PlayerData.m_PlayerAppearance = data;

        // The player's default inventory is prepared, and the data is marked as not loaded from
        // the server.
        PersistentPlayerData.m_PlayerData.ReadyDefaultInventory();
        PersistentPlayerData.m_PlayerData.m_LoadedFromServer = false;

        ExitCharacterCreation();
    }

    /// <summary>
    /// Reports the chosen gender, closes the loading screen one frame later through a coroutine
    /// started on StaticMono.GetInstance(), starts the tutorial and then clears m_DoTutorial.
    /// </summary>
    private void ExitCharacterCreation()
    {
        AppMeasurementBinding.SpiritAnimals_CharacterCreation_GenderChosen(m_ShowingMale);

        m_DoTutorial = true;

        StaticMono.GetInstance().StartCoroutine(DelayedTellLoadingToHide());

        if( m_DoTutorial )
        {
            TutorialManager.InitialiseTutorial();
        }
        else
        {
            Helper.LoadCourtyardScene();
        }

        m_DoTutorial = false;
    }

    private IEnumerator DelayedTellLoadingToHide()
    {
        yield return null;

        LoadingScreen.NotifyLoadingComplete(m_LoadingScreenIndex);
    }

    /// <summary>
    /// Reads the "inventory" entry as JSON into the saved inventory before leaving; a missing key
    /// makes the dictionary indexer throw KeyNotFoundException.
    /// </summary>
    private void OnCharacterCreated(System.Collections.Generic.Dictionary<string, object> a_CharacterData)
    {
        PersistentPlayerData.m_PlayerData.ServerInventoryFromJSON(a_CharacterData["inventory"].ToString());

        ExitCharacterCreation();
    }

    /// <summary>
    /// Logs only when a_Failed is true, but turns off the loading screen object in both cases.
    /// </summary>
    private void OnCharacterCreatedFail(bool a_Failed)
    {
        if(a_Failed)
        {
            Debug.LogError("Couldn't create new character for some reason");
        }

        m_LoadingScreen.SetActive(false);
    }

    /// <summary>
    /// The hair is rebuilt before UpdateHairColour, because a new instance starts with its prefab's
    /// texture.
    /// </summary>
    public void RandomiseAppearance()
    {
        m_EyeColour.Randomise(m_ShowingMale);
        m_SkinColour.Randomise(m_ShowingMale);
        m_HairColour.Randomise(m_ShowingMale);
        RandomiseHairMesh(m_ShowingMale);
        UpdateHairColour();
    }

    /// <summary>
    /// Builds a fixed male appearance from resource paths and sends it with a default name through
    /// SavedCharacterAppearanceDelegate; it does not write PersistentPlayerData.
    /// </summary>
    public static void LoadDefaultPlayerAppearance()
    {
        PlayerAppearanceData data = new PlayerAppearanceData();
        data.m_PlayerIsMale = true;
        data.m_PlayerEyeColour = "AvatarCreator/EyeColour/eyeColor-00";
        data.m_PlayerSkinColour = "AvatarCreator/SkinColour/BoyHead-03";
        data.m_PlayerHairColour = "AvatarCreator/HairColour/hairStraight_02";
        data.m_PlayerHairstyle = "AvatarCreator/HairStyle/M_hair1_prefab";
        data.m_PlayerEyeMesh = "AvatarCreator/EyeMesh/M_eyes_prefab";
        data.m_PlayerHeadMesh = "AvatarCreator/HeadMesh/BoyHead_prefab";
        
        CharacterCustomiser.SavedCharacterAppearanceEvent(data, "John Doefault");
    }

}
