/*
 * Gives a non-player attackable unit its own health bar: at Awake it clones a bar prefab, places
 * the copy under a chosen parent with a reset local transform, and keeps it as the bar the base
 * class updates. Kill handling is the base behaviour, unchanged.
 */
using UnityEngine;

public class AttackableNPC : AttackableObject
{
	public	scrGui_BarGraph		m_HealthBarPrefab;
	public	Transform			m_HealthBarParent;

	private int m_SpawnerIndex;

	public  void SetSpawner(int a_UnitIndex)
	{
	}

	protected override void SetupHealthBar()
	{
		if (m_HealthBarPrefab == null)
		{
			Debug.LogWarning("HealthBarPrefab is null for object [" + gameObject.name + "]!", gameObject);
		}
		else
		{
			GameObject healthBarInstance = (GameObject)GameObject.Instantiate(m_HealthBarPrefab.gameObject);
			m_HealthBar = healthBarInstance.GetComponent<scrGui_BarGraph>();
			if (m_HealthBar != null)
			{
				if (m_HealthBarParent != null)
				{
					m_HealthBar.transform.parent = m_HealthBarParent;
					m_HealthBar.transform.localScale = Vector3.one;
					m_HealthBar.transform.localRotation = Quaternion.identity;
					m_HealthBar.transform.localPosition = Vector3.zero;
					
					Helper.SetLayerRecursively(m_HealthBar.transform, m_HealthBarParent.gameObject.layer);
				}
				else
				{
					// Without a parent the bar is still kept in m_HealthBar and updated; it is
					// just left where Instantiate put it.
					Debug.LogWarning("No health bar parent specified - cannot setup the health bar properly!");
				}
			}
			else
			{
				Debug.LogWarning("Health bar instance doesnt have a component of guiBarGraph!", healthBarInstance);
			}
		}
	}
	
	protected override void DoUnitKilledActions(UnitAgent attackingUnit, Vector3 location, float damage)
	{
		base.DoUnitKilledActions(attackingUnit, location, damage);
	}
}
