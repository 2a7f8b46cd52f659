// Stand-in for the NGUI 2.x UI plug-in (UITextList): a list of text entries shown on one label, newest last, keeping
// at most maxEntries.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	public enum Style
	{
		Text,
		Chat,
	}

	public Style style = Style.Text;
	public UILabel textLabel;
	public float maxWidth;
	public int maxEntries = 50;

	readonly List<string> mParagraphs = new List<string>();

	public int count { get { return mParagraphs.Count; } }

	public void Clear()
	{
		mParagraphs.Clear();
		UpdateVisibleText();
	}

	public void Add(string text)
	{
		mParagraphs.Add(text ?? "");
		while (maxEntries > 0 && mParagraphs.Count > maxEntries)
			mParagraphs.RemoveAt(0);
		UpdateVisibleText();
	}

	void Awake()
	{
		if (textLabel == null)
			textLabel = GetComponentInChildren<UILabel>();
		if (textLabel != null && maxWidth > 0f && textLabel.transform.localScale.x != 0f)
			textLabel.lineWidth = Mathf.RoundToInt(maxWidth);
	}

	void UpdateVisibleText()
	{
		if (textLabel == null)
			return;
		var sb = new StringBuilder();
		for (int i = 0; i < mParagraphs.Count; i++)
		{
			if (i > 0) sb.Append('\n');
			sb.Append(mParagraphs[i]);
		}
		textLabel.text = sb.ToString();
	}
}
