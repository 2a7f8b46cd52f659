using System;
using UnityEngine;

/// <summary>
/// Interfaces a given MonoBehavior with the Dialog System. You have to create methods and map them via PopulateFunctions() using Action, Func <string, bool>, Func <string, float>, Func <string, int> or Func <string, string> <br></br>
/// Created methods can get called from the Dialog System. This should bet set up on a empty GameObject that has a child with a collider (2D or 3d), to keep track of npcTransform in the Scene.
/// </summary>
public abstract class adv_DialogueInterfaceType : MonoBehaviour
{
}
