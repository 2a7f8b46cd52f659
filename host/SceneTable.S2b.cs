// The scene table's data for what a fight shows over its fighters: the popup texts (a condition given, as the
// charge's "Stunned!", the damage and the gains) that PopupTextManager shows where the code asks.
public static partial class SceneTable
{
	// The popup texts' manager of a level where the hero fights: it keeps a ring of copies of its popup (a label that
	// PopupText shows at a point of the world, moves and hides again).
	static SceneObject[] PopupTexts()
	{
		return new[] { O("PopupTextManager", "PopupTextManager") };
	}

	// The popup PopupTextManager copies: its label.
	static SceneObject[] PopupTextPrefab()
	{
		return new[] { O("", "PopupText", "UILabel").S("PopupText.m_UILabel=@") };
	}
}
