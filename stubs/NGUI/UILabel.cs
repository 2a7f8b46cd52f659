// Stand-in for the NGUI 2.x UI plug-in (UILabel): keeps the text and its settings and wraps it into lines as
// the label would print it (each character taken as half the font size wide); nothing is drawn.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mMaxLineWidth;
	[SerializeField] bool mEncoding = true;
	[SerializeField] int mMaxLineCount;
	[SerializeField] bool mPassword;
	[SerializeField] bool mShrinkToFit;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] float mCharacterSpacing;
	[SerializeField] float mLineSpacing;

	string mProcessedText;
	Vector2 mSize = Vector2.zero;

	/// <summary>Width of one character, in font sizes.</summary>
	const float GlyphWidth = 0.5f;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			if (mText != value)
			{
				mText = value;
				mProcessedText = null;
				mChanged = true;
			}
		}
	}

	public UIFont font
	{
		get { return mFont; }
		set { if (mFont != value) { mFont = value; mProcessedText = null; mChanged = true; } }
	}

	public override Material material
	{
		get { return mFont != null ? mFont.material : null; }
		set { }
	}

	/// <summary>Maximum width of a line in pixels; 0 = no wrapping.</summary>
	public int lineWidth
	{
		get { return mMaxLineWidth; }
		set { if (mMaxLineWidth != value) { mMaxLineWidth = value; mProcessedText = null; mChanged = true; } }
	}

	public bool multiLine
	{
		get { return mMaxLineCount != 1; }
		set { if ((mMaxLineCount != 1) != value) { mMaxLineCount = value ? 0 : 1; mProcessedText = null; mChanged = true; } }
	}

	/// <summary>Whether [RRGGBB] ... [-] colour tags are read as colours rather than printed.</summary>
	public bool supportEncoding
	{
		get { return mEncoding; }
		set { if (mEncoding != value) { mEncoding = value; mProcessedText = null; mChanged = true; } }
	}

	public bool password
	{
		get { return mPassword; }
		set { if (mPassword != value) { mPassword = value; mProcessedText = null; mChanged = true; } }
	}

	/// <summary>Extra pixels between characters.</summary>
	public float characterSpacing
	{
		get { return mCharacterSpacing; }
		set { if (mCharacterSpacing != value) { mCharacterSpacing = value; mProcessedText = null; mChanged = true; } }
	}

	/// <summary>Extra pixels between lines.</summary>
	public float lineSpacing
	{
		get { return mLineSpacing; }
		set { if (mLineSpacing != value) { mLineSpacing = value; mProcessedText = null; mChanged = true; } }
	}

	/// <summary>Printed size in font sizes: x = widest line, y = number of lines.</summary>
	public override Vector2 relativeSize
	{
		get
		{
			if (mProcessedText == null)
				Process();
			return mSize;
		}
	}

	float FontSize
	{
		get
		{
			float size = transform.localScale.x;
			if (size == 0f && mFont != null) size = mFont.size;
			return size == 0f ? 1f : size;
		}
	}

	float CharWidth(char c)
	{
		return GlyphWidth + mCharacterSpacing / FontSize;
	}

	/// <summary>Width of a piece of text in font sizes, colour tags left out when encoding is on.</summary>
	float Measure(string s)
	{
		if (mEncoding)
			s = NGUITools.StripSymbols(s);
		float w = 0f;
		foreach (char c in s)
			w += CharWidth(c);
		return w;
	}

	void Process()
	{
		string source = mText ?? "";
		if (mPassword)
			source = new string('*', source.Length);
		float limit = mMaxLineWidth > 0 ? mMaxLineWidth / FontSize : float.MaxValue;
		var lines = new List<string>();
		string[] paragraphs = multiLine ? source.Split('\n') : new[] { source.Replace("\n", " ") };
		foreach (string paragraph in paragraphs)
		{
			string line = "";
			foreach (string word in paragraph.Split(' '))
			{
				string candidate = line.Length == 0 ? word : line + " " + word;
				if (line.Length > 0 && Measure(candidate) > limit)
				{
					lines.Add(line);
					line = word;
				}
				else
				{
					line = candidate;
				}
				// A single word longer than the line is broken by characters.
				while (Measure(line) > limit && line.Length > 1)
				{
					int cut = line.Length - 1;
					while (cut > 1 && Measure(line.Substring(0, cut)) > limit)
						cut--;
					lines.Add(line.Substring(0, cut));
					line = line.Substring(cut);
				}
			}
			lines.Add(line);
		}
		if (mMaxLineCount > 0 && lines.Count > mMaxLineCount)
			lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);

		var sb = new StringBuilder();
		float width = 0f;
		for (int i = 0; i < lines.Count; i++)
		{
			if (i > 0) sb.Append('\n');
			sb.Append(lines[i]);
			width = Mathf.Max(width, Measure(lines[i]));
		}
		mProcessedText = sb.ToString();
		float lineHeight = 1f + mLineSpacing / FontSize;
		mSize = new Vector2(width, source.Length == 0 ? 0f : lines.Count * lineHeight - mLineSpacing / FontSize);
	}

	public override void MarkAsChanged()
	{
		mProcessedText = null;
		base.MarkAsChanged();
	}

	/// <summary>Sets the scale to the font's size, as a crisp label has.</summary>
	public override void MakePixelPerfect()
	{
		if (mFont != null && mFont.size > 0)
		{
			Vector3 scale = transform.localScale;
			scale.x = mFont.size;
			scale.y = mFont.size;
			scale.z = 1f;
			transform.localScale = scale;
			mProcessedText = null;
		}
		base.MakePixelPerfect();
	}
}
