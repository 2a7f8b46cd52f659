using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Manages the core ingame dialogue.
/// Use a button or key to run Continue() to continue through dialogue.
/// </summary>
[AddComponentMenu("Adventure Framework/Managers/Dialogue Manager")]
public class adv_DialogueManager : adv_DialogueInterfaceType
{
    /// <summary> Singleton reference. </summary>
	public static adv_DialogueManager m_DialogueManager;
		
    // Dialogue Start / Complete events that are propogated to interested parties.
    public static event System.Action<adv_DialogueTree> DialogueStartedDelegate;
    public static event System.Action<adv_DialogueTree> DialogueCompleteDelegate;

    private static void DialogueStartedEvent(adv_DialogueTree a_Dialogue)
    {
        if (DialogueStartedDelegate != null)
        {
            DialogueStartedDelegate(a_Dialogue);
        }
    }
    private static void DialogueCompleteEvent(adv_DialogueTree a_Dialogue)
    {
        if (DialogueCompleteDelegate != null)
        {
            DialogueCompleteDelegate(a_Dialogue);
        }
    }
    
	/// <summary> The current tree object we're on. </summary>
    adv_DialogueTree m_CurrentTree;
	
	/// <summary> Index of the node we're on in the current tree. </summary>
    int m_CurrentNodeIndex = 0;
	
	/// <summary> Reference to the speech GUI. </summary>
    public adv_DlgSpeechGUI m_SpeechGUI;
	
	/// <summary> Reference to the GUI for showing choices. </summary>
    public adv_DlgChoiceGUI m_ChoiceGUI;
	
	/// <summary> Reference to the GUI for showing basic Yes / No choices. </summary>
    public adv_DlgChoiceGUI m_BasicChoiceGUI;
	
	/// <summary> Are we in a Dialogue? </summary>
    public bool m_InDialogue = false;
	
	/// <summary> Are we in a Choice ? </summary>
    public bool m_InChoice = false;
	
	/// <summary> No GUI Background? For use with noname characters. </summary>
    bool m_NoBg;
    public UILabel m_SubtitlesTextField;

    /// <summary> Controls whether the player be locked and NPCs stopped when in dialogue or not. </summary>
    public bool m_StopMovement = true;

    public Dictionary<string, int> m_CharSpeakCount = new Dictionary<string, int>();

    public float m_CameraSwitchThreshold = 2.0f;

    public float m_MasterVoiceVolume = 1.0f;

    /// <summary> Font for subtitles. </summary>
    public Font m_Font;
	
	/// <summary> Audio Source to play voice over clips from. </summary>
    public AudioSource m_AudioSource;
    string m_CurrentNPC;
    Camera m_CurrentCamera;

    float m_CamSwitchTimer = 0.0f;

