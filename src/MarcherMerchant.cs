/*
 * Runs a trigger-zone shop where the local player, if on the matching allegiance and not in a dead
 * zone, can spend gold to spawn a squad of three marchers. Entering the trigger shows the buy
 * button, or a countdown while cooling down, and points its UIButtonMessage at MarcherPurchased on
 * this object. Leaving the zone or the local player's death hides the button. A purchase deducts
 * gold and starts a 60-second cooldown that Update counts down.
 */
using UnityEngine;

public class MarcherMerchant : MonoBehaviour {

	/// <summary>
	/// Seconds left before another purchase is allowed; zero or less makes CanPurchase true.
	/// </summary>
	public float				m_BuyTimeCooldown;
	public GameObject			m_BuyButton;
	public GameObject			m_BuyButtonBlocker; //press continues to come through to the scene, so we need to block it from there
	public UILabel				m_BuyButtonLabel;
	public int					m_MyAllegiance = 0;

	public const int			BUY_COST = 50;
	/// <summary>
	/// True while the local player is inside the trigger; it gates the label refresh in Update and
	/// the purchase itself.
	/// </summary>
	private bool				m_IAmActive = false;

	public bool					m_IsShortPath = true;


	public bool CanPurchase
	{
		get
		{
			return m_BuyTimeCooldown <= 0f;
		}
	}

	// Use this for initialization
	void Awake ()
	{
		PlayerCombatant.MultiplayerPlayerDeath += OnPlayerDeath;
	}

	void OnDestroy()
	{
		PlayerCombatant.MultiplayerPlayerDeath -= OnPlayerDeath;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(m_BuyTimeCooldown>0f)
		{
			m_BuyTimeCooldown -= scrTimeKeeper.Instance.f_deltaTime;
			if(m_IAmActive && m_BuyButton.activeInHierarchy)
			{
				if(m_BuyTimeCooldown>0f)
				{
					m_BuyButtonLabel.text = "[CCCCCC]Time left: "+Mathf.CeilToInt(m_BuyTimeCooldown)+" seconds[-]";
				}
				else
					SetUpBuyButton();
			}
		}
	}

	void OnPlayerDeath(PlayerCombatant player)
	{
		// Only the local player's death hides the button; other combatants dying leave it alone.
		if(player == PlayerCombatant.m_Instance && m_IAmActive)
		{
			TurnOnBuyButton(false);
			m_IAmActive = false;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		var marcher_is_here = other.GetComponent<PlayerCombatant>();
		if(marcher_is_here != null && marcher_is_here == PlayerCombatant.m_Instance
			&& !marcher_is_here.m_InDeadZone && marcher_is_here.m_Allegiance == m_MyAllegiance)
		{
			if(CanPurchase)
			{
				SetUpBuyButton();
			}
			else
			{
				m_BuyButtonLabel.text = "[CCCCCC]Time left: "+Mathf.CeilToInt(m_BuyTimeCooldown)+" seconds";
				TurnOnBuyButton(true);
			}
			m_IAmActive = true;
		}
	}

	void SetUpBuyButton()
	{
		// Affordability only changes the label, and the button is shown either way.
		if(PlayerCombatant.m_Instance.MultiplayerGold >= BUY_COST)
		{
			m_BuyButtonLabel.text = "Purchase Marching Squad (50G)";
		}
		else
		{
			m_BuyButtonLabel.text = "Marching Squad [FF3333](50G)[-]";
		}

		TurnOnBuyButton(true);

		UIButtonMessage button_message = m_BuyButton.GetComponent<UIButtonMessage>();
		if(button_message != null)
		{
			button_message.target = gameObject;
			button_message.functionName = "MarcherPurchased";
		}
		else
		{
			Debug.LogError("Couldn't find button message for Marcher Merchant!?");
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		var marcher_is_here = other.GetComponent<PlayerCombatant>();
		// Unlike entry, allegiance is not checked on exit.
		if(marcher_is_here != null && marcher_is_here == PlayerCombatant.m_Instance && !marcher_is_here.m_InDeadZone)
		{
			TurnOnBuyButton(false);
			m_IAmActive = false;
		}
	}

	public void MarcherPurchased()
	{
		// Gold and cooldown are checked again because the button is shown even when unaffordable.
		// For example, 70 gold becomes 20 and the label reads "Time left: 60 seconds".
		if(m_IAmActive && PlayerCombatant.m_Instance.MultiplayerGold >= BUY_COST && CanPurchase)
		{
			MultiplayerRoomManager2.Instance.SpawnGCSquad(3, m_IsShortPath);
			PlayerCombatant.m_Instance.MultiplayerGold -= BUY_COST;
			MultiplayerRoomManager2.Instance.UpdateGoldLabel();

			m_BuyTimeCooldown = 60f;

			m_BuyButtonLabel.text = "[CCCCCC]Time left: "+Mathf.CeilToInt(m_BuyTimeCooldown)+" seconds";
		}
	}

	void TurnOnBuyButton(bool a_Active)
	{
		m_BuyButton.SetActive(a_Active);
		m_BuyButtonBlocker.SetActive(a_Active);
	}
}
