/*
 * Routes each powerup to the talisman, weapon or armor PowerupGUI slot by its type. A separate
 * double-damage indicator hides itself after 10 seconds.
 */
using UnityEngine;

public class PowerupGUIManager : MonoBehaviour 
{
   public PowerupGUI m_Talisman;
   public PowerupGUI m_Weapon;
   public PowerupGUI m_Armor;

   public GameObject m_DoubleDamageBoost;
   private bool m_DDBoostAcive = false;
   private float m_BoostCounter = 0;

    public void ApplyPowerup( Player_Powerup a_Powerup )
    {
        // Types other than these three are ignored.
        switch(a_Powerup.m_PowerupType)
        {
            case Player_Powerup.PowerupType.Talisman:
                m_Talisman.StartBuff(a_Powerup.m_QuickDescription, a_Powerup.m_Duration);
            break;
            case Player_Powerup.PowerupType.Weapon:
                m_Weapon.StartBuff(a_Powerup.m_QuickDescription, a_Powerup.m_Duration);
            break;
            case Player_Powerup.PowerupType.Armor:
                m_Armor.StartBuff(a_Powerup.m_QuickDescription, a_Powerup.m_Duration);
            break;
        }
    }

    public void DeactivatePowerup( Player_Powerup.PowerupType a_PowerupType)
    {
        switch(a_PowerupType)
        {
            case Player_Powerup.PowerupType.Talisman:
                m_Talisman.EndBuff();
            break;
            case Player_Powerup.PowerupType.Weapon:
                m_Weapon.EndBuff();
            break;
            case Player_Powerup.PowerupType.Armor:
                m_Armor.EndBuff();
            break;
        }
    }
	
	// Update is called once per frame
	void Update () 
	{
        // Adds Time.deltaTime each frame; at 60 fps the indicator goes after about 600 frames.
        if(m_DDBoostAcive)
        {
            m_BoostCounter += Time.deltaTime;
            if(m_BoostCounter >= 10)
                DisableDoubleDamage();
        }
	}

     public void EnableDoubleDamage()
    {
        // Enabling while already active does not restart the 10-second count.
        if( ! m_DDBoostAcive )
        {
         m_DoubleDamageBoost.gameObject.SetActive(true);
         m_DDBoostAcive = true;
         m_BoostCounter = 0;
        }
    }

    /// <summary>
    /// Can be called directly; the counter is zeroed on the next enable.
    /// </summary>
    public void DisableDoubleDamage()
    {
        m_DDBoostAcive = false;
        m_DoubleDamageBoost.gameObject.SetActive(false);
    }
}
