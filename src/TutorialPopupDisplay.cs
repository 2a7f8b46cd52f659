/*
 * Runs a looping help carousel of fixed messages, each with a sprite and an optional background
 * sprite taken from atlases looked up by name. Start builds the message list and, if the saved
 * help flag is on, shows the current page while blocking the player's movement, attacks and
 * skills. Closing restores those controls and saves the tutorial state. Next and Close both
 * advance the index with wrap-around, so reopening continues from the following page. The
 * do-not-show button flips the same flag that Start checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Immutable data for one page. The float scale becomes a uniform Vector3 that is applied to both
/// sprites.
/// </summary>
public class TutorialMessage
{
	public TutorialMessage( string a_Message_, string a_Sprite_, UIAtlas a_SpriteAtlas_, string a_SpriteBg_ = "", UIAtlas a_SpriteBg_Atlas_ = null, float a_fScale = 1.0f)
	{
		m_Message = a_Message_;
		m_Sprite = a_Sprite_;
		m_SpriteAtlas = a_SpriteAtlas_;
		m_SpriteBg = a_SpriteBg_;
		m_SpriteBgAtlas = a_SpriteBg_Atlas_;
		m_Scale = new Vector3( a_fScale, a_fScale, a_fScale );
	}

	public string m_Message { get; private set; }
	public string m_Sprite { get; private set; }
	public UIAtlas m_SpriteAtlas { get; private set; }

	public string m_SpriteBg { get; private set; }
	public UIAtlas m_SpriteBgAtlas { get; private set; }

	public Vector3 m_Scale { get; private set; }
};

public class TutorialPopupDisplay : MonoBehaviour
{
	public UILabel tutorialMessages;

	public UIButton btn_EnableMessages;
	public UIButton btn_DisableMessages;

	public UISprite tutorialSprite;
	public UISprite tutorialSpriteBackground;

	public GameObject tutorial_contents;

	public UIAtlas[] AtlasList;

	/// <summary>
	/// Atlases keyed by asset name, built from AtlasList by InitAtlasMap.
	/// </summary>
	protected Dictionary< string, UIAtlas > ms_mapAtlases;

	/// <summary>
	/// Index into tutorialList, kept in 0..Count-1 by the wrap in the next and close handlers.
	/// </summary>
	private int m_currentTutorialID;

	private List<TutorialMessage> tutorialList;
	private bool m_messagesEnabled = true;

	public event System.Action OnNextButtonClicked;
	public event System.Action OnCloseButtonClicked;
	public event System.Action OnDoNotShowButtonClicked;
	public event System.Action OnHelpButtonClicked;

	/// <summary>
	/// Skips null entries and keeps the first atlas for a repeated name; calling it again only adds
	/// names not yet present.
	/// </summary>
	public void InitAtlasMap()
	{
		if( null == ms_mapAtlases )
		{
			ms_mapAtlases = new Dictionary< string, UIAtlas >();
		}
		for(int i = 0; i < AtlasList.Length; i++ )
		{
			if( AtlasList[i] == null )
			{
				continue;
			}
			if( ms_mapAtlases.ContainsKey( AtlasList[i].name ) )
			{
				continue;
			}
			ms_mapAtlases[ AtlasList[i].name ] = AtlasList[i];
		}
	}

	/// <summary>
	/// Builds the map if needed, and returns null for an empty or unknown name, so a missing atlas
	/// leaves a message's atlas null instead of throwing here.
	/// </summary>
	private UIAtlas GetSpriteAtlas( string a_strName )
	{
		if( null == ms_mapAtlases )
		{
			InitAtlasMap();
		}
		if( string.IsNullOrEmpty( a_strName ) )
		{
			return null;
		}
		if( !ms_mapAtlases.ContainsKey( a_strName ) )
		{
			return null;
		}
		return ms_mapAtlases[ a_strName ];
	}
	
	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		InitAtlasMap();

		tutorialList = new List<TutorialMessage>();
		UIAtlas QuickNaVAtlas = GetSpriteAtlas( "QuickNavAtlas" );
		UIAtlas HelpAtlas = GetSpriteAtlas( "pvp3_help_atlas" );
		
		tutorialList.Add( new TutorialMessage( "Destroy the enemy [BCF5A9]headquarters[-] to win!" , "pvp3_baseBad" , HelpAtlas, "pvp3_Frame_Round", HelpAtlas, 0.8f ) );
		tutorialList.Add( new TutorialMessage( "Follow your troops and destroy enemy powers during your [BCF5A9]Attack Phase[-]." , "pvp3_attack" , HelpAtlas, "pvp3_Frame_Round", HelpAtlas, 0.8f ) );
		tutorialList.Add( new TutorialMessage( "Defeat enemy troops during your [BCF5A9]Defend Phase[-]." , "pvp3_defend" , HelpAtlas, "pvp3_Frame_Round", HelpAtlas, 0.8f ) );
		tutorialList.Add( new TutorialMessage( "Collect [BCF5A9]Power Ups[-] to temporarily boost your hero’s abilities!" , "pvp3_powerAttack" , HelpAtlas, "pvp3_Frame_Round", HelpAtlas, 0.8f ) );

		m_currentTutorialID = 0;

		// When help is off, no page is shown and only the room manager's tutorial flag is cleared.
		if( PersistentPlayerData.m_PlayerData.m_TutorialData.m_MP2HelpActive == true )
		{
			ShowTutorial();
		}
		else
		{
			MultiplayerRoomManager_Base.Instance.m_IsTutorialScreenActive = false;
		}
	}

	/// <summary>
	/// Fills the current page before showing it. InterruptCurrentActions runs before the four input
	/// flags are turned off, and OnCloseButtonClick later sets all four back to true.
	/// </summary>
	private void ShowTutorial()
	{
		Debug.Log( PersistentPlayerData.m_PlayerData.m_TutorialData.m_MP2HelpActive );
		updateTutorialMessage();
		PlayerCombatant.m_Instance.InterruptCurrentActions();
		
		PlayerCombatant.m_Instance.m_CanMoveWithMouse = false;
		PlayerCombatant.m_Instance.m_CanDoMeleeAttack = false;
		PlayerCombatant.m_Instance.m_CanDoRangedAttack = false;
		PlayerCombatant.m_Instance.m_CanDoSkill = false;

		UpdateDoNotShowView();
		
		tutorial_contents.SetActive(true);

		// This flag is set on AnD_RoomManager, while Start and the close handler clear it on
		// MultiplayerRoomManager_Base.
		AnD_RoomManager.Instance.m_IsTutorialScreenActive = true;
	}

	private void OnNextButtonClick()
	{
		if( OnNextButtonClicked != null )
		{
			OnNextButtonClicked();
		}

		// Wraps to the first page: with four messages, index 3 becomes 4 and is reset to 0.
		m_currentTutorialID++;
		if( m_currentTutorialID == tutorialList.Count )
			m_currentTutorialID = 0;

		updateTutorialMessage();
	}

	private void updateTutorialMessage()
	{
		// Needs Start to have filled tutorialList, since indexing a null or empty list throws.
		TutorialMessage message = tutorialList[m_currentTutorialID];
		tutorialMessages.text = message.m_Message;

		// update the image
		tutorialSprite.spriteName = message.m_Sprite;
		tutorialSprite.atlas = message.m_SpriteAtlas;
		tutorialSprite.gameObject.transform.localScale = message.m_Scale;
		tutorialSprite.MakePixelPerfect();
		tutorialSprite.enabled = true;
		// update the BG -- this is optional -- the background sprite name can be empty to not display anything.
		if( !String.IsNullOrEmpty( message.m_SpriteBg ) )
		{
			tutorialSpriteBackground.spriteName = message.m_SpriteBg;
			tutorialSpriteBackground.atlas = message.m_SpriteBgAtlas;
			// The background takes the same scale as the main sprite.
			tutorialSpriteBackground.gameObject.transform.localScale = message.m_Scale;
			tutorialSpriteBackground.MakePixelPerfect();
			tutorialSpriteBackground.enabled = true;
		}
		else
		{
			tutorialSpriteBackground.enabled = false;
		}
	}
	
	private void OnCloseButtonClick()
	{
		// Every step runs inside a try whose catch discards any exception, so a throw from a
		// subscriber or a missing instance skips the remaining steps with no error reported.
		try
		{

		if( OnCloseButtonClicked != null )
		{
			OnCloseButtonClicked();
		}
		
		// Advances the page so the next ShowTutorial opens on the following message, wrapping at
		// the end.
		m_currentTutorialID++;
	  
		if(m_currentTutorialID >= tutorialList.Count){m_currentTutorialID = 0;};
		tutorial_contents.SetActive(false);

		PlayerCombatant.m_Instance.InterruptCurrentActions();

		PlayerCombatant.m_Instance.m_CanMoveWithMouse = true;
		PlayerCombatant.m_Instance.m_CanDoMeleeAttack = true;
		PlayerCombatant.m_Instance.m_CanDoRangedAttack = true;
		PlayerCombatant.m_Instance.m_CanDoSkill = true;

		PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer( false );
		MultiplayerRoomManager_Base.Instance.m_IsTutorialScreenActive = false;

		}
		catch
		{
		}
	}

	private void OnDoNotShowButtonClick()
	{
		if( OnDoNotShowButtonClicked != null )
		{
			OnDoNotShowButtonClicked();
		}

		// The flag is flipped before the view is refreshed, so the buttons match the new value.
		ToggleDoNotShow();

		UpdateDoNotShowView();
	}

	/// <summary>
	/// While help is active the disable button is shown, otherwise the enable button, so exactly
	/// one of them is visible.
	/// </summary>
	private void UpdateDoNotShowView()
	{
		if( PersistentPlayerData.m_PlayerData.m_TutorialData.m_MP2HelpActive == true )
		{
			btn_DisableMessages.gameObject.SetActive( true );
			btn_EnableMessages.gameObject.SetActive( false );
		}
		else
		{
			btn_EnableMessages.gameObject.SetActive( true );
			btn_DisableMessages.gameObject.SetActive( false );
		}
	}

	private void ToggleDoNotShow()
	{
		if( PersistentPlayerData.m_PlayerData.m_TutorialData.m_MP2HelpActive == true )
		{
			PersistentPlayerData.m_PlayerData.m_TutorialData.m_MP2HelpActive = false;
		}
		else
		{
			PersistentPlayerData.m_PlayerData.m_TutorialData.m_MP2HelpActive = true;
		}
	}

	/// <summary>
	/// Shows the tutorial again at the current index, without going back to the first page.
	/// </summary>
	private void OnHelpButtonClick()
	{
		if( OnHelpButtonClicked != null )
		{
			OnHelpButtonClicked();
		}

		ShowTutorial();
	}
}
