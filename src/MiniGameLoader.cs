/*
 * Base for loading a mini-game and reporting its result to whoever started it; subclasses do the
 * loading in LoadIntoMiniGame and react after completion in MiniGameCompleteCalled.
 */
using UnityEngine;

public class MiniGameLoader
{
	public delegate void OnMiniGameComplete(int a_CoinsGained, int a_BondGained, bool a_GameWon);

    private OnMiniGameComplete m_MiniGameCompleteDelegate = null;
    public void LoadMiniGame(MiniGameDifficulty a_Difficulty, OnMiniGameComplete a_MiniGameCompleteDelegate)
    {
        // Stored before loading so a subclass that finishes immediately still reaches the
        // delegate.
        m_MiniGameCompleteDelegate = a_MiniGameCompleteDelegate;
        LoadIntoMiniGame(a_Difficulty);
    }

    protected virtual void LoadIntoMiniGame(MiniGameDifficulty a_Difficulty) 
    {
    }

    /// <summary>
    /// Forwards the result like MiniGameComplete but skips the MiniGameCompleteCalled hook.
    /// </summary>
    public void MiniGameReplay( int a_CoinsGained, int a_BondGained, bool a_GameWon ) 
    {
        if (m_MiniGameCompleteDelegate != null)
        {
            m_MiniGameCompleteDelegate(a_CoinsGained, a_BondGained, a_GameWon);
        }
        else
        {
            Debug.LogError("MiniGameCompleteDelegate is null!");
        }
    }

    public void MiniGameComplete(int a_CoinsGained, int a_BondGained, bool a_GameWon)
    {
        if (m_MiniGameCompleteDelegate != null)
        {
            m_MiniGameCompleteDelegate(a_CoinsGained, a_BondGained, a_GameWon);
        }
        else
        {
            Debug.LogError("MiniGameCompleteDelegate is null!");
        }

        MiniGameCompleteCalled();
    }

    protected virtual void MiniGameCompleteCalled() {}

}
