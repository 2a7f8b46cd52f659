/*
 * Caches constants from the spirit-animals database in a static tag-keyed dictionary once the
 * database reports open, and serves lookups by tag from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConstantsHolder : MonoBehaviour
{
	private static ConstantsHolder _instance = null;
	public static ConstantsHolder instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (ConstantsHolder)FindObjectOfType(typeof(ConstantsHolder));
			}
			return _instance;
		}
	}
	
	private void Awake()
	{
		_instance = this;
        
        // Add wait for database
        ListenForDatabaseOpenedEvent(new System.Action(OnDatabaseOpened));
	}

    /// <summary>
    /// Runs the action at once if the database is already open, otherwise subscribes it to the open
    /// event.
    /// </summary>
    public void ListenForDatabaseOpenedEvent(System.Action a_ActionToCall)
    {
        if (a_ActionToCall == null) return;

        if (DatabaseManagerSpiritAnimals.IsDatabaseOpen())
        {
            a_ActionToCall();
        }
        else
        {
            DatabaseManagerSpiritAnimals.OnDatabaseOpened += a_ActionToCall;

        }
    }

	private void OnDatabaseOpened()
	{
		m_ConstantsDict = new Dictionary<string, adv_Constant>();

		foreach (DatabaseConst dbConst in DatabaseManagerSpiritAnimals.m_DatabaseData.m_ConstantsDatabase)
		{
			// When tags repeat, the first constant read is kept.
			if (!m_ConstantsDict.ContainsKey(dbConst.GetConstTag()))
			{
				m_ConstantsDict.Add(dbConst.GetConstTag(), dbConst.ToConstant());
			}
		}
	}

    private static Dictionary<string, adv_Constant> m_ConstantsDict;
    /// <summary>
    /// Only valid once OnDatabaseOpened has filled the dictionary; returns null for an unknown tag,
    /// a null entry, or an entry whose own tag differs from the key under string.Compare.
    /// </summary>
    public adv_Constant GetByTag(string a_Tag)
	{
        if (!m_ConstantsDict.ContainsKey(a_Tag)) return null;

		adv_Constant constant = m_ConstantsDict[a_Tag];
        if (constant == null)
        {
            return null;
        }

        if (string.Compare(a_Tag, constant.m_ConstTag) != 0)
        {
            return null;
        }

        return constant;
	}
}

public class adv_Constant
{
	public string m_ConstTag;
	public int m_Integer;
	public float m_Float;
	public string m_String;
	public bool m_Boolean;
}
