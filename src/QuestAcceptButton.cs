/*
 * Keeps a quest and, 0.1 s after a click, loads it through QuestMasterGUI, hiding the Android
 * progress dialog after loading and whenever the app loses focus.
 */
using UnityEngine;

public class QuestAcceptButton : MonoBehaviour
{
	private DatabaseQuest m_Quest;

	public void InitAcceptButton( DatabaseQuest a_Quest )
	{
		m_Quest = a_Quest;
	}

	private void OnClick()
	{
		// Invoke finds the method by its name string, so renaming DoOnClick breaks the delayed
		// call.
		Invoke( "DoOnClick", 0.1f );
	}

	private void OnApplicationFocus( bool focus )
	{
		if( !focus )
		{
			EtceteraAndroid.hideProgressDialog();
		}
	}

	private void DoOnClick()
	{
		QuestMasterGUI.LoadNewQuests( m_Quest, 0, 0 );
		EtceteraAndroid.hideProgressDialog();
	}
}
