/*
 * Spawns one randomly chosen weapon on wake: a locator is picked from the inspector array, its
 * prefab instantiated under the locator's mount transform, and its local pose reset so it sits
 * exactly at that mount.
 */
using UnityEngine;

/// <summary>
/// Class that helps spawn in a random weapon for the Conqueror character
/// </summary>
public class ConquerorWeaponHelper : MonoBehaviour
{
    public ConquerorWeaponPrefabLocator[] m_WeaponLocators;

    void Awake()
    {
        ActivateRandomWeapon();
    }

    [ContextMenu("Activate Random Weapon")]
    void ActivateRandomWeapon()
    {
        ConquerorWeaponPrefabLocator randomWeaponLocator = m_WeaponLocators[Random.Range(0, m_WeaponLocators.Length)];

        // A null locator, or one missing its prefab or parent, yields no weapon and no retry.
        if (randomWeaponLocator != null)
        {
            if (randomWeaponLocator.m_Parent != null && randomWeaponLocator.m_Prefab != null)
            {
                GameObject weaponGO = GameObject.Instantiate(randomWeaponLocator.m_Prefab) as GameObject;
                weaponGO.transform.parent = randomWeaponLocator.m_Parent;
                // Assigning the parent keeps the world pose, so local values are reset afterwards
                // to snap onto the mount.
                weaponGO.transform.localPosition = Vector3.zero;
                weaponGO.transform.localRotation = Quaternion.identity;
                weaponGO.transform.localScale = Vector3.one;
            }
        }
    }

}

[System.Serializable]
public class ConquerorWeaponPrefabLocator
{
    public GameObject m_Prefab;
    public Transform m_Parent;
}
