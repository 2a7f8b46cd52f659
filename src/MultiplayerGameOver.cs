/*
 * Leaves the multiplayer level through the settings panel, passing true.
 */
using UnityEngine;

public class MultiplayerGameOver : MonoBehaviour
{
    private void ExitMultiplayerLevel()
    {
        SettingsPanel.ExitMultiplayerLevel(true);
    }
}
