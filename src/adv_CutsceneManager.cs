using System.Collections.Generic;
using UnityEngine;

// This works just like the other IDialogueInterface classes, so you find more details on those there.
[AddComponentMenu("Adventure Framework/Managers/Cutscene Manager")]
public class adv_CutsceneManager : adv_DialogueInterfaceType
{
    /// <summary>
    /// Never assigned in this class; the dialogue interface reads it when it is constructed.
    /// </summary>
    public static adv_CutsceneManager m_CutsceneManager;

    private Dictionary<string, GameObject> m_Cutscenes;
    private bool m_IsPlaying;

    public void StartCutscene(string a_CutsceneID)
    {
    }

    /// <summary>
    /// The argument is ignored; the result reflects whether any cutscene is playing.
    /// </summary>
    public bool IsPlaying(string a_Str)
    {
        return m_IsPlaying;
    }
    public int GetCutsceneNumber(string a_Str)
    {
        return 0;
    }

    public bool CanPlayCutscene(string a_CutsceneID)
    {
        return true;
    }
}
