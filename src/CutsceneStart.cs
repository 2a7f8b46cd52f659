/*
 * An interactive object that runs the base interaction and then calls StartCutscene whenever
 * InteractiveObject finds the player in range.
 */
using UnityEngine;

public class CutsceneStart : InteractiveObject
{
    private CutsceneManager m_CutsceneManager;
    private Cutscene m_CutsceneToPlay;
	
	private void Start ()
    {
	
	}
	
	private void Update ()
    {
	
	}

    protected override void Interaction()
    {
        base.Interaction();
        StartCutscene();
    }

    private void StartCutscene ()
    {
        
    }
}
