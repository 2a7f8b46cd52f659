/*
 * Loads the runner scene for a mini-game, publishing itself through the static m_Instance until
 * completion clears it and returns to the pet lair scene.
 */
using UnityEngine;

public class RunnerGameLoader : MiniGameLoader
{
	public static RunnerGameLoader m_Instance = null;
	
    protected override void	LoadIntoMiniGame(MiniGameDifficulty a_Difficulty)
	{
        m_Instance = this;
		JALVIBEXApplication.LoadLevelThroughBlank("SARunnerGame");
	}
	
	protected override void	MiniGameCompleteCalled()
	{	
		m_Instance = null;
		JALVIBEXApplication.LoadLevelThroughBlank("scPetLair");
	}
}
