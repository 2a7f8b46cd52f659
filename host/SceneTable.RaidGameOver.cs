// Scene-table data: the raid's game-over screen's buttons, to play the raid again (the host starts it
// anew once every hero has asked) and to leave it for the town.
public static partial class SceneTable
{
	static SceneObject[] RaidGameOver()
	{
		const string screen = "UI Root/GameOver";
		return new[]
		{
			O(screen).S("MultiplayerGameOverScreen.m_PlayAgainButton=@" + screen + "/PlayAgainButton"),
			Button(screen + "/PlayAgainButton", screen, "PlayAgain"),
			Button(screen + "/ExitButton", screen, "ExitMultiplayerLevel"),
		};
	}
}
