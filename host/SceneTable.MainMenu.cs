// The scene table's main menu parts (scMainMenu): the age gate in front of registration, the
// registration's name wheel buttons, the newsletter, the forgotten password, the book code, the
// version check and the book advert.
using System.Linq;

public static partial class SceneTable
{
	const string Menu = "UI Root/MainMenu";

	static SceneObject[] MainMenu()
	{
		return new[] { AgeChecker(), RegistrationWheels(), Newsletter(), ForgotPassword(), CodeEntry(), VersionCheck(), BookAdvert() }.SelectMany(p => p).ToArray();
	}

	// A wheel of names: a panel dragged up and down, clipped to a few labels, whose grid centres the
	// one in the middle of the view (MoveName steps it by the grid's cell height).
	static SceneObject[] Wheel(string path)
	{
		return new[]
		{
			O(path, "UIPanel", "UIDraggablePanel").S("UIPanel.clipping=SoftClip", "UIPanel.clipRange=0,0,200,120"),
			O(path + "/Grid", "UIGrid", "UICenterOnChild").S("UIGrid.arrangement=Vertical", "UIGrid.cellHeight=40"),
		};
	}

	// The age gate (MMAgeChecker), shown by the log-in screen's register press: the month, day and
	// year wheels (the years and days are made by the code, the months are the scene's), Continue;
	// under age, its second screen with Return.
	static SceneObject[] AgeChecker()
	{
		string a = Menu + "/AgeChecker", s = a + "/Screen1";
		string[] months = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
		return Scene(
			O(Menu + "/LogInScreen").S("MMLogInScreen.m_AgeChecker=@" + a),
			O(a, "MMAgeChecker").Off().S("MMAgeChecker.m_Screen1=@" + s, "MMAgeChecker.m_Screen2=@" + a + "/Screen2",
				"MMAgeChecker.m_MonthDraggable=@" + s + "/Month", "MMAgeChecker.m_MonthGrid=@" + s + "/Month/Grid", "MMAgeChecker.m_MonthCentre=@" + s + "/Month/Grid",
				"MMAgeChecker.m_DayDraggable=@" + s + "/Day", "MMAgeChecker.m_DayGrid=@" + s + "/Day/Grid", "MMAgeChecker.m_DayCentre=@" + s + "/Day/Grid",
				"MMAgeChecker.m_DayScrollBar=@" + s + "/DayScrollBar",
				"MMAgeChecker.m_YearDraggable=@" + s + "/Year", "MMAgeChecker.m_YearGrid=@" + s + "/Year/Grid", "MMAgeChecker.m_YearCentre=@" + s + "/Year/Grid"),
			O(s), Wheel(s + "/Month"), Wheel(s + "/Day"), Wheel(s + "/Year"), O(s + "/DayScrollBar", "UIScrollBar"),
			months.Select(m => O(s + "/Month/Grid/" + m, "UILabel").S("UILabel.text=" + m)).ToArray(),
			Button(s + "/MonthUpButton", a, "FirstNameUp"), Button(s + "/MonthDownButton", a, "FirstNameDown"),
			Button(s + "/DayUpButton", a, "MidNameUp"), Button(s + "/DayDownButton", a, "MidNameDown"),
			Button(s + "/YearUpButton", a, "LastNameUp"), Button(s + "/YearDownButton", a, "LastNameDown"),
			Button(s + "/ContinueButton", a, "ContinuePressed"),
			O(a + "/Screen2").Off(),
			Button(a + "/Screen2/ReturnButton", a, "NotOldEnoughReturn"));
	}

	// The registration's username wheels, each turned a word up or down.
	static SceneObject[] RegistrationWheels()
	{
		string r = Menu + "/RegistrationScreen", w = r + "/NameWheels/";
		return new[]
		{
			Wheel(w + "CategoryPanel")[0], Wheel(w + "WordPanel")[0],
			Button(w + "CategoryUpButton", r, "CategoryUp"), Button(w + "CategoryDownButton", r, "CategoryDown"),
			Button(w + "WordUpButton", r, "WordUp"), Button(w + "WordDownButton", r, "WordDown"),
		};
	}

