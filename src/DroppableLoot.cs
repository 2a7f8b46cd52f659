/*
 * Plain data record: item tag, value, slot, weapon class and rarity, with enum fields defaulting
 * to COUNT members.
 */
using UnityEngine;



public class DroppableLoot
{
    public string m_ItemTag;
    public int m_Value;
    public EquipmentSlot m_Slot = EquipmentSlot.COUNT;
    public WeaponClass m_WeapClass = WeaponClass.COUNT;
    public adv_ItemStructs.Rarity m_Rarity = adv_ItemStructs.Rarity.FAKE_COUNT;
}
