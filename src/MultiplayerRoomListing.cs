/*
 * Fills one row of a room list from a room's info and reacts when the row is selected. Initialise
 * writes the room name, player count and debug properties into the labels. In the courtyard scene
 * it also renames and tints the row whose name matches the saved name.
 * InitialiseFakeCourtyardSavedRoom builds the same highlighted row for the saved name with no room
 * info behind it. OnRoomSelected then either joins the stored room or, when the info is null, asks
 * the courtyard lobby to create one from the saved name.
 */
using UnityEngine;

public class MultiplayerRoomListing : MonoBehaviour
{
    public UILabel m_RoomNameLabel;
    public UILabel m_RoomNumPlayersLabel;
    public UILabel m_RoomParametersDebugLabel;	// show the custom parameters, for testing; no button press on this
    public UISprite m_BackgroundSprite;
    /// <summary>
    /// Null marks the placeholder row; OnRoomSelected branches on it to create a room instead of
    /// joining one.
    /// </summary>
    public RoomInfo m_PhotonRoomInfo = null;	// add this in, for courtyard
    public MultiplayerLobbyManager m_Manager;

    public void Initialise(RoomInfo a_RoomInfo)
    { 
		m_PhotonRoomInfo = a_RoomInfo;

        if (Helper.InCourtyardScene())
        {
            // Guest accounts get no name text here, so the label keeps whatever text it already
            // had.
            if (!CorePersistent.Instance.IsGuestAccount)
            {
                if (a_RoomInfo.name == SettingsHelper.SavedCouncilName)
                {
                    m_RoomNameLabel.text = "Rejoin " + m_PhotonRoomInfo.name + " Council";
                }
                else
                {
                    m_RoomNameLabel.text = "Join " + m_PhotonRoomInfo.name + " Council";
                }
            }


            m_RoomNumPlayersLabel.text = m_PhotonRoomInfo.playerCount + "/" + m_PhotonRoomInfo.maxPlayers;

            // A room counts as full once its count reaches the maximum: 3/4 shows black, 4/4 shows
            // red.
            if (m_PhotonRoomInfo.playerCount < m_PhotonRoomInfo.maxPlayers)
            {
                m_RoomNumPlayersLabel.color = Color.black; 
            }
            else
            {
                m_RoomNumPlayersLabel.color = Color.red; 
            }
			
			
            // Zero-padding makes string order match player count up to 999, for example 12 becomes
            // "012".
            gameObject.name = a_RoomInfo.playerCount.ToString("000") + " Single Player Room";
            if (a_RoomInfo.name == SettingsHelper.SavedCouncilName)
            {
                gameObject.name = "998_" + this.gameObject.name; // make it show up first

                if (m_BackgroundSprite != null)
                {
                    m_BackgroundSprite.color = new Color(1f, 1f, 0.5f);
                }
            }


        }
        else         
        {
            m_RoomNameLabel.text = m_PhotonRoomInfo.name;
            m_RoomNumPlayersLabel.text = m_PhotonRoomInfo.playerCount + "  / " + m_PhotonRoomInfo.maxPlayers;
        }

        if (m_RoomParametersDebugLabel != null)
        {
			m_RoomParametersDebugLabel.text = m_PhotonRoomInfo.customProperties.ToStringFull ();
        }

    }

    /// <summary>
    /// Populate the saved room, with dummy data, from the server/saved settings
    /// </summary>
    public void InitialiseFakeCourtyardSavedRoom()
    {
        this.m_PhotonRoomInfo = null; // do not try to join it, because it doesn't exist

        m_RoomNameLabel.text = "Rejoin " + SettingsHelper.SavedCouncilName + " Council";
        // Shows zero players against the configured courtyard maximum.
        m_RoomNumPlayersLabel.text = "0" + "/" + ConstantsHolder.instance.GetByTag("Courtyard_MaxPlayers").m_Integer;
        m_RoomNumPlayersLabel.color = Color.black;

        // Matches the name Initialise gives a saved room with zero players.
        gameObject.name = "998_000 Single Player Room";
        if (m_BackgroundSprite != null)
        {
            m_BackgroundSprite.color = new Color(1f, 1f, 0.5f);
        }

    }

    void OnRoomSelected()
    {
        if (Helper.InCourtyardScene() && CourtyardLobbyManager.Instance != null)
        {
            if (m_PhotonRoomInfo != null) // it's null if it's the fake saved one
            {
                CourtyardLobbyManager.Instance.JoinRoomManually(m_PhotonRoomInfo);
                AppMeasurementBinding.SpiritAnimals_Council_Joined();

                // Storing the name now makes a later Initialise label this room "Rejoin" and
                // highlight it.
                SettingsHelper.SavedCouncilName = m_PhotonRoomInfo.name;  // save the name from the server
                // Registered accounts record the status on the server; guests record it in local
                // save data.
                if (!CorePersistent.Instance.IsGuestAccount)
                {
                    JALVIBEXServerManager.SetProfileGameStatus(m_PhotonRoomInfo.name, null);
                }
                else
                {
                    JALVIBEXLocalSaveManager.SetProfileGameStatus(m_PhotonRoomInfo.name, null);
                }
            }
            else
            {
                AppMeasurementBinding.SpiritAnimals_Council_Joined();
                CourtyardLobbyManager.Instance.CreateNewRoom(SettingsHelper.SavedCouncilName); // this will create or join the the right room, using the array
            }

        }
        else if (m_Manager != null)
        {
            // Outside the courtyard, joining is handed to the assigned manager; with none
            // assigned, selection does nothing.
            m_Manager.JoinRoomManually(m_PhotonRoomInfo);
        }
    }
}
