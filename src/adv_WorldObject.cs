using UnityEngine;

/*==================================
 * class: adv_WorldObject
 * description: This class represents a world object / scene object that the player can interact with,
 * 	or that is contained within a scene. Adds access to scene objects to quest system (as required), so
 * 	as to allow complex objective categories
 *================================*/
public abstract class adv_WorldObject : MonoBehaviour
{

}
