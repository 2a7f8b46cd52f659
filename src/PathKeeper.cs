/*
 * Holds an editor-assigned waypoint list for other scripts to read.
 */
using UnityEngine;

public class PathKeeper : MonoBehaviour
{
    public Transform[] m_Waypoints;
}
