// Stand-in for the NGUI 2.x UI plug-in (UIInput): a text field; keeps the typed text and shows it (or the default
// text) on its label, and submits it to eventReceiver/functionName and onSubmit. Nothing is drawn. ClearInput,
// MarkAsSelectedAndOpenKeyboard and RefreshAndUnselectPreviouslySelectedUIInput are this project's additions.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum KeyboardType
	{
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress,
	}

	public delegate char Validator(string currentText, char nextChar);

	public delegate void OnSubmit(string inputString);

	/// <summary>The input submitting right now (during its OnSubmit calls).</summary>
	public static UIInput current;

	public UILabel label;
	public int maxChars;
	public Validator validator;
	public KeyboardType type = KeyboardType.Default;
	public bool isPassword;
	public bool useLabelTextAtStart;
	public Color activeColor = Color.white;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public OnSubmit onSubmit;

	string mText = "";
	string mDefaultText = "";
	Color mDefaultColor = Color.white;
	bool mDoInit = true;
	bool mSelected;

	static UIInput mLastSelected;

	public string text
	{
		get
		{
			Init();
			return mText;
		}
		set
		{
			Init();
			mText = value ?? "";
			if (maxChars > 0 && mText.Length > maxChars)
				mText = mText.Substring(0, maxChars);
			UpdateLabel();
		}
	}

	public bool selected
	{
		get { return mSelected; }
		set
		{
			if (value)
			{
				if (UICamera.selectedObject != gameObject)
					UICamera.selectedObject = gameObject;
				else
					OnSelect(true);
			}
			else if (UICamera.selectedObject == gameObject)
			{
				UICamera.selectedObject = null;
			}
			else
			{
				OnSelect(false);
			}
		}
	}

	void Init()
	{
		if (!mDoInit)
			return;
		mDoInit = false;
		if (label == null)
			label = GetComponentInChildren<UILabel>();
		if (label != null)
		{
			if (useLabelTextAtStart)
				mText = label.text;
			mDefaultText = label.text;
			mDefaultColor = label.color;
			label.supportEncoding = false;
			label.password = isPassword;
		}
	}

	void Awake()
	{
		Init();
	}

	void OnEnable()
	{
		Init();
		UpdateLabel();
	}

	void OnDisable()
	{
		if (mSelected && UICamera.selectedObject == gameObject)
			UICamera.selectedObject = null;
	}

	/// <summary>Sent by the UI camera when the field gains or loses the focus.</summary>
	void OnSelect(bool isSelected)
	{
		Init();
		if (mSelected == isSelected)
			return;
		mSelected = isSelected;
		if (isSelected)
			mLastSelected = this;
		else if (mLastSelected == this)
			mLastSelected = null;
		UpdateLabel();
	}

	/// <summary>Shows the text on the label; an empty field that has not the focus shows the default text.</summary>
	void UpdateLabel()
	{
		if (label == null)
			return;
		if (string.IsNullOrEmpty(mText) && !mSelected)
		{
			label.password = false;
			label.text = mDefaultText;
			label.color = mDefaultColor;
		}
		else
		{
			label.password = isPassword;
			label.text = mText;
			label.color = mSelected ? activeColor : mDefaultColor;
		}
	}

	/// <summary>Adds typed characters as the keyboard would: each passes the validator, up to maxChars.</summary>
	public void Type(string typed)
	{
		Init();
		string result = mText;
		foreach (char c in typed ?? "")
		{
			if (maxChars > 0 && result.Length >= maxChars)
				break;
			char ch = c;
			if (validator != null)
				ch = validator(result, ch);
			if (ch != 0)
				result += ch;
		}
		text = result;
	}

	/// <summary>Enter: tells onSubmit and the event receiver (this object if none) the text.</summary>
	public void Submit()
	{
		Init();
		current = this;
		if (onSubmit != null)
			onSubmit(mText);
		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName))
			receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		current = null;
		selected = false;
	}

	/// <summary>Empties the field, so the label shows the default text again.</summary>
	public void ClearInput()
	{
		text = "";
	}

	/// <summary>Gives the field the focus, which on a device opens the on-screen keyboard.</summary>
	public void MarkAsSelectedAndOpenKeyboard()
	{
		selected = true;
	}

	/// <summary>Takes the focus from the field that last had it and redraws its label.</summary>
	public static void RefreshAndUnselectPreviouslySelectedUIInput()
	{
		UIInput last = mLastSelected;
		if (last == null)
			return;
		last.selected = false;
		last.UpdateLabel();
	}
}
