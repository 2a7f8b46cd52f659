// Stand-in for the NGUI 2.x UI plug-in's example scripts that src/ names (DragDropItem, InvBaseItem, InvGameItem,
// InvDatabase, Spin): kept in memory, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>An item that can be dragged and dropped: while pressed it follows the drag; released, it is dropped on
/// the object under the pointer (which gets OnDrop with this item).</summary>
public class DragDropItem : MonoBehaviour
{
	/// <summary>What a drop surface places for this item.</summary>
	public GameObject prefab;

	Transform mParent;
	bool mIsDragging;

	void OnDrag(Vector2 delta)
	{
		if (!enabled)
			return;
		if (!mIsDragging)
		{
			mIsDragging = true;
			mParent = transform.parent;
			if (DragDropRoot.root != null)
				transform.parent = DragDropRoot.root;
		}
		transform.localPosition += new Vector3(delta.x, delta.y, 0f);
	}

	void OnPress(bool isPressed)
	{
		if (!enabled || isPressed || !mIsDragging)
			return;
		mIsDragging = false;
		GameObject target = UICamera.hoveredObject;
		if (target != null && target != gameObject)
		{
			target.SendMessage("OnDrop", gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else if (this != null)
		{
			transform.parent = mParent;
			UIGrid grid = NGUITools.FindInParents<UIGrid>(gameObject);
			if (grid != null)
				grid.repositionNow = true;
		}
	}
}

/// <summary>The kind of an inventory item: where it goes, its levels and look.</summary>
[System.Serializable]
public class InvBaseItem
{
	public enum Slot
	{
		None,
		Weapon,
		Shield,
		Body,
		Shoulders,
		Bracers,
		Boots,
		Trinket,
		_LastDoNotUse,
	}

	public int id16;
	public string name;
	public string description;
	public Slot slot = Slot.None;
	public Color color = Color.white;
	public UIAtlas iconAtlas;
	public string iconName = "";
	public GameObject attachment;
}

/// <summary>One item the player holds: a kind from a database, with a quality and level.</summary>
[System.Serializable]
public class InvGameItem
{
	public enum Quality
	{
		Broken,
		Cursed,
		Damaged,
		Worn,
		Sturdy,
		Polished,
		Improved,
		Crafted,
		Superior,
		Enchanted,
		Magical,
		Glowing,
		Unique,
		Legendary,
		_LastDoNotUse,
	}

	[SerializeField] int mBaseItemID;
	public Quality quality = Quality.Sturdy;

	InvBaseItem mBaseItem;

	public InvGameItem(int id)
	{
		mBaseItemID = id;
	}

	public InvGameItem(int id, InvBaseItem bi)
	{
		mBaseItemID = id;
		mBaseItem = bi;
	}

	public int baseItemID { get { return mBaseItemID; } }

	public InvBaseItem baseItem
	{
		get
		{
			if (mBaseItem == null)
				mBaseItem = InvDatabase.FindByID(baseItemID);
			return mBaseItem;
		}
	}

	public string name
	{
		get { return baseItem != null ? quality + " " + baseItem.name : null; }
	}
}

/// <summary>A database of item kinds; an item's id is the database id in the high 16 bits and the kind's id16 in
/// the low ones.</summary>
public class InvDatabase : MonoBehaviour
{
	static readonly List<InvDatabase> mList = new List<InvDatabase>();

	public int databaseID;
	public List<InvBaseItem> items = new List<InvBaseItem>();
	public UIAtlas iconAtlas;

	void OnEnable()
	{
		if (!mList.Contains(this))
			mList.Add(this);
	}

	void OnDisable()
	{
		mList.Remove(this);
	}

	InvBaseItem GetItem(int id16)
	{
		foreach (InvBaseItem item in items)
			if (item.id16 == id16)
				return item;
		return null;
	}

	public static InvBaseItem FindByID(int id32)
	{
		int dbID = (id32 >> 16) & 0xFFFF;
		foreach (InvDatabase db in mList)
			if (db.databaseID == dbID)
				return db.GetItem(id32 & 0xFFFF);
		return null;
	}

}

/// <summary>Turns the object at rotationsPerSecond (whole turns per second about each axis).</summary>
public class Spin : MonoBehaviour
{
	public Vector3 rotationsPerSecond = new Vector3(0f, 0.1f, 0f);

	void Update()
	{
		transform.localRotation = transform.localRotation * Quaternion.Euler(rotationsPerSecond * (Time.deltaTime * 360f));
	}
}
