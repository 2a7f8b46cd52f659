using UnityEngine;

/// <summary>
/// Persistent singleton that chooses the start-up language and loads its keys once.
/// </summary>
public class I18nMonoBehaviour : MonoBehaviour 
{
	public static I18nMonoBehaviour m_Instance = null;

	public I18nLanguage m_Language = new I18nLanguage("English", "en_US");
	
	void Awake ()
	{
		//if we don't have an [_instance] set yet
		if (m_Instance == null || m_Instance == this)
		{
			//We do not to destroy the script instance between Scenes
			DontDestroyOnLoad(gameObject);
			//Then we set the instance
			m_Instance = this;

			// A saved choice overrides the Inspector default, so a player's language survives
			// restarts.
			if (!I18nManager.HasLanguageSavedToPlayerPrefs)
			{
				I18nManager.StaticLanguage = m_Language;
			}
			else
			{
				m_Language = I18nManager.StaticLanguage;
			}
		}
		else
		{
			//Otherwise, if we do, kill this instance
			Debug.LogError("I18nManager Instance Already exists on ["+m_Instance+"]. Destroying myself!", m_Instance);
			Destroy(this.gameObject);
			// Returning here stops a duplicate from reloading keys while it is being destroyed.
			return;
		}

		I18nManager.LoadKeysAndTagsForLanguage(m_Language, true, true);
	}
	
	void Start ()
	{
		
	}
}
