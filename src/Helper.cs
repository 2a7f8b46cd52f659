/*
 * Static helpers: version comparison, team counts from network player properties, readable scene
 * names and scene checks, HTML tag stripping, hierarchy searches, list and dictionary helpers, and
 * scene loading behind a loading screen. The multiplayer checks cache two flags: the first
 * InMultiplayerScene call subscribes to level-load events and reads the current level, and each
 * later load refreshes the flags. The scene loaders run their coroutines on StaticMono's instance
 * because a static method cannot start a coroutine itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Helper
{
	/// <summary>
	/// Guards the one-time event subscription in InMultiplayerScene.
	/// </summary>
	private static bool m_HasCheckedInMultiplayerScene = false;
	/// <summary>
	/// True while the loaded level is exactly "Multiplayer01"; the next flag is the same for
	/// "Multiplayer03".
	/// </summary>
	private static bool m_InMultiplayerScene1;
	private static bool m_InMultiplayerScene2;
	
	/// <summary>
	/// Compares dot-separated parts as integers, left to right, and the first differing part
	/// decides. A missing part counts as -1 and an unparsable one as 0, since TryParse yields 0 on
	/// failure. Examples: "1.10" against "1.9" gives 10 &gt; 9, so true; "1.2" against "1.2.0"
	/// compares -1 with 0, so false; equal versions fall through to false.
	/// </summary>
	public static bool IsVersionNewer( string a_ThisVersion, string a_OtherVersion )
	{
		string[] _ThisTokens = a_ThisVersion.Split( '.' );
		string[] _OtherTokens = a_OtherVersion.Split( '.' );
		
		int _MaxTokens = Mathf.Max( _ThisTokens.Length, _OtherTokens.Length );
		
		for ( int i = 0; i < _MaxTokens; i++ )
		{
			int _ThisVal = -1;
			int _OtherVal = -1;
			
			if ( _ThisTokens.Length > i )
			{
				int.TryParse( _ThisTokens[i], out _ThisVal );
			}
			
			if ( _OtherTokens.Length > i )
			{
				int.TryParse( _OtherTokens[i], out _OtherVal );
			}
			
			if ( _ThisVal > _OtherVal )
			{
				return true;
			}
			
			if ( _ThisVal < _OtherVal )
			{
				return false;
			}
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Gives -1 for both counts when our own team is unknown or anything throws, and 0 for both
	/// when not in a room.
	/// </summary>
	public static void GetTeamCounts( out int a_NumAllies, out int a_NumEnemies )
	{
		try
		{
			a_NumAllies = 0;
			a_NumEnemies = 0;
			
			// determine who we are
			if ( PhotonNetwork.room != null )
			{
				int _OurTeamNum = -1;
				if ( PhotonNetwork.player != null &&
					PhotonNetwork.player.customProperties.ContainsKey( "tm" ) )
				{
					// Cast straight to int; a stored value of another type throws and lands in the
					// catch, giving -1 counts.
					_OurTeamNum = (int)PhotonNetwork.player.customProperties["tm"];
				}
				
				if ( _OurTeamNum < 0 )
				{
					a_NumAllies = -1;
					a_NumEnemies = -1;
					
					return;
				}
				
				// Every listed player whose "tm" matches ours counts as an ally and any other team
				// as an enemy; players without "tm" are skipped.
				for ( int i = 0; i < PhotonNetwork.playerList.Length; i++ )
				{
					if ( PhotonNetwork.playerList[i] != null &&
						PhotonNetwork.playerList[i].customProperties.ContainsKey( "tm" ) )
					{
						int _CheckedTeamNum = (int)PhotonNetwork.playerList[i].customProperties["tm"];
						
						// determine ally or enemy, then update counts accordingly
						if ( _CheckedTeamNum == _OurTeamNum )
						{
							a_NumAllies = a_NumAllies + 1;
						}
						else
						{
							a_NumEnemies = a_NumEnemies + 1;
						}
					}
				}
			}
		}
		catch
		{
			// default fail
			a_NumAllies = -1;
			a_NumEnemies = -1;
		}
	}
	
	
	/// <summary>
	/// Maps known scene names to display names; any other name comes back as "scene " plus the
	/// name.
	/// </summary>
	public static string GetNiceSceneName( string a_SceneName )
	{
		if ( a_SceneName == "scQuickNavWindow" ||
			a_SceneName == "scGreenCloak_Courtyard" )
		{
			return "Greenhaven";
		}
		else if ( a_SceneName == "scPetLair" )
		{
			return "Your Room";
		}
		else if ( a_SceneName == "SARunnerGame" )
		{
			return "Runner Training";
		}
		else if ( a_SceneName == "scCharacterSelection" )
		{
			return "Hero Selection";
		}
		else if ( a_SceneName == "scCharacterCustomiser" )
		{
			return "Hero Creation";
		}
		else if ( a_SceneName == "scTutorial" )
		{
			return "Tutorial";
		}
		else if ( a_SceneName == "TreasureRoom" )
		{
			return "Treasure Room";
		}
		else if ( a_SceneName == "scGameLevel_Dungeon" )
		{
			// With a main quest active the dungeon is named after the quest's region and level,
			// e.g. "Region: Level".
			if ( QuestManager.m_Instance != null &&
				QuestManager.m_Instance.GetMainQuest() != null )
			{
				return QuestManager.m_Instance.GetMainQuest().GetNiceRegionName() + ": " + QuestManager.m_Instance.GetMainQuest().GetRegionLevelName();
			}
			else
			{
				return "Dungeon";
			}
		}
		else if ( a_SceneName == "scGameLevel_Room" )
		{
			if ( QuestManager.m_Instance != null &&
				QuestManager.m_Instance.GetMainQuest() != null )
			{
				if ( QuestManager.m_Instance.GetMainQuest().GetIsDrinaLevel40Quest() == true )
				{
					return "Greenhaven Courtyard";
				}
				else
				{				
					return QuestManager.m_Instance.GetMainQuest().GetNiceRegionName() + ": " + QuestManager.m_Instance.GetMainQuest().GetRegionLevelName();
				}
			}
			else
			{
				return "Room";
			}
		}
		// NOTE: this could be any multiplayer level
		else if ( a_SceneName == "Multiplayer01" )
		{
			return "Multiplayer";
		}
		else if ( a_SceneName == "scMainMenu" )
		{
			return "Main Menu";
		}
		// NOTE: this could be any Simple Arena level
		else if ( a_SceneName == "Multiplayer03" )
		{
			return "Multiplayer Arena";
		}
		else
		{
			return "scene " + a_SceneName;
		}
	}


	/// <summary>
	/// False outside multiplayer scenes; in one, false only while the matching room manager has not
	/// started.
	/// </summary>
	public static bool IsMultiplayerSceneReady()
	{
		// MULTIPLAYER CASE
		if ( InMultiplayerScene( Helper.MultiplayerSceneType.Any ) == true )
		{
			if ( InMultiplayerScene( Helper.MultiplayerSceneType.Raid ) == true &&
				MultiplayerRoomManager.Instance.m_Started == false )
			{
				return false;
			}
			else if ( InMultiplayerScene( Helper.MultiplayerSceneType.PvP ) == true &&
					MultiplayerRoomManager_Base.Instance.m_Started == false )
			{
				return false;
			}
			else
			{
				// all multiplayer rooms are started!
				return true;
			}
		}
		
		// NON-MULTIPLAYER CASE
		return false;
	}


	public static void UpdateMultiplayerSceneCheck()
	{
		// Recomputes both multiplayer flags from the current level name.
		UpdateLevelBeingLoaded(JALVIBEXApplication.loadedLevelName);
	}
	
	
	/// <summary>
	/// Subscribed once, from InMultiplayerScene, so the flags follow each level load.
	/// </summary>
	static void HandleMonoOnLevelWasLoaded(int a_LevelNum)
	{
		UpdateMultiplayerSceneCheck();
	}
	
	public static void UpdateLevelBeingLoaded( string a_LevelLoaded )
	{
		// Exact, case-sensitive comparisons; any other level clears both flags.
		m_InMultiplayerScene1 = a_LevelLoaded == "Multiplayer01";
		m_InMultiplayerScene2 = a_LevelLoaded == "Multiplayer03";
	}
	
	/// <summary>
	/// Scene number 1 reads the "Multiplayer01" flag, 2 the "Multiplayer03" flag, and any other
	/// number gives true if either is set.
	/// </summary>
	public static bool InMultiplayerScene( int a_SceneNum = 0 )
	{
		if ( m_HasCheckedInMultiplayerScene == false )
		{
			m_HasCheckedInMultiplayerScene = true;
			StaticMonoBehaviourEvents.Instance.MonoOnLevelWasLoaded += HandleMonoOnLevelWasLoaded;
			UpdateMultiplayerSceneCheck();
		}
		
		if ( a_SceneNum == 1 )
		{
			return m_InMultiplayerScene1;
		}
		else if ( a_SceneNum == 2 )
		{
			return m_InMultiplayerScene2;
		}
		// default all scenes
		else
		{
			return m_InMultiplayerScene1 || m_InMultiplayerScene2;
		}

	}
	
	// is this the dungeon aka a quest??
	public static bool InSoloQuestScene()
	{
		return JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon";
	}
	
	public static bool InTreasureRoomScene()
	{
		return JALVIBEXApplication.loadedLevelName == "TreasureRoom";
	}
	

	public static bool InCourtyardScene()
	{
		return JALVIBEXApplication.loadedLevelName == "scGreenCloak_Courtyard";
	}
	
	public static bool InTutorialScene()
	{
		return JALVIBEXApplication.loadedLevelName == "scTutorial";
	}
	
	
	public static bool InCharacterCreatorScene()
	{
		return JALVIBEXApplication.loadedLevelName == "scCharacterCustomiser";
	}

	
	public static bool InCharacterSelectScene()
	{
		return JALVIBEXApplication.loadedLevelName == "scCharacterSelection";
	}
	
	// lair is currently just your room
	public static bool InLairScene()
	{
		return JALVIBEXApplication.loadedLevelName == "scPetLair";
	}
	
	public static bool InRunnerScene()
	{
		return JALVIBEXApplication.loadedLevelName == "SARunnerGame";
	}
	
	/// <summary>
	/// True for the courtyard, dungeon, treasure room, multiplayer, character creator and
	/// selection, lair, runner and tutorial scenes; the main menu and unknown scenes give false.
	/// </summary>
	public static bool InAnyGameplayScreen()
	{
		if ( InCourtyardScene() == true )
		{
			return true;
		}
		else if ( InSoloQuestScene() == true )
		{
			return true;
		}
		else if ( InTreasureRoomScene() == true )
		{
			return true;
		}
		else if ( InMultiplayerScene() == true )
		{
			return true;
		}
		else if ( InCharacterCreatorScene() == true )
		{
			return true;
		}
		else if ( InCharacterSelectScene() == true )
		{
			return true;
		}
		else if ( InLairScene() == true )
		{
			return true;
		}
		else if ( InRunnerScene() == true )
		{
			return true;
		}
		else if ( InTutorialScene() == true )
		{
			return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Since &amp;&amp; binds tighter than ||, this is false only in a LOCAL_ONLY build that is
	/// either outside the editor or in the editor with both web build username and password empty;
	/// every other case gives true.
	/// </summary>
	public static bool IsUsingServer
	{
		get
		{
			if ( jalvibexBuildHelper.HasDefine( "LOCAL_ONLY" ) == true &&
				( string.IsNullOrEmpty( CorePersistent.Instance.m_WebBuildUsername ) &&
				string.IsNullOrEmpty( CorePersistent.Instance.m_WebBuildPassword ) ||
				Application.isEditor == false ) )
			{
				return false;
			}
			
			return true;
		}
	}
	

	/// <summary>
	/// Only a, e, i, o and u count after lowering the case; 'y' and accented letters give false.
	/// </summary>
	public static bool IsVowel( char a_Character )
	{
		// shoudl remove case
		a_Character = char.ToLower( a_Character );
		
		if ( a_Character == 'a' ||
			a_Character == 'e' ||
			a_Character == 'i' ||
			a_Character == 'o' ||
			a_Character == 'u' )
		{
			return true;
		}
		
		return false;
	}
	
	// NOTE: if you have greater than / less than symbols in your string, THIS WILL FAIL...
	public static string StripHTMLTagsFromString( string a_String )
	{
		// Scans left to right, cutting each '<' through the next '>' inclusive; a '<' with no
		// later '>' stays in the text.
		string _StringToReturn = a_String;
		
		for ( int i = 0; i < _StringToReturn.Length; i++ )
		{
			// start tag
			if ( _StringToReturn[i] == '<' )
			{
				// end tag
				for ( int k = i+1; k < _StringToReturn.Length; k++ )
				{
					// if we hit another '<' before reaching a '>', we have a bad match - probably wouldn't be in most situations, but we're a dumb game
					// so set our loop to just before the new '<', then break this inner loop - the outer loop will auto increment, yay!
					if ( _StringToReturn[k] == '<' )
					{
						// Puts i on the character before the new '<' so the loop increment lands
						// on it and it starts the next match; "a<<b>" becomes "a<".
						i = k - 1;
						break;
					}
					else if ( _StringToReturn[k] == '>' )
					{
						Debug.Log( "Removing HTML tag from string. HTML Tag: " + _StringToReturn.Substring( i, (k-i)+1 ) );
						_StringToReturn = _StringToReturn.Remove( i, (k-i)+1 );
						
						// The cut shifts the next character into index i; stepping back makes the
						// increment revisit it, so "a<b><c>d" becomes "ad".
						i -= 1;
						
						break;
					}
				}
			}
		}
		
		return _StringToReturn;
	}
	

	public static string GetSeries2HeroicQuestTagFromQuestNumber( int a_QuestNumber )
	{
		// "D2" pads to at least two digits: 7 gives "Story_Series2_Boss07", 123 gives
		// "Story_Series2_Boss123".
		return "Story_Series2_Boss" + ( a_QuestNumber ).ToString( "D2" );
	}
	

	
	/// <summary>
	/// Checks the node, then each ancestor in turn up to the root; null when none has a T.
	/// </summary>
	public static T GetComponentInHierarchyUp<T>( GameObject node ) where T : Component
	{
		T foundComponent = node.GetComponent<T>();
		
		while (node != null && foundComponent == null)
		{
			if (node.transform.parent != null)
			{
				node = node.transform.parent.gameObject;
				foundComponent = node.GetComponent<T>();
			}
			else
			{
				node = null;
			}
		}
		
		return foundComponent;
	}
	
	
	/// <summary>
	/// Searches only the node and its direct children, taking the first child in order that has a
	/// T; grandchildren are not searched.
	/// </summary>
	public static T GetComponentInHierarchyDown<T>( GameObject node ) where T : Component
	{
		T foundComponent = node.GetComponent<T>();
		
		if (foundComponent == null)
		{
			Transform transform = node.transform;
			
			foreach (Transform _Child in transform)
			{
				if( _Child != null )
				{
					foundComponent = _Child.GetComponent<T>();
					
					if (foundComponent != null)
					{
						break;
					}
				}
			}
		}
		
		return foundComponent;
	}
	
	
	// INCORPORATES RECUSIVE LOOK DOWN THE HIERARCHY FOR ALL COMPONENTS
	public static T[] GetComponentsInHierarchyDown<T>( Transform a_Node ) where T : Component
	{
		List<T> _List = new List<T>();
		
		_GetComponentsInHierarchyDown( a_Node, _List );
		
		return _List.ToArray();
	}
	
	/// <summary>
	/// Depth-first: a node's component is added before its children's, so the array lists parents
	/// ahead of descendants.
	/// </summary>
	private static void _GetComponentsInHierarchyDown<T>( Transform a_Node, List<T> a_List ) where T : Component
	{
		T _Component = a_Node.GetComponent<T>();
		if ( _Component != null )
		{
			a_List.Add( _Component );
		}
		
		foreach (Transform _Transform in a_Node)
		{
			_GetComponentsInHierarchyDown( _Transform, a_List );
		}
	}
	
	
	// set layer recursively
	public static void SetLayerRecursively( Transform t, int layer )
	{
		// Applies the layer to the whole subtree below t.
		t.gameObject.layer = layer;
		foreach (Transform child in t)
		{
			SetLayerRecursively( child, layer );
		}
	}


	// wantedRot = transform.rotation
	// use this to detect check if something is in the player and a monster's field of view
	// if ( Helper.CheckIfInFOV( transform, _Path[_TargetPathIndex].transform, transform.rotation, CurrentFOV ) )
	// {
	public static bool CheckIfInFOV( Transform self, Transform target, Quaternion wantedRot, float fov )
	{
		// The angle to the target is compared with fov in degrees from the facing direction, so
		// fov 60 accepts targets within 60 degrees on either side, a 120-degree cone.
		Quaternion newWantedRot = Quaternion.LookRotation(target.position-self.position);
		
		if ( Quaternion.Angle( wantedRot, newWantedRot ) < fov )
		{
			return true;
		}
		
		return false;
	}
	
	
	public static void DeleteGameSaveFile()
	{
		// we can create a new date format string if you need...
		System.DateTime _Time = System.DateTime.Now;
		// No zero padding. Example: 9:05:07 on 3 Jan gives "Year-1-3_9-5-7". Only '-' and '_'
		// separate the parts.
		string _DateString = _Time.Year + "-" + _Time.Month + "-" + _Time.Day + "_" + _Time.Hour + "-" + _Time.Minute + "-" + _Time.Second;
		
		// The file is moved, not erased, so the old save stays under Backups with the timestamp in
		// its name.
		string _MoveToPath = Application.persistentDataPath + "/Backups/" + "Guest_Save_" + _DateString + ".txt";
		
		EditorStorage.MoveFile( Application.persistentDataPath + "/Guest_Save.txt", _MoveToPath );
		
		Debug.LogError( "Finished deleting your game save file! A copy of the save file was put at [" + _MoveToPath + "]." );
	}
	
	
	// use this for dealing when recieving from servers
	// NOTE: doesn't currently work for polymorphisms, would need to do more work there
	public static bool ListsAreSame( List<string> a_ListA, List<string> a_ListB )
	{
		// both null
		if ( a_ListA == null &&
			a_ListB == null )
		{
			return true;
		}
		else if ( a_ListA == null ||
				a_ListB == null )
		{
			return false;
		}
		else
		{
			// check count
			if ( a_ListA.Count == a_ListB.Count )
			{
				for ( int i = 0; i < a_ListA.Count; i++ )
				{
					// String == compares contents, not references.
					if ( a_ListA[i] != a_ListB[i] )
					{
						return false;
					}
				}
				
				return true;
			}
			else
			{
				return false;
			}
		}
	}

	
	public static bool ListsAreSame( string[] a_ListA, string[] a_ListB )
	{
		// both null
		if ( a_ListA == null &&
			a_ListB == null )
		{
			return true;
		}
		else if ( a_ListA == null ||
				a_ListB == null )
		{
			return false;
		}
		else
		{
			// check count
			if ( a_ListA.Length == a_ListB.Length )
			{
				for ( int i = 0; i < a_ListA.Length; i++ )
				{
					if ( a_ListA[i] != a_ListB[i] )
					{
						return false;
					}
				}
				
				return true;
			}
			else
			{
				return false;
			}
		}
	}
	
	 
	// adding this function so that if some new mission data comes through that we don't know about, we don't crash
	// just throw back a default value...
	public static T GetValueFromDict<T>( Dictionary<string, object> a_Dict, string a_Key, T a_DefaultValue, bool a_DoDebug = true )
	{
		// Gives the stored value only when it is exactly of type T or derives from it; no
		// conversion happens, so a boxed long asked for as int, or a stored null, gives the
		// default.
		if ( a_Dict.ContainsKey( a_Key ) )
		{
			object _Object = a_Dict[a_Key];
			
			if ( _Object is T )
			{
				return (T)_Object;
			}
		}

		if ( a_DoDebug == true )
		{
			if ( a_Dict.ContainsKey( a_Key ) )
			{
				object _Temp = a_Dict[a_Key];
				
				// Logs whether the key was missing or held a value of another type, showing the
				// actual type and value.
				Debug.LogWarning( "Dictionary DOES have the key [" + a_Key + "], but it is not of type [" + ( a_DefaultValue == null ? "NULL" : a_DefaultValue.GetType().ToString() ) + "] - it is actually of type [" +
								( _Temp != null ? _Temp.GetType().ToString() : "NULL" ) + "] with value [" + _Temp + "]. Returning default value of [" +
								a_DefaultValue + "]..." );
			}
			else
			{
				Debug.LogWarning( "Dictionary does not have key [" + a_Key + "], returning default value of [" + a_DefaultValue + "]..." );
			}
		}
			
		return a_DefaultValue;
	}
	
	
	/// <summary>
	/// Same rules as the string overloads, but pairs are compared with IsSameAs instead of ==.
	/// </summary>
	public static bool ListsAreSame<T> ( List<T> a_ListA, List<T> a_ListB ) where T : DatabaseBaseObject
	{
		// both null
		if ( a_ListA == null &&
			a_ListB == null )
		{
			return true;
		}
		else if ( a_ListA == null ||
				a_ListB == null )
		{
			return false;
		}
		else
		{
			// check count
			if ( a_ListA.Count == a_ListB.Count )
			{
				for ( int i = 0; i < a_ListA.Count; i++ )
				{
					if ( a_ListA[i].IsSameAs( a_ListB[i] ) == false )
					{
						return false;
					}
				}
				
				return true;
			}
			else
			{
				return false;
			}
		}
	}
	
	
	// simple
	public static string GetPluralString( string a_SingularString )
	{
		// Appends "s" with no other rule, so "box" gives "boxs"; null stays null.
		if ( a_SingularString == null )
		{
			return null;
		}
		
		return a_SingularString + "s";
	}
	
	
	/// <summary>
	/// Counts real time, so it is unaffected by Time.timeScale and still finishes while the game is
	/// paused; zero or negative seconds finish without yielding.
	/// </summary>
	public static IEnumerator WaitForSecondsRealtime( float a_Seconds )
	{
		float _StartTime = Time.realtimeSinceStartup;
		
		while ( Time.realtimeSinceStartup - _StartTime < a_Seconds )
		{
			yield return null;
		}
	}
	
	
	public static float Get360AngleBetweenTwoVectors( Vector3 a_Vector1, Vector3 a_Vector2 )
	{
		// Vector3.Angle gives 0 to 180; the sign says on which side of a_Vector2 a_Vector1 lies in
		// the horizontal plane.
		float _Angle = Vector3.Angle(a_Vector1, a_Vector2);
	    Vector3 right = Vector3.Cross(Vector3.up, a_Vector2);
	    // Taking a_Vector2 as forward, the right vector is +x: a_Vector1 pointing right gives 90 +
	    // 180 = 270 and pointing left gives -90 + 180 = 90. The same direction gives 180 and the
	    // opposite gives 0, because a dot of 0 picks the -1 sign.
	    float _Sign = (Vector3.Dot(a_Vector1, right) > 0.0F) ? 1.0F : -1.0F;
	    
		// this is our main angle now
	    _Angle *= _Sign;
	    
		// offset the angle now
	    return _Angle + 180f;
	}
	
	
	public static void LoadCourtyardScene()
	{
		StaticMono.GetInstance().StartCoroutine( LoadCourtyardSceneDelayed() );
	}
	
	
	static IEnumerator LoadCourtyardSceneDelayed()
	{
		// Shows the loading screen first, lets two frames pass, loads the level, then closes the
		// screen by the ID it returned.
		int _LoadingScreenID = LoadingScreen.ShowLoadingScreen( LoadingScreen.LoadingStage.DownloadingFiles, null, null );
		
		yield return null;
		yield return null;
		
		JALVIBEXApplication.LoadLevelThroughBlank( "scGreenCloak_Courtyard" );
			
		LoadingScreen.NotifyLoadingComplete( _LoadingScreenID );
	}
	
	
	public static void LoadMainMenu()
	{
		JALVIBEXApplication.LoadLevelThroughBlank( "scMainMenu" );
	}
	
	public static void LoadCreateCharacterScene()
	{
		StaticMono.GetInstance().StartCoroutine( LoadCereateCharacterSceneDelayed() );
	}
	
	
	static IEnumerator LoadCereateCharacterSceneDelayed()
	{
		int _LoadingScreenID = LoadingScreen.ShowLoadingScreen( LoadingScreen.LoadingStage.DownloadingFiles, null, null );
		
		yield return null;
		yield return null;
		
		JALVIBEXApplication.LoadLevelThroughBlank( "scCharacterCustomiser" );
			
		LoadingScreen.NotifyLoadingComplete( _LoadingScreenID );
	}
	
	
	public static void LoadCharacterSelectionScene()
	{
		StaticMono.GetInstance().StartCoroutine( LoadCharacterSelectionSceneDelayed() );
	}
	
	
	static IEnumerator LoadCharacterSelectionSceneDelayed()
	{
		int _LoadingScreenID = LoadingScreen.ShowLoadingScreen( LoadingScreen.LoadingStage.DownloadingFiles, null, null );
		
		yield return null;
		yield return null;
		
		JALVIBEXApplication.LoadLevelThroughBlank( "scCharacterSelection" );
			
		LoadingScreen.NotifyLoadingComplete( _LoadingScreenID );
	}
	

	/// <summary>
	/// Publishes the local player's photon view ID under "pvID" in the network player properties,
	/// or null when there is no player combatant.
	/// </summary>
	public static void RefreshLocalPlayerPhotonID()
	{
		// CASE 1 - if we actually have a player combatant, grab his photon scene view ID
		if ( PlayerCombatant.m_Instance != null )
		{
			// resolve view ourselves
			PhotonExtensions.SetOwnerIDAndUpdateViewID( PlayerCombatant.m_Instance.m_MultiplayerController.m_PhotonView, PhotonNetwork.player.ID );
			
			ExitGames.Client.Photon.Hashtable _ExtraValuesTable = new ExitGames.Client.Photon.Hashtable();
			
			 _ExtraValuesTable[ "pvID" ] = PlayerCombatant.m_Instance.m_MultiplayerController.m_PhotonView.viewID;
			
			PhotonNetwork.player.SetCustomProperties( _ExtraValuesTable );
		}
		// CASE 2 - if we don't have a player combatant, just makr him with a null photon view
		else
		{
			ExitGames.Client.Photon.Hashtable _ExtraValuesTable = new ExitGames.Client.Photon.Hashtable();
			
			_ExtraValuesTable[ "pvID" ] = null;
			
			PhotonNetwork.player.SetCustomProperties( _ExtraValuesTable ); 
		}
	}
	
	
	public static System.Type GetAssemblyType( string typeName )
	{
		// Type.GetType without an assembly-qualified name only finds types in the calling assembly
		// and the core library, so every loaded assembly is then searched and the first match
		// wins.
		System.Type type=System.Type.GetType( typeName );
		
		if( type != null )
		{
			return type;
		}
			
		var currentAssembly= System.AppDomain.CurrentDomain.GetAssemblies();
		
		foreach (var _Assembly in currentAssembly)
		{
			type = _Assembly.GetType( typeName );
			
			if( type != null )
			{
				return type;
			}
		}
		
		Debug.LogError( "Unable to get assembly type for [" + typeName + "]" );
		
		return null;
	}
}
