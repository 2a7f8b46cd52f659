/*
 * Queues PvP announcements and shows them one at a time in a banner. PostMessage appends a
 * PvPMessage to the log and starts the display coroutine only when none is running. That coroutine
 * drains the log in order, filling labels and textures, tinting the backgrounds by team, and
 * showing the banner for m_StayAliveDuration. It then pauses 0.2 seconds before the next message.
 * The static Instance is the last PvpMessageSystem to run Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plain data for one queued announcement; m_Team chooses the background tint.
/// </summary>
public struct PvPMessage
{
	public string m_Message;
	public Texture m_Texture;
	public int m_Team;
	public Texture m_MsgIcon;
	public string m_PlayerName;
	public string m_MessageType;

	public PvPMessage( string a_Message, string a_PlayerName, string a_TypeText, Texture a_Texture, Texture a_MsgIcon, int a_Team )
	{
		m_Message = a_Message;
		m_PlayerName = a_PlayerName;
		m_MessageType = a_TypeText;
		m_Texture = a_Texture;
		m_Team = a_Team;
		m_MsgIcon = a_MsgIcon;
	}
}

public class PvpMessageSystem : MonoBehaviour
{
    [SerializeField]
	private GameObject m_Parent;

	[SerializeField]
	private UILabel m_Message;

    [SerializeField]
    private UITexture m_Avatar;

    [SerializeField]
    private UITexture m_Icon;

    [SerializeField]
    private UILabel m_AvatarLabel;

    [SerializeField]
    private UILabel m_TypeLabel;

    [SerializeField]
    private UISprite[] m_Backgrounds;

    [SerializeField]
    private Color32 m_GCColor;

    [SerializeField]
    private Color32 m_CQColor;

    [SerializeField]
    private float m_StayAliveDuration = 2.5f;


	/// <summary>
	/// True while DisplayMessage runs; it stops PostMessage from starting a second coroutine, so
	/// messages posted meanwhile are picked up by the running loop.
	/// </summary>
	private bool m_MessageDisplaying;

	private List<PvPMessage> m_MessageLog = new List<PvPMessage>();

	private static PvpMessageSystem m_Instance;

    public Texture2D m_GreencloakIcon;

    public Texture2D m_ConquerorsIcon;

    public Texture2D m_AttackEnemy;

    public Texture2D m_DefendAllies;

    public Texture2D m_TowerUnderAttack;

    public Texture2D m_TowerDestroyed;

    public Texture2D m_PlayerKilled;

	public static PvpMessageSystem Instance { get { return m_Instance; } }

	private void Awake()
	{
		m_Instance = this;
	}

	public void PostMessage( string a_Message, string a_PlayerName, string a_TypeName, Texture a_Avatar, Texture a_Icon, int a_Team = -1 )
	{
		m_MessageLog.Add( new PvPMessage( a_Message, a_PlayerName, a_TypeName, a_Avatar, a_Icon, a_Team ) );

		if( !m_MessageDisplaying )
		{
			StartCoroutine( DisplayMessage() );
		}
	}

    private IEnumerator DisplayMessage()
	{
		m_MessageDisplaying = true;

        while ( m_MessageLog.Count > 0 )
        {
            PvPMessage _Message = m_MessageLog[0];
            // Removing the first equal element removes index 0 itself, so messages are shown
            // oldest first.
            m_MessageLog.Remove( _Message );

            m_Message.text = _Message.m_Message;

            // A null texture or icon leaves the previous message's image in place rather than
            // clearing it.
            if ( _Message.m_Texture != null )
            {
                m_Avatar.mainTexture = _Message.m_Texture;
            }

            if ( _Message.m_MsgIcon != null )
            {
                m_Icon.mainTexture = _Message.m_MsgIcon;
            }

            m_AvatarLabel.text = _Message.m_PlayerName;
            m_TypeLabel.text = _Message.m_MessageType;

            // Team 0 uses m_GCColor, team 1 uses m_CQColor, and any other value, including the
            // default of -1, uses white.
            switch ( _Message.m_Team )
            {
                case 0:
                    foreach ( UISprite _BG in m_Backgrounds )
                    {
                        _BG.color = m_GCColor;
                    }
                    break;

                case 1:
                    foreach ( UISprite _BG in m_Backgrounds )
                    {
                        _BG.color = m_CQColor;
                    }
                    break;

                default:
                    foreach ( UISprite _BG in m_Backgrounds )
                    {
                        _BG.color = UnityEngine.Color.white;
                    }
                    break;
            }

            m_Parent.SetActive( true );
            // With the defaults each message takes about 2.7 seconds in all: 2.5 visible plus the
            // 0.2 gap.
            yield return new WaitForSeconds( m_StayAliveDuration );
            m_Parent.SetActive( false );

            yield return new WaitForSeconds( 0.2f );
        }

        m_MessageDisplaying = false;
    }
}