	// The newsletter prompt (shown after a later log-in): the player's and the parent's e-mail, Done;
	// subscribed, the medal slides in (MedalGUI, on the menu).
	static SceneObject[] Newsletter()
	{
		string n = Menu + "/NewsletterWindow", m = "UI Root/MedalGUI";
		return new[]
		{
			O(Menu + "/RegistrationScreen").S("MMRegistrationScreen.m_NewsletterWindow=@" + n),
			O(n, "NewsletterSubscribe").Off().S("NewsletterSubscribe.m_YourEmail=@" + n + "/YourEmailInput",
				"NewsletterSubscribe.m_ParentsEmail=@" + n + "/ParentsEmailInput", "NewsletterSubscribe.m_ErrorMessage=@" + n + "/ErrorMessage",
				"NewsletterSubscribe.m_MedalGUI=@" + m),
			O(n + "/YourEmailInput", "UIInput"), O(n + "/ParentsEmailInput", "UIInput"), O(n + "/ErrorMessage", "UILabel"),
			Button(n + "/DoneButton", n, "DonePressed"),
			O(m, "MedalGUI").S("MedalGUI.m_MovementTransform=@" + m + "/Panel", "MedalGUI.m_NameLabel=@" + m + "/Panel/Name",
				"MedalGUI.m_MedalTexture=@" + m + "/Panel/Medal"),
			O(m + "/Panel"), O(m + "/Panel/Name", "UILabel"), O(m + "/Panel/Medal", "UITexture"),
		};
	}

	// The forgotten password (the log-in screen's Forgot): the name and e-mail asked, the account's
	// secret question, or the success message; each with its button, and Close. The log-in screen's
	// books part, which it hides and puts back, is not shown on the menu.
	static SceneObject[] ForgotPassword()
	{
		string f = Menu + "/ForgotPasswordScreen", books = Menu + "/LogInScreen/m_AddBooksParent";
		return new[]
		{
			O(books).Off(), O(Menu + "/LogInScreen").S("MMLogInScreen.m_AddBooksParent=@" + books),
			O(f).S("MMForgotPasswordScreen.m_AddBooksParent=@" + books, "MMForgotPasswordScreen.m_ErrorLabel=@" + f + "/ErrorLabel",
				"MMForgotPasswordScreen.m_StandardForgotPasswordParent=@" + f + "/Standard", "MMForgotPasswordScreen.m_UsernameInput=@" + f + "/Standard/UsernameInput",
				"MMForgotPasswordScreen.m_EmailInput=@" + f + "/Standard/EmailInput",
				"MMForgotPasswordScreen.m_SecretQuestionParent=@" + f + "/SecretQuestion", "MMForgotPasswordScreen.m_QuestionLabel=@" + f + "/SecretQuestion/Question",
				"MMForgotPasswordScreen.m_AnswerInput=@" + f + "/SecretQuestion/AnswerInput",
				"MMForgotPasswordScreen.m_SuccessParent=@" + f + "/Success", "MMForgotPasswordScreen.m_SuccessLabel=@" + f + "/Success/Message"),
			O(f + "/ErrorLabel", "UILabel"),
			O(f + "/Standard"), O(f + "/Standard/UsernameInput", "UIInput"), O(f + "/Standard/EmailInput", "UIInput"),
			Button(f + "/Standard/SubmitButton", f, "SubmitPressed"),
			O(f + "/SecretQuestion").Off(), O(f + "/SecretQuestion/Question", "UILabel"), O(f + "/SecretQuestion/AnswerInput", "UIInput"),
			Button(f + "/SecretQuestion/AnswerSubmitButton", f, "SecretQuestionSubmitPressed"),
			O(f + "/Success").Off(), O(f + "/Success/Message", "UILabel"), Button(f + "/Success/SuccessOkayButton", f, "SucessSubmitPressed"),
			Button(f + "/ForgotCloseButton", f, "ClosePressed"),
		};
	}

