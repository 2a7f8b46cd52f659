/*
 * An interactive object that runs the base interaction and then calls StartDialogue once the
 * player comes in range.
 */
using UnityEngine;

public class NPC : InteractiveObject
{
    private DialogueManager m_DialogueManager;

    private void Start()
    {   

	}
	
	private void Update()
    {	
	}

    protected override void Interaction()
    {
        base.Interaction();
        StartDialogue();
    }

    private void StartDialogue()
    {        
    }
}
