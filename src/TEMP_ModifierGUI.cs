/*
 * A host-only panel turns seven sliders into multiplayer modifiers. On Start the host computes
 * every value from the sliders' initial positions, while other players have the open button
 * hidden. LoadModMenu opens the panel and freezes the player. The Update methods recompute one
 * value and refresh its label as a slider moves. CommitUpdates sends all seven values through
 * MultiplayerPhotonManager, closes the panel and unfreezes the player. Each Calc method maps a
 * slider value from 0 to 1 into a rounded number through a string round trip.
 */
using UnityEngine;

public class TEMP_ModifierGUI : MonoBehaviour {

    public UILabel m_TowerDamage;
    public UILabel m_TowerHealth;
    public UILabel m_UnitDamage;
    public UILabel m_UnitHealth;
    public UILabel m_MaxActiveUnits;
    public UILabel m_AttackDuration;
    public UILabel m_CreeplessDuration;

    public UISlider m_TowerDamage_Slider;
    public UISlider m_TowerHealth_Slider;
    public UISlider m_UnitDamage_Slider;
    public UISlider m_UnitHealth_Slider;
    public UISlider m_MaxActiveUnits_Slider;
    public UISlider m_AttackDuration_Slider;
    public UISlider m_CreeplessDuration_Slider;

    public UIImageButton m_HostMods;
    public UIPanel m_HostModificationPanel;

    private float m_TowerDamageMod;
    private float m_TowerHealthMod;
    private float m_UnitDamageMod;
    private float m_UnitHealthMod;
    private int m_MaxUnitValue;
    private int m_AttackDurationValue;
    private int m_CreeplessDurationValue;

    void Start()
    {
        if (MultiplayerPhotonManager.IsHost)
        {
            CalcTowerDamage();
            CalcTowerHealth();
            CalcUnitDamage();
            CalcUnitHealth();
            CalcMaxUnits();
            CalcAttackDur();
            CalcCreeplessDur();
        }
        else
        {
            // Non-hosts never compute the values, so their fields stay at zero.
            m_HostMods.gameObject.SetActive(false);
        }
    }

    public void LoadModMenu()
    {
        m_HostModificationPanel.gameObject.SetActive(true);
        m_HostMods.gameObject.SetActive(false);
        MultiplayerRoomManager_Base.Instance.FreezePlayer();
    }

    public void CommitUpdates()
    {
        // Percentages are divided by 100 to become multipliers; e.g. 753% is sent as 7.53. The
        // count and duration values are sent as they are.
        MultiplayerPhotonManager.Instance.SetHostMods(m_TowerDamageMod/100, m_TowerHealthMod/100, m_UnitDamageMod/100, m_UnitHealthMod/100, m_MaxUnitValue, m_AttackDurationValue, m_CreeplessDurationValue);
        m_HostModificationPanel.gameObject.SetActive(false);
        m_HostMods.gameObject.SetActive(true);
        MultiplayerRoomManager_Base.Instance.UnfreezePlayer();
    }

    public void CalcTowerDamage()
    {
        // N0 rounds to a whole number with group separators, and float.Parse reads it back under
        // the current culture; e.g. a slider value of 0.753 gives 753, so the range is 0 to 1000
        // percent.
        m_TowerDamageMod = float.Parse((m_TowerDamage_Slider.sliderValue * 1000).ToString("N0"));
    }
    public void CalcTowerHealth()
    {
        m_TowerHealthMod = float.Parse((m_TowerHealth_Slider.sliderValue * 1000).ToString("N0"));
    }
    public void CalcUnitDamage()
    {
        m_UnitDamageMod = float.Parse((m_UnitDamage_Slider.sliderValue * 1000).ToString("N0"));
    }
    public void CalcUnitHealth()
    {
        m_UnitHealthMod = float.Parse((m_UnitHealth_Slider.sliderValue * 1000).ToString("N0"));
    }
    public void CalcMaxUnits()
    {
        // The slider maps to 0 to 40 units; e.g. 0.5 gives 20. The integer results stay below
        // 1000, so no group separator reaches int.Parse.
        m_MaxUnitValue = int.Parse((m_MaxActiveUnits_Slider.sliderValue * 10 * 4).ToString("N0"));
    }
    public void CalcAttackDur()
    {
        // The slider maps to 0 to 300; e.g. 0.25 gives 75.
        m_AttackDurationValue = int.Parse((m_AttackDuration_Slider.sliderValue * 10 * 30).ToString("N0"));
    }
    public void CalcCreeplessDur()
    {
        // The slider maps to 0 to 50; e.g. 0.3 gives 15.
        m_CreeplessDurationValue = int.Parse((m_CreeplessDuration_Slider.sliderValue * 10 * 5).ToString("N0"));
    }

    public void UpdateTowerDamage()
    {
        CalcTowerDamage();
        m_TowerDamage.text = "Tower Damage [" + m_TowerDamageMod + "%]";
    }
    public void UpdateTowerHealth()
    {
        CalcTowerHealth();
        m_TowerHealth.text = "Tower Health [" + m_TowerHealthMod + "%]";
    }
    public void UpdateUnitDamage()
    {
        CalcUnitDamage();
        m_UnitDamage.text = "Unit Damage [" + m_UnitDamageMod + "%]";
    }
    public void UpdateUnitHealth()
    {
        CalcUnitHealth();
        m_UnitHealth.text = "Unit Health [" + m_UnitHealthMod + "%]";
    }
    public void UpdateMaxActiveUnits()
    {
        CalcMaxUnits();
        m_MaxActiveUnits.text = "Max Active Units [" + m_MaxUnitValue + "]";
    }
    public void UpdateAttackDuration()
    {
        CalcAttackDur();
        m_AttackDuration.text = "Attack Turn Duration [" + m_AttackDurationValue + "]";
    }
    public void UpdateCreeplessDuration()
    {
        CalcCreeplessDur();
        m_CreeplessDuration.text = "Creeplessness Duration [" + m_CreeplessDurationValue + "]";
    }
}
