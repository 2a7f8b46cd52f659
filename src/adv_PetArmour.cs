/*
 * Armour data for pets: pet index, weight class and base armour, on top of adv_Armour. The copy
 * constructor copies these three after the base copy.
 */
using UnityEngine;

public class adv_PetArmour : adv_Armour
{
    public int m_PetIndex;
    public ArmourWeight m_WeightClass;
    public int m_BaseArmour;

    public adv_PetArmour() : base()
    {

    }

    //Copy constructor
    public adv_PetArmour(adv_PetArmour a_Copy) : base(a_Copy)
    {
        m_PetIndex      = a_Copy.m_PetIndex;
        m_WeightClass   = a_Copy.m_WeightClass;
        m_BaseArmour    = a_Copy.m_BaseArmour;
    }
}
