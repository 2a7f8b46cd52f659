using UnityEngine;
using SampleClassLibrary;

/// <summary>
/// Behaviour for Scorpion skill.
/// </summary>
public class ScorpionDunkBehaviour : ElephantDunkBehaviour
{ 
}