	// A book's code (the main page's "Add Book or Code", which shows the panel): the code, the two
	// words from the book the server may ask for, the rewards, the wait; each with its button.
	static SceneObject[] CodeEntry()
	{
		string c = Menu + "/CodeEntryPanel";
		return new[]
		{
			Opener(Menu + "/InitialScreen/AddBookOrCodeButton", c),
			O(c).S("MMCodeEntryPanel.m_CodeEntryParent=@" + c + "/CodeEntry", "MMCodeEntryPanel.m_CodeEntry=@" + c + "/CodeEntry/CodeInput",
				"MMCodeEntryPanel.m_CodeEntryErrorLabel=@" + c + "/CodeEntry/CodeErrorLabel",
				"MMCodeEntryPanel.m_MultiWordEntryParent=@" + c + "/MultiWord", "MMCodeEntryPanel.m_Word1Input=@" + c + "/MultiWord/Word1Input",
				"MMCodeEntryPanel.m_Word2Input=@" + c + "/MultiWord/Word2Input", "MMCodeEntryPanel.m_Word1Label=@" + c + "/MultiWord/Word1",
				"MMCodeEntryPanel.m_Word2Label=@" + c + "/MultiWord/Word2", "MMCodeEntryPanel.m_DescriptionLabel=@" + c + "/MultiWord/Description",
				"MMCodeEntryPanel.m_ErrorLabel=@" + c + "/MultiWord/WordsErrorLabel",
				"MMCodeEntryPanel.m_SuccessParent=@" + c + "/Success", "MMCodeEntryPanel.m_RewardHeadingLabel=@" + c + "/Success/Heading",
				"MMCodeEntryPanel.m_LoadingParent=@" + c + "/Loading", "MMCodeEntryPanel.m_LoadingTitle=@" + c + "/Loading/Title",
				"MMCodeEntryPanel.m_LoadingBody=@" + c + "/Loading/Body"),
			O(c + "/CodeEntry"), O(c + "/CodeEntry/CodeInput", "UIInput"), O(c + "/CodeEntry/CodeErrorLabel", "UILabel"),
			Button(c + "/CodeEntry/EnterCodeButton", c, "CodeEntryEnterPressed"),
			O(c + "/MultiWord").Off(), O(c + "/MultiWord/Word1", "UILabel"), O(c + "/MultiWord/Word1Input", "UIInput"),
			O(c + "/MultiWord/Word2", "UILabel"), O(c + "/MultiWord/Word2Input", "UIInput"), O(c + "/MultiWord/Description", "UILabel"),
			O(c + "/MultiWord/WordsErrorLabel", "UILabel"), Button(c + "/MultiWord/SubmitWordsButton", c, "MultiWordSubmitPressed"),
			O(c + "/Success").Off(), O(c + "/Success/Heading", "UILabel"), Button(c + "/Success/SuccessPlayButton", c, "SuccessPlayPressed"),
			O(c + "/Loading").Off(), O(c + "/Loading/Title", "UILabel"), O(c + "/Loading/Body", "UILabel"),
			Button(c + "/CodeCloseButton", c, "Close"),
		};
	}

	// The version check, shown as the menu opens: a popup in front of the menu (its collider takes the
	// clicks meant for what is behind it) with its waiting content, or the out-of-date message.
	static SceneObject[] VersionCheck()
	{
		string v = Menu + "/VersionCheckPopup";
		return new[]
		{
			O(Menu).S("MainMenuManager.m_VersionCheckPopup=@" + v, "MainMenuManager.m_VersionCheckDefaultContent=@" + v + "/DefaultContent",
				"MainMenuManager.m_VersionCheckMessage=@" + v + "/Message"),
			O(v, "BoxCollider").L("NGUI").Off().S("Transform.localPosition=0,0,-1", "BoxCollider.size=4000,4000,1"),
			O(v + "/DefaultContent"), O(v + "/Message", "UILabel").Off(),
		};
	}

	// The book advert (shown on a later start before the second book's date): its picture, Visit
	// (the book's store page, through AboutTheBooks) and Close.
	static SceneObject[] BookAdvert()
	{
		string b = Menu + "/Book1PopupAd";
		return new[]
		{
			O(Menu).S("MainMenuManager.m_Book1PopupAd=@" + b),
			O(b, "AboutTheBooks", "AdPopupHandler").Off().S("AdPopupHandler.m_Texture=@" + b + "/Texture"), O(b + "/Texture", "UITexture"),
			Button(b + "/VisitButton", b, "VisitPressed"), Button(b + "/AdCloseButton", b, "Close"),
		};
	}
}
