/*
 * Furniture item data built on adv_Item: footprint, type, bond amount, level requirement and gold
 * per day. The copy constructor copies these fields, but not m_PlaceableFurniture, so a copy
 * starts with that field's initializer value of true.
 */
using UnityEngine;

public class adv_Furniture : adv_Item
{
    public int m_Width;
    public int m_Length;
    public int m_BondAmount;
    public int m_LevelReq;
    public FurnitureType m_FurnitureType;
    public float m_GoldPerDay;
    public bool m_PlaceableFurniture = true;

    public adv_Furniture() : base()
    {
    }

    // Copy constructor.
    public adv_Furniture(adv_Furniture a_Copy) : base(a_Copy)
    {
        m_Width = a_Copy.m_Width;
        m_Length = a_Copy.m_Length;
        m_FurnitureType = a_Copy.m_FurnitureType;
        m_BondAmount = a_Copy.m_BondAmount;
        m_LevelReq = a_Copy.m_LevelReq;
        m_GoldPerDay = a_Copy.m_GoldPerDay;
    }
}
