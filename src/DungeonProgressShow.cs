/*
 * Fills a dungeon summary panel each time it is enabled. Every item id collected in the dungeon is
 * looked up in the database and added to a grid as a reward entry. Gold and experience totals are
 * written to labels. Disabling destroys the entries, so the next enable rebuilds them from the
 * current dungeon state.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonProgressShow : MonoBehaviour 
{
	public QuestRewardItem m_ItemPrefab;

	public UIDraggablePanel m_Draggable;
	public UIGrid m_Grid;

	public UILabel m_GoldLabel;
	public UILabel m_ExpLabel;

	private List<QuestRewardItem> m_ItemInstances;

	private void OnEnable()
	{
		if(m_ItemInstances == null)
		{
			m_ItemInstances = new List<QuestRewardItem>();
		}

		List<string> _ItemsInDungeon = DungeonStateManager.instance.itemsInDungeon;
		// The database is opened only if it was closed, and it is closed again after the lookups.
		// A database that other code already had open is left open.
		bool _DidOpenDatabase = false;

		if(_ItemsInDungeon.Count > 0)
		{
			if(!DatabaseManagerSpiritAnimals.IsDatabaseOpen())
			{
				_DidOpenDatabase = true;
				DatabaseManagerSpiritAnimals.OpenDatabase();
			}

			for(int i = 0; i < _ItemsInDungeon.Count; ++i)
			{
				adv_Item _Item = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(_ItemsInDungeon[i]).ToItem();
				m_ItemInstances.Add(InstantiateQuestRewardItem(m_ItemPrefab, m_Grid.transform, _Item, true));
			}

			if(_DidOpenDatabase)
			{
				DatabaseManagerSpiritAnimals.CloseDatabase();
			}

			// The grid is laid out and the scroll position reset only when entries were added.
			m_Grid.Reposition();
			m_Draggable.ResetPosition();
		}

		// "N0" formats with digit grouping and no decimals, so 12345 becomes "12,345" under an
		// English culture.
		m_GoldLabel.text = DungeonStateManager.instance.goldGainedInDungeon.ToString("N0");
		m_ExpLabel.text = DungeonStateManager.instance.expGainedInDungeon.ToString("N0");
	}

	private void OnDisable()
	{
		if(m_ItemInstances != null)
		{
			foreach(QuestRewardItem _Instance in m_ItemInstances)
			{
				Destroy(_Instance.gameObject);
			}

			m_ItemInstances.Clear();
		}
	}
	
	private QuestRewardItem InstantiateQuestRewardItem(QuestRewardItem a_Prefab, Transform a_GridTransform, adv_Item a_Item, bool a_IsLoot = false)
	{
		QuestRewardItem _Item = (QuestRewardItem)Instantiate(a_Prefab);
		_Item.transform.parent = a_GridTransform;
		_Item.transform.localScale = Vector3.one;
		_Item.transform.localPosition = Vector3.zero;
		
		_Item.SetItem(a_Item, !a_IsLoot);
		
		return _Item;
	}
}
