// Stand-in for the Unity engine (UnityEngine.TouchScreenKeyboard): this machine has no on-screen keyboard,
// so isSupported is false; an opened keyboard only keeps its text.
namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7,
		NintendoNetworkAccount = 8
	}

	public class TouchScreenKeyboard
	{
		public static bool isSupported { get { return false; } }

		public static bool visible { get { return false; } }

		public string text { get; set; }

		public bool active { get; set; }

		public bool done { get { return false; } }

		private TouchScreenKeyboard(string text)
		{
			this.text = text;
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			return new TouchScreenKeyboard(text);
		}
	}
}
