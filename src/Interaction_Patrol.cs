using UnityEngine;

/// <summary>
/// Marks a unit driven by the patrol AI; capture and unit-change triggers find the unit through
/// this component.
/// </summary>
public class Interaction_Patrol : MonoBehaviour
{
}
