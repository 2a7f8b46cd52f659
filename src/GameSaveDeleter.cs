/*
 * Holds only a preferences key name and a version number.
 */
using UnityEngine;

public class GameSaveDeleter : MonoBehaviour
{
    private const string PREFS_STRING = "GameSaveDeleter";
    private const int DELETE_VERSION = 10;
}