    void OnEnable()
    {
        // If another manager already holds the singleton, this duplicate destroys itself and skips
        // the GUI lookup, so the first instance keeps its references and speak counts.
        if (m_DialogueManager != null && m_DialogueManager != this)
        {
            Destroy(gameObject); // Singleton
        }
        else
        {
            m_DialogueManager = this;

            // Builds the editor/runtime bridge after the singleton is set, since its constructor
            // reads m_DialogueManager to bind the action and method tables.
            adv_DialogueDialogueInterface.m_DlgInterface = new adv_DialogueDialogueInterface();

            System.Object speechGUI = FindObjectOfType(typeof(adv_DlgSpeechGUI));
            if (speechGUI != null)
            {
                m_SpeechGUI = (speechGUI as adv_DlgSpeechGUI);

                // Each GUI starts hidden and is only shown when a node initialises it.
                m_SpeechGUI.gameObject.SetActive(false);
            }

            UILabel[] labels = FindObjectsOfType(typeof(UILabel)) as UILabel[];
            foreach (UILabel label in labels)
            {
                if (label.gameObject.name == "SubtitleText")
                {
                    m_SubtitlesTextField = label;
                    m_SubtitlesTextField.gameObject.SetActive(false);
                    // Stops at the first label named "SubtitleText"; if several exist, which one
                    // wins depends on the order FindObjectsOfType returns them.
                    break;
                }
            }

            Object[] choiceGUIs = FindObjectsOfType(typeof(adv_DlgChoiceGUI));
            if (choiceGUIs != null)
            {
                for (int i = 0; i < choiceGUIs.Length; i++)
                {
                    adv_DlgChoiceGUI comp = (choiceGUIs[i] as adv_DlgChoiceGUI);

                    // A choice GUI without a portrait is taken as the basic Yes / No panel, any
                    // other as the full panel. If several of one kind exist, the last one found is
                    // kept.
                    if (comp.m_CharPortrait == null)
                    {
                        m_BasicChoiceGUI = comp;

                        m_BasicChoiceGUI.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_ChoiceGUI = comp;

                        m_ChoiceGUI.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public void OnGUILoad(GUIDirectory a_Directory)
    {
        // Only fills references still missing after OnEnable, so GUIs already found in the scene
        // are not replaced.
        if (!m_SpeechGUI)
        {
            m_SpeechGUI = a_Directory.GetGUIOfType<adv_DlgSpeechGUI>();

            m_SpeechGUI.gameObject.SetActiveRecursively(false);
        }
        if (!m_BasicChoiceGUI || !m_ChoiceGUI)
        {
            MonoBehaviour[] allChoiceGUI = a_Directory.GetGUIsOfType<adv_DlgChoiceGUI>();
            for (int i = 0; i < allChoiceGUI.Length; i++)
            {
                adv_DlgChoiceGUI comp = (allChoiceGUI[i] as adv_DlgChoiceGUI);

                if (comp.m_CharPortrait == null)
                {
                    m_BasicChoiceGUI = comp;

                    m_BasicChoiceGUI.gameObject.SetActiveRecursively(false);
                }
                else
                {
                    m_ChoiceGUI = comp;

                    m_ChoiceGUI.gameObject.SetActiveRecursively(false);
                }
            }
        }
    }

    /// <summary>
    /// Unlike OnEnable, this always overwrites references with the new scene's GUIs. References to
    /// destroyed objects from the old scene would otherwise be left behind.
    /// </summary>
    void OnLevelWasLoaded()
    {
        // Fetch the new GUIs, we'll just overwrite the references.

        System.Object speechGUI = FindObjectOfType(typeof(adv_DlgSpeechGUI));
        if (speechGUI != null)
        {
            m_SpeechGUI = (speechGUI as adv_DlgSpeechGUI);

            m_SpeechGUI.gameObject.SetActiveRecursively(false);
        }

        UILabel[] labels = FindObjectsOfType(typeof(UILabel)) as UILabel[];
        foreach (UILabel label in labels)
        {
            // No break here, so the last matching label is kept, whereas OnEnable keeps the first.
            if (label.gameObject.name == "SubtitleText")
            {
                m_SubtitlesTextField = label;
                m_SubtitlesTextField.gameObject.SetActive(false);
            }
        }

        Object[] choiceGUIs = FindObjectsOfType(typeof(adv_DlgChoiceGUI));
        if (choiceGUIs != null)
        {
            for (int i = 0; i < choiceGUIs.Length; i++)
            {
                adv_DlgChoiceGUI comp = (choiceGUIs[i] as adv_DlgChoiceGUI);

                if (comp.m_CharPortrait == null)
                {
                    m_BasicChoiceGUI = comp;

                    m_BasicChoiceGUI.gameObject.SetActiveRecursively(false);
                }
                else
                {
                    m_ChoiceGUI = comp;

                    m_ChoiceGUI.gameObject.SetActiveRecursively(false);
                }
            }
        }
    }

    void Update()
    {
        if (m_InDialogue)
        {
            // The timer only runs during dialogue; HijackCamera compares it with
            // m_CameraSwitchThreshold to limit how often the angle changes.
            m_CamSwitchTimer += Time.deltaTime;
        }
    }

    void OnDestroy()
    {
        if (m_DialogueManager == this)
        {
            m_DialogueManager = null; // Singleton

            GUILoadManager.m_OnGUILoad -= OnGUILoad;
        }
    }

    /// <summary>
    /// Start dialogue. Basic.
    /// This forces the dialogue to take over all GUI, to use the speech GUI
    /// without a background, use:
    /// StartDialogue ( NullNameDialogue, true );
    /// </summary>
    public void StartDialogue(adv_DialogueTree a_Tree, bool a_NoBG = false)
    {
        // Calls made while a dialogue is already running are ignored. SwitchDialogue therefore
        // ends the current one first.
        if (!m_InDialogue)
        {
            m_NoBg = a_NoBG;

            m_CurrentNPC = a_Tree.m_Owner.m_CharacterID;
            // Seeds a zero count so EndDialogue can increment with the indexer without a
            // missing-key exception.
            if ( !m_CharSpeakCount.ContainsKey ( m_CurrentNPC ) )
            {
                m_CharSpeakCount.Add(m_CurrentNPC, 0);
            }
            m_CurrentTree = a_Tree;
            m_CurrentNodeIndex = 0;
            m_InDialogue = true;

            // The root is processed before listeners are told the dialogue started, so they see
            // the first node already shown.
            m_CurrentTree.GetRoot().Process();

            DialogueStartedEvent(a_Tree);
        }
    }

    /// <summary>
    /// Switches dialogue trees, identified by their tag.
    /// </summary>
    public void SwitchDialogue(string a_Identifier)
    {
        Debug.Log("Switching to " + a_Identifier);

        // Sibling trees are collected before EndDialogue, which clears m_CurrentTree.
        adv_DialogueTree[] dialogues = m_CurrentTree.gameObject.GetComponents<adv_DialogueTree>();

        // Passing false leaves the speak count unchanged and raises no completion event, because
        // the conversation carries on in another tree. If no tree matches the identifier, the
        // dialogue simply stays ended.
        EndDialogue(false);
        DeactivateGUIs();

        foreach (adv_DialogueTree tree in dialogues)
        {
            if (tree.m_Identifier == a_Identifier)
            {
                StartDialogue(tree, false);
                break;
            }
        }
    }

    public void SetCurrentTree(adv_DialogueTree a_Tree)
    {
        m_CurrentTree = a_Tree;
    }

    /// <summary>
    /// Continue through the current dialogue.
    /// Will accept the current choice if in dialogue.
    /// </summary>
    public void Continue()
    {
        // Advances only when the current node reports it has finished, for example when its text
        // has been fully shown. Otherwise the same node is processed again.
        if (m_CurrentTree != null && m_CurrentTree.GetNode(m_CurrentNodeIndex) != null
            && m_CurrentTree.GetNode(m_CurrentNodeIndex).FinishedProcessing())
        {
            NextNode();
        }

        // An index of -1 marks the end of the tree.
        if (m_CurrentNodeIndex == -1)
        {
            EndDialogue();
            return;
        }

        if (m_CurrentTree != null && m_CurrentTree.GetNode(m_CurrentNodeIndex) != null)
        {
            m_CurrentTree.GetNode(m_CurrentNodeIndex).Process();

            // Every step may change the camera angle, limited by the switch timer.
            HijackCamera();
        }
    }

    /// <summary>
    /// Process the current node, and go to the next node.
    /// </summary>
    public void NextNode()
    {
        // Log that we've processed the node, so it can be reset incase of later return to node.
        m_CurrentTree.GetNode(m_CurrentNodeIndex).Reset();

        // Reset comes before GetNext so the node is clean if the tree loops back to it later.
        m_CurrentNodeIndex = m_CurrentTree.GetNode(m_CurrentNodeIndex).GetNext();
        return;
    }

    public void SelectChoice(int a_Choice)
    {
        Debug.Log("Sent choice: " + a_Choice);

        // Assumes the current node is a choice node; the cast gives null otherwise.
        m_CurrentNodeIndex = (m_CurrentTree.GetNode(m_CurrentNodeIndex) as adv_DialogueChoice).GetChild(a_Choice);
        if (m_CurrentNodeIndex == -1)
        {
            Debug.LogWarning("Choice just lead to -1, either the choice is the final element of a tree, or the default choice was outside the choice array length.\nIgnore this if the choice is a final element of the tree."); // Useful for detecting unintentional ends to a dialogue structure

            EndDialogue();
        }
        else
        {
            m_CurrentTree.GetNode(m_CurrentNodeIndex).Process();
        }
    }

    /// <summary>
    /// End Dialogue. Turns dialogue mode off, running the speech GUI to close automatically.
    /// </summary>
    public void EndDialogue(bool a_AddToCount = true)
    {
        if (m_InDialogue)
        {
            ReleaseCamera();

            if (a_AddToCount)
            {
                // This index cannot miss a key, because StartDialogue added m_CurrentNPC, unless
                // the counts were replaced since then by ResetSpeakCount or a load.
                m_CharSpeakCount[m_CurrentNPC]++;
            }

            m_NoBg = false;
            if (m_SubtitlesTextField != null)
            {
                m_SubtitlesTextField.gameObject.SetActive(false);
            }

            // The tree is kept in a local because m_CurrentTree is cleared before the completion
            // event fires.
            adv_DialogueTree completedDialogue = m_CurrentTree;

            m_CurrentNodeIndex = 0;
            m_CurrentTree = null;

            m_InDialogue = false;
            m_InChoice = false;

            if (m_AudioSource != null)
            {
                m_AudioSource.Stop();
                m_AudioSource.clip = null;
            }

            if (a_AddToCount)
            {
                DialogueCompleteEvent(completedDialogue);
            }
        }
    }

    /// <summary>
    /// Sends a dialogue objective through the singleton callback manager,
    /// should be handled by an attached objective.
    /// </summary>
    public void SendDialogueObjective(string a_Tag)
    {
        Debug.Log("Sending Dialogue Objective: " + a_Tag);

        adv_DialogueCallbackManager.m_DlgCallbackManager.Interacted(a_Tag);
    }

    /// <summary>
    /// Gets the number of times a character has been spoken to.
    /// </summary>
    public int GetCharSpeakCount(string a_CharTag)
    {
        // "#Self" stands for the owner of the current tree, so it needs an active tree.
        if (a_CharTag == "#Self")
        {
            a_CharTag = m_CurrentTree.m_Owner.m_CharacterID;
        }

        if (m_CharSpeakCount.ContainsKey(a_CharTag))
        {
            return m_CharSpeakCount[a_CharTag];
        }
        // Characters never spoken to count as 0, without adding a key.
        return 0;
    }

    /// <summary>
    /// Sets the speak count of a character to the given string.
    /// </summary>
    public void SetSpeakCount(string a_NPC, string a_Value)
    {
        int tryVal;
        if (int.TryParse(a_Value, out tryVal))
        {
            m_CharSpeakCount[a_NPC] = tryVal;
        }
        else
        {
            Debug.LogWarning("Invalid Speak Count: " + a_Value + " for " + a_NPC);
        }
    }

    /// <summary>
    /// Set the speak count, which can be read by other dialogue entities.
    /// </summary>
    public void SetSpeakCount(string a_Value)
    {
        int tryVal;
        if (int.TryParse(a_Value, out tryVal))
        {
            m_CharSpeakCount[m_CurrentNPC] = tryVal;
        }
        else
        {
            Debug.LogWarning("Invalid Speak Count: " + a_Value);
        }
    }

    /// <summary>
    /// Sets speak count to a random value.
    /// </summary>
    public void SetRandomSpeakCountInRange(string a_Range)
    {
        int tryVal;
        if (int.TryParse(a_Range, out tryVal))
        {
            // Random.Range with ints excludes the upper bound, so "3" gives 0, 1 or 2. A value of
            // 0 or less gives back that min.
            m_CharSpeakCount[m_CurrentNPC] = Random.Range(0, tryVal);
        }
        else
        {
            Debug.LogWarning("Invalid Speak Count Range: " + a_Range);
        }
    }
	
	/// <summary>
	/// Resets the speak counter for all npcs.
	/// </summary>
	public static void ResetSpeakCount()
	{
		if (m_DialogueManager != null)
		{
			m_DialogueManager.m_CharSpeakCount = new Dictionary<string, int>();
		}
	}

    public void DisplaySpeechGUI(adv_CharacterData a_Speaker, string a_Text, string a_AudioToPlay)
    {
        // Fully stop playing any existing dialogue over.
        if (m_AudioSource != null && m_AudioSource.isPlaying)
        {
            // Audio already playing is only cut short when the new line has no voice tag.
            // Otherwise PlayAudio swaps the clip.
            if ( a_AudioToPlay == "L18N_NULL_TAG" || a_AudioToPlay == "l18N_NULL_TAG" )
            {
                m_AudioSource.Stop();
            }
        }

        PlayAudio(a_Speaker, a_AudioToPlay);

        m_InChoice = false;

        // With no background the camera is left alone and only the subtitle label shows the text.
        if (!m_NoBg)
        {
            HijackCamera ( );
            m_SpeechGUI.Initialise(a_Speaker, a_Text);
        }
        else if (m_SubtitlesTextField != null)
        {
            m_SubtitlesTextField.gameObject.SetActive(true);

            m_SubtitlesTextField.text = a_Text;
        }
    }

    public void DisplayChoiceGUI(adv_CharacterData a_Speaker, string a_Text, string[] a_ChoiceText, int a_Default, string a_AudioToPlay)
    {
        if (m_AudioSource != null)
        {
            m_AudioSource.Stop();
        }

        // A speaker with no texture, or the player, has no portrait to show, so the basic panel is
        // used.
        if (a_Speaker.m_CharacterTexture == string.Empty || a_Speaker.m_CharacterID == "#Player" )
        {
            m_BasicChoiceGUI.Initialise(a_Speaker, a_Text, a_ChoiceText, a_Default);
        }
        else
        {
            m_ChoiceGUI.Initialise( a_Speaker, a_Text, a_ChoiceText, a_Default);
        }

        PlayAudio(a_Speaker, a_AudioToPlay);

        m_InChoice = true;
    }

    public void DeactivateGUIs()
    {
        if (m_SpeechGUI != null && m_SpeechGUI.gameObject.activeInHierarchy)
        {
            m_SpeechGUI.Close();
        }
        if (m_ChoiceGUI != null && m_ChoiceGUI.gameObject.activeInHierarchy)
        {
            m_ChoiceGUI.Close();

            m_InChoice = false;
        }
        if (m_BasicChoiceGUI != null && m_BasicChoiceGUI.gameObject.activeInHierarchy)
        {
            m_BasicChoiceGUI.Close();

            m_InChoice = false;
        }
        if (m_AudioSource != null)
        {
            m_AudioSource.Stop();
        }
        if (m_SubtitlesTextField != null)
        {
            m_SubtitlesTextField.gameObject.SetActive(false);
        }
    }

    void PlayAudio(adv_CharacterData a_Character, string a_AudioToPlay)
    {
        if ( a_Character == null )
        {
            Debug.LogError("Cannot play audio with null character data! Trying to play ["+a_AudioToPlay+"].");
            return;
        }

        string targetPath = "VoiceOvers/" + a_Character.m_CharacterID + "/" + a_AudioToPlay;

        AudioClip clip = (bfsResources.Load(targetPath, typeof(AudioClip)) as AudioClip);
        // The character folder is tried first. If no clip is found, it falls back to a folder
        // under the loaded level's name.
        if (clip == null) // Rebase the audio path to include the level name
        {
            targetPath = "VoiceOvers/" + JALVIBEXApplication.loadedLevelName + "/" + a_Character.m_CharacterID + "/" + a_AudioToPlay;
            clip = (bfsResources.Load(targetPath, typeof(AudioClip)) as AudioClip);
        }
        if (clip != null && m_AudioSource != null)
        {
            // The final volume is the player preference times the master voice volume times the
            // dialogue volume. For example 0.8 × 1.0 × 0.5 = 0.4.
            m_AudioSource.volume = PlayerPrefs.GetFloat("volumeVoice", 1.0f) * m_MasterVoiceVolume;
            m_AudioSource.volume *= AudioHelper.DialogueVolume;
            m_AudioSource.clip = clip;

            StartCoroutine(PlayAudioSourceDelayed(m_AudioSource));
        }
    }

    IEnumerator PlayAudioSourceDelayed(AudioSource a_AudioSource)
    {
        // Play is put off by one frame so that any Stop called in the same frame does not cut off
        // the new clip.
        yield return null;

        if (a_AudioSource != null)
        {
            a_AudioSource.Play();
        }
    }

    public void HijackCamera()
    {
        if (m_InDialogue)
        {
            if ( m_CurrentTree.m_Owner != null )
            {
                if (m_CurrentTree.m_Owner.m_CameraPositions != null && m_CurrentTree.m_Owner.m_CameraPositions.Length > 0)
                {
                    if (m_CamSwitchTimer > m_CameraSwitchThreshold)
                    {
                        Camera prevCam = m_CurrentCamera;

                        if (m_CurrentTree.m_Owner.m_CameraPositions.Length > 1)
                        {
                            // Rerolls until a different camera is picked. This needs at least two
                            // different cameras in the array, or the loop never ends.
                            while (m_CurrentCamera == prevCam)
                            {
                                m_CurrentCamera = m_CurrentTree.m_Owner.m_CameraPositions[Random.Range(0, m_CurrentTree.m_Owner.m_CameraPositions.Length)];
                            }
                        }
                        else
                        {
                            m_CurrentCamera = m_CurrentTree.m_Owner.m_CameraPositions[0];
                        }

                        m_CamSwitchTimer = 0.0f;
                    }
                }
            }
        }
    }

    public void ReleaseCamera()
    {
        if (m_CurrentTree.m_Owner != null 
            && m_CurrentTree.m_Owner.m_CameraPositions != null 
            && m_CurrentTree.m_Owner.m_CameraPositions.Length > 0)
        {
            // Setting the timer above the threshold makes the next dialogue switch the camera on
            // its first step.
            m_CamSwitchTimer = 99.0f;
            m_CurrentCamera = null;
        }
    }

    /// <summary>
    /// Saving and Loading.
    /// </summary>
    public string CharSpeakDataToJSON()
    {
        return JsonHelper.Serialize(m_CharSpeakCount, false);
    }

    public void LoadCharSpeakDataFromJSON(string a_JSON)
    {
        // Replaces all counts with the loaded ones, so characters missing from the JSON go back to
        // 0.
        m_CharSpeakCount = JsonHelper.Deserialize<Dictionary<string, int> >(a_JSON);
    }
}
