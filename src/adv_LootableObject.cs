using UnityEngine;

/*==================================
 * class: adv_LootableObject
 * description: This class represents an object that the player can loot for inventory items, etc
 *================================*/
[AddComponentMenu("Adventure Framework/World Objects/Lootable Object")]
public class adv_LootableObject : adv_WorldObject
{

}
