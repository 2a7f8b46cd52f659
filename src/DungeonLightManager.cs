/*
 * Switches on one lighting object, chosen by the main quest's active tile set tag, when the
 * component wakes. Each known tag maps to exactly one serialized GameObject. An unknown tag only
 * logs a warning, so every lighting object stays as the scene left it.
 */
using UnityEngine;

public class DungeonLightManager : MonoBehaviour
{
	public GameObject m_EuraPine;
	public GameObject m_EuraCliffs;
	public GameObject m_ZhongMountains;
	public GameObject m_ZhongForest;
	public GameObject m_NiloDesert;
	public GameObject m_NiloSavannah;
	public GameObject m_AmayaJungle;
	public GameObject m_AmayaPatagonia;
	public GameObject m_SadreUnderground;

	private void Awake()
	{
		// This runs in Awake, so QuestManager.m_Instance and its main quest must already be set
		// up, or the chained call throws.
		string tileSet = QuestManager.m_Instance.GetMainQuest().GetActiveTileSetTag();

		// Tags are matched by exact, case-sensitive string equality against the fixed list below.
		if (tileSet == "EURA_PINE_BASIC")
		{
			m_EuraPine.SetActive(true);
		}
		else if (tileSet == "EURA_CLIFFS_BASIC")
		{
			m_EuraCliffs.SetActive(true);
		}
		else if (tileSet == "ZHONG_FOREST_BASIC")
		{
			m_ZhongForest.SetActive(true);
		}
		else if (tileSet == "ZHONG_MOUNTAIN_BASIC")
		{
			m_ZhongMountains.SetActive(true);
		}
		else if (tileSet == "NILO_DESERT_BASIC")
		{
			m_NiloDesert.SetActive(true);
		}
		else if (tileSet == "NILO_SAVANNAH_BASIC")
		{
			m_NiloSavannah.SetActive(true);
		}
		else if (tileSet == "AMAYA_JUNGLE_BASIC")
		{
			m_AmayaJungle.SetActive(true);
		}
		else if (tileSet == "AMAYA_PATAGONIA_BASIC")
		{
			m_AmayaPatagonia.SetActive(true);
		}
		else if (tileSet == "SADRE_UNDERGROUND_BASIC")
		{
			m_SadreUnderground.SetActive(true);
		}
		else
		{
			Debug.LogWarning("Dungeon Lighting Manager: Unknown tile set tag [" + tileSet + "]");
		}
	}
}
