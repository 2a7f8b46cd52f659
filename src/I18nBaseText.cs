/*
 * Base component for localised text. It listens to the manager's reload event for its whole
 * lifetime and loads keys for the current language each time it is enabled. The actual text
 * handling is left to subclasses through empty virtual methods.
 */
using UnityEngine;

public class I18nBaseText : MonoBehaviour 
{
	protected Vector3 m_OriginalPosition;

	protected I18nLanguage SelectedLanguage
	{
		get
		{
			return I18nManager.StaticLanguage;
		}
	}

	void Awake()
	{
		// Removed again in OnDestroy so the static event does not keep calling a destroyed
		// component.
		I18nManager.ReloadStrings += ReloadStringNewLanguage;
		// Captured once in Awake; later moves do not change it.
		m_OriginalPosition = transform.localPosition;
	}
	
	void OnDestroy()
	{
		I18nManager.ReloadStrings -= ReloadStringNewLanguage;
	}

	void OnEnable() 
	{
		I18nManager.LoadKeysAndTagsForLanguage(SelectedLanguage, false, false);
		InitialiseI18nText();
	}

	protected virtual void InitialiseI18nText()
	{
	}

	void Start()
	{
		UpdateText();
	}

	protected virtual void ReloadStringNewLanguage()
	{
	}

	public virtual void UpdateText()
	{
	}

	public virtual void UpdateTextPosition()
	{
	}

	public virtual void SetText(string text)
	{
	}

	public virtual void SetCharacterSize(float characterSize)
	{
	}
	
	public virtual void SetCharacterSpacing(float characterSpacing)
	{
	}
	
	public virtual void SetLineSpacing(float lineSpacing)
	{
	}

	public virtual string GetText()
	{
		// Base getters return null or -1 to mean that no subclass has supplied a value.
		return null; 
	}

	public virtual float GetCharacterSize()
	{
		return -1;
	}
	
	public virtual float GetCharacterSpacing()
	{
		return -1;
	}
	
	public virtual float GetLineSpacing()
	{
		return -1;
	}

	public virtual void UpdateTextMesh()
	{
	}
}
