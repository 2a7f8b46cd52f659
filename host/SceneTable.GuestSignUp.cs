// The scene table's offer to a guest to sign up (RegisterGuestAccountPopup), in every scene whose
// code opens it: the main menu, the town (the quest board's multiplayer choices and paid quests,
// the chat and friends buttons), the levels with the settings panel (its chat checkbox) and the
// multiplayer levels' chat.
public static partial class SceneTable
{
	// The offer, hidden by its own start: its message (the label's own text, the main menu's
	// sentence, unless its opener gives one), "sign up" (the main menu's registration, unless its
	// opener asks otherwise) or "not now".
	static SceneObject[] RegisterGuestAccount()
	{
		const string p = "UI Root/RegisterGuestAccountPopup";
		return new[]
		{
			O(p, "RegisterGuestAccountPopup").S("RegisterGuestAccountPopup.m_Root=@" + p + "/Root",
				"RegisterGuestAccountPopup.m_CallToAction_Root=@" + p + "/Root/CallToAction",
				"RegisterGuestAccountPopup.m_CallToAction_MessageText=@" + p + "/Root/CallToAction/Message"),
			O(p + "/Root"), O(p + "/Root/CallToAction"),
			O(p + "/Root/CallToAction/Message", "UILabel").S("UILabel.text=You need to sign up for an account to access online features. To play and chat with friends, and play new game modes, tap Sign Up now!"),
			Button(p + "/Root/CallToAction/RegisterNowButton", p, "CallToAction_RegisterNowPressed"),
			Button(p + "/Root/CallToAction/NotNowButton", p, "CallToAction_RegisterLaterPressed"),
		};
	}
}
