using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Put this on a JCMapTracker when it is loaded inside a Courtyard or later also make it work outside of the court yard (with some fencing off)

public class CourtyardMapTracker : MonoBehaviour 
{
	public Camera m_MapTrackingCamera;
	public UISprite m_PlayerPosition;
	public Transform m_Player;

	List<PlayerCombatant> m_PlayersInGame;

	void OnEnable()
	{
		// This keeps a reference to the manager's list, so the counts compared in TrackPlayer are
		// the same list and a reload happens only if the manager swaps in a new list.
		m_PlayersInGame = MultiplayerPhotonManager.Instance.m_PlayerCombatants;

		PlayersArrowCheck();

        StartCoroutine(TrackPlayer());
    }

	void PlayersArrowCheck()
	{
		// Arrows are created only for players that lack one, so running this again adds none
		// twice.
		for(int i = 0; i < m_PlayersInGame.Count; ++i)
		{
			if(m_PlayersInGame[i] != null && m_PlayersInGame[i].m_CourtyardMinimapArrow == null)
			{
				// Each arrow is a copy of the template sprite with the template's parent and
				// scale, starting at the map centre.
				m_PlayersInGame[i].m_CourtyardMinimapArrow = (UISprite)Instantiate(m_PlayerPosition);

				//Set the correct parent and transform
				m_PlayersInGame[i].m_CourtyardMinimapArrow.transform.parent = m_PlayerPosition.transform.parent;
				m_PlayersInGame[i].m_CourtyardMinimapArrow.transform.localScale = m_PlayerPosition.transform.localScale;
				m_PlayersInGame[i].m_CourtyardMinimapArrow.transform.localPosition = Vector3.zero;

				m_PlayersInGame[i].m_CourtyardMinimapArrow.gameObject.SetActive(true);
				if(m_PlayersInGame[i] == PlayerCombatant.m_Instance)
				{
					//Set the color to white for this local player. Don't give a color to the guy on the minimap if it's this user

					m_PlayersInGame[i].m_CourtyardMinimapArrow.color = Color.white;
				}
				else
				{
					// Other players get a random colour each time their arrow is created, so
					// colours are not stable between players or sessions.
					m_PlayersInGame[i].m_CourtyardMinimapArrow.color = new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
				}
			}
		}
	}

	public IEnumerator TrackPlayer()
	{
		// Runs each frame while this component is enabled; disabling stops it on the next frame.
		while(enabled == true)
		{
			if(m_PlayersInGame != null)
			{
				if(m_PlayersInGame.Count != MultiplayerPhotonManager.Instance.m_PlayerCombatants.Count)
				{
					m_PlayersInGame = MultiplayerPhotonManager.Instance.m_PlayerCombatants;
					PlayersArrowCheck();
				}

				//Continuously update the position of each arrow in here
				for(int i = 0; i < m_PlayersInGame.Count; ++i)
				{
					// Null entries and players without an arrow are skipped, so removed players
					// cause no errors.
					if(m_PlayersInGame[i] != null && m_PlayersInGame[i].m_CourtyardMinimapArrow != null)
					{
						Vector3 _ViewportPosition = m_MapTrackingCamera.WorldToViewportPoint(m_PlayersInGame[i].transform.position);
						//Moving map occuring here. Note the m_PlayerPosition offset exists in the widget itself as the origin of the widget is currently in the exact center of the camera, 
						//must move it to bottom left for the next part of the code to work (if this is changed to become the center then all will be ok again)
						//Camera is 800x600 so we must adjust the position to match
						m_PlayersInGame[i].m_CourtyardMinimapArrow.transform.localPosition = new Vector3((_ViewportPosition.x * 800) - 400, (_ViewportPosition.y * 600) - 300 + 30, 0.0f);
					}
				}
            }
			yield return null;
		}
	}
}
