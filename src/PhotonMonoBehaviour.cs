/*
 * Declares a MonoBehaviour base with only an explicit empty constructor.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class PhotonMonoBehaviour : MonoBehaviour
{
    public PhotonMonoBehaviour()
    {
    }
}
