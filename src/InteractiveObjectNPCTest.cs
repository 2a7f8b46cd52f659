/*
 * On interaction, submits the text set in the inspector to NotificationSystem, without calling the
 * base Interaction.
 */
using UnityEngine;

public class InteractiveObjectNPCTest : InteractiveObject
{
    public string m_TextToShow;

    protected override void Interaction()
    {
        NotificationSystem.instance.Submit(m_TextToShow);
    }
}
