/*
 * Holds a replacement character model's override setting, its Animation and two hand-end
 * transforms, and Reset fills in the empty ones from the model's hierarchy.
 */
using UnityEngine;
using SpiritAnimal.MetaGame;

public class CharacterModelOverride : MonoBehaviour
{
    public PlayerAppearanceData.CharacterModelOverride m_Character;
    public Animation m_Animation;

    public Transform m_RightHandWeaponHolder;
    public Transform m_LeftHandWeaponHolder;

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor; only empty fields are
    /// filled, with the first child Animation and recursive searches for "RightHandEnd" and
    /// "LeftHandEnd".
    /// </summary>
    private void Reset()
    {
        if(m_Animation == null)
        {
            m_Animation = GetComponentInChildren<Animation>();
        }

        if(m_RightHandWeaponHolder == null)
        {
            m_RightHandWeaponHolder = ClassExtensions.FindChildRecursive(transform, "RightHandEnd");
        }

        if(m_LeftHandWeaponHolder == null)
        {
            m_LeftHandWeaponHolder = ClassExtensions.FindChildRecursive(transform, "LeftHandEnd");
        }
    }
}
