/*
 * Closes the spirit-animal database for this object. When m_CloseWhenUnused is set, it closes
 * whenever the manager raises its ready-to-close event. When m_CloseOnSceneEnd is set, it closes
 * when this object is destroyed, if the database is still open.
 */
using UnityEngine;

public class DatabaseStateManager : MonoBehaviour 
{
	public bool m_CloseWhenUnused;
	public bool m_CloseOnSceneEnd;

	public void Awake()
	{
		if(m_CloseWhenUnused)
		{
			// This subscription is paired with the removal in OnDestroy, so the flag must keep its
			// value between Awake and OnDestroy.
			DatabaseManagerSpiritAnimals.OnDatabaseReadyToBeClosed += OnDatabaseReadyToBeClosed;
		}
	}

	public void OnDestroy()
	{
		if(m_CloseWhenUnused)
		{
			DatabaseManagerSpiritAnimals.OnDatabaseReadyToBeClosed -= OnDatabaseReadyToBeClosed;
		}

		if(m_CloseOnSceneEnd && DatabaseManagerSpiritAnimals.IsDatabaseOpen())
		{
			DatabaseManagerSpiritAnimals.CloseDatabase();
		}
	}

	private void OnDatabaseReadyToBeClosed()
	{
		if(DatabaseManagerSpiritAnimals.IsDatabaseOpen())
		{
			DatabaseManagerSpiritAnimals.CloseDatabase();
		}
	}
}
