// Stand-in for the NGUI 2.x UI plug-in (UIPopupList): a drop-down of items; a click opens it as a child object
// "Drop-down List" with one child per item (named by the item) that can be clicked to choose it. A new selection
// is shown on textLabel and told to onSelectionChange and eventReceiver/functionName. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public enum Position
	{
		Auto,
		Above,
		Below,
	}

	public delegate void OnSelectionChange(string item);

	/// <summary>The list whose selection is being told right now.</summary>
	public static UIPopupList current;

	const string ListName = "Drop-down List";

	public UIAtlas atlas;
	public UIFont font;
	public UILabel textLabel;
	public Position position = Position.Auto;
	public List<string> items = new List<string>();
	public Vector2 padding = new Vector2(4f, 4f);
	public float textScale = 1f;
	public Color textColor = Color.white;
	public Color highlightColor = new Color(0.6f, 1f, 0.2f, 1f);
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	public OnSelectionChange onSelectionChange;

	[SerializeField] string mSelectedItem;

	GameObject mChild;

	public bool isOpen { get { return mChild != null; } }

	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value)
				return;
			mSelectedItem = value;
			if (textLabel != null)
				textLabel.text = value;
			current = this;
			if (onSelectionChange != null)
				onSelectionChange(mSelectedItem);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
			current = null;
		}
	}

	void Start()
	{
		// The starting choice is told like any other: the first item if none was set.
		if (string.IsNullOrEmpty(mSelectedItem))
		{
			if (items.Count > 0)
				selection = items[0];
		}
		else
		{
			string s = mSelectedItem;
			mSelectedItem = null;
			selection = s;
		}
	}

	void OnClick()
	{
		if (!enabled)
			return;
		if (isOpen)
			Close();
		else
			Open();
	}

	void OnDisable()
	{
		Close();
	}

	/// <summary>Opens the list: one clickable child per item.</summary>
	public void Open()
	{
		if (mChild != null || items.Count == 0)
			return;
		mChild = new GameObject(ListName);
		mChild.layer = gameObject.layer;
		mChild.transform.parent = transform;
		mChild.transform.localPosition = Vector3.zero;
		mChild.transform.localRotation = Quaternion.identity;
		mChild.transform.localScale = Vector3.one;
		float fontSize = textLabel != null ? textLabel.transform.localScale.y : 16f;
		for (int i = 0; i < items.Count; i++)
		{
			GameObject go = new GameObject(items[i]);
			go.layer = gameObject.layer;
			go.transform.parent = mChild.transform;
			go.transform.localPosition = new Vector3(padding.x, -padding.y - i * fontSize * textScale, -1f);
			go.transform.localScale = Vector3.one;
			UILabel lbl = go.AddComponent<UILabel>();
			lbl.font = font;
			lbl.text = items[i];
			lbl.color = textColor;
			lbl.pivot = UIWidget.Pivot.TopLeft;
			go.transform.localScale = new Vector3(fontSize * textScale, fontSize * textScale, 1f);
			Choice choice = go.AddComponent<Choice>();
			choice.list = this;
			choice.item = items[i];
		}
	}

	public void Close()
	{
		if (mChild == null)
			return;
		GameObject child = mChild;
		mChild = null;
		Destroy(child);
	}

	/// <summary>One item of the open list: a click chooses it and closes the list.</summary>
	public class Choice : MonoBehaviour
	{
		public UIPopupList list;
		public string item;

		void OnHover(bool isOver)
		{
			UILabel lbl = GetComponent<UILabel>();
			if (lbl != null && list != null)
				lbl.color = isOver ? list.highlightColor : list.textColor;
		}

		void OnClick()
		{
			if (list == null)
				return;
			UIPopupList owner = list;
			owner.selection = item;
			owner.Close();
		}
	}
}
