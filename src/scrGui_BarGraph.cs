/*
 * Drives a health bar widget bound to a Combatant. SetCombatant subscribes to the combatant's
 * current-health and max-health events, and those handlers push values through CurrValue.
 * CurrValue clamps the value into [rangeMin, rangeMax], turns it into the slider's 0–1 fraction
 * and, when detailed, writes a rounded "current/max" label. Disable dereferences the combatant to
 * unsubscribe, so it must follow SetCombatant. Level text, the captain badge, the marked-icon
 * fades, the stun timer and the NPC icon are separate overlays on the same widget, and most of
 * them check their references for null before use.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// BarGraph class. This handles the GUI health bars and the interaction with the NPCs
/// </summary>
public class scrGui_BarGraph : MonoBehaviour
{

	public UILabel headingLabel;
	public UILabel valueLabel;

	[SerializeField] private UILabel levelLabel;
	[SerializeField] private GameObject m_CaptainBadgeNode;

	public string heading;
	public float rangeMax;
	public float rangeMin;
	public float initValue;
	
	protected float _currValue;
	/// <summary>
	/// Worked example: with rangeMin 0 and rangeMax 200, a value of 250 clamps to 200 and the
	/// slider becomes 1, while 50 gives 0.25 and the label "50/200". Any assignment reactivates the
	/// bar object, which undoes the hiding done by Disable.
	/// </summary>
	public float CurrValue
	{ 
		get { return _currValue; }
		set
		{
			_currValue = value;
			_currValue = Mathf.Clamp(_currValue, rangeMin, rangeMax);
			guiBar.gameObject.SetActive(true);
			guiBar.sliderValue = ((_currValue - rangeMin) / (rangeMax - rangeMin));
			
			if (detailed && valueLabel != null)
			{
				valueLabel.text = Mathf.RoundToInt(_currValue) + "/" + Mathf.RoundToInt(rangeMax);
			}
			
		}		
	}

	public bool detailed;
	public bool vertical;
	public UISlider guiBar;
	public UISprite m_MarkedIcon;
	public const float m_MarkedIconFadeDuration = 0.3f;
	public Color colour = Color.white;
	
	private Combatant m_Combatant;

	public GameObject m_LevelBackground;

	/// <summary>
	/// Shows or hides the heading, value and level labels together. It does not rewrite the value
	/// text, so the label keeps its last text until CurrValue is set again.
	/// </summary>
	public bool Detailed
	{ 
		get { return detailed; }
		set
		{
			detailed = value;
			
			if (headingLabel != null)
				headingLabel.gameObject.SetActiveRecursively(detailed);
			if (valueLabel != null)
				valueLabel.gameObject.SetActiveRecursively(detailed);
			if(levelLabel != null)
				levelLabel.gameObject.SetActiveRecursively(detailed);
		}
	}
	
	public GameObject m_PlayerSkullIcon;
	public GameObject m_PlayerStarIcon;
	public PlayerGesturePopup m_PlayerChatBubble;
	public GameObject m_NPCIndicator;
	public UISprite m_NPCIcon;
	public GameObject m_StunnedIcon;
	public float m_StunDuration;
	private bool m_Stunned;

	protected float barWidth;

	private int m_Level = 1;

	/// <summary>
	/// Levels of 50 and above are wrapped in a colour markup tag. Every change then re-evaluates
	/// the captain badge.
	/// </summary>
	public int LevelValue
	{
		get { return m_Level; }
		set
		{
			m_Level = value;
			if (levelLabel != null)
			{
				if (m_Level >= 50)
				{
					levelLabel.text = "[FFC000]" + m_Level.ToString() + "[-]";
				}
				else
				{
					levelLabel.text = m_Level.ToString();
				}
			}
			UpdateCaptainBadgeState();
		}
	}

	/// <summary>
	/// The badge rule reads this label object's own active flag, so the setter refreshes the badge
	/// right after changing it.
	/// </summary>
	public bool LevelLabelActive{
		get { return levelLabel.gameObject.activeSelf; }
		set { levelLabel.gameObject.SetActive(value);
			  UpdateCaptainBadgeState();
		}
	}

	private void UpdateCaptainBadgeState(){
		if ( m_CaptainBadgeNode == null ){
			return;
		}
		// The badge shows only while the level label is active and the level is at least 50. Level
		// 49 hides it and level 50 shows it.
		m_CaptainBadgeNode.SetActive( LevelLabelActive && !( m_Level < 50 ) );
	}

	

	public void Disable()
	{
		UnityEngine.Debug.Log("I have been disabled");

		// m_Combatant is dereferenced directly here, so SetCombatant must have run before Disable.
		m_Combatant.CurrentHealthChanged -= OnCurrentHealthChanged;
		m_Combatant.MaxHealthChanged -= OnMaxHealthChanged;
		
		if (detailed)
		{
			if (valueLabel != null)
				valueLabel.text = string.Empty;
			if ( levelLabel != null )
				levelLabel.text = string.Empty;
		}

		if (guiBar != null)
			guiBar.gameObject.SetActiveRecursively(false);
	}
	
	// Use this for initialization
	void Awake () 
	{
		// Pushes initValue through CurrValue so the slider and label match the starting range
		// before any combatant event arrives.
		CurrValue = initValue;
	}
	
	void Update()
	{
		// The stun icon is hidden on the frame the remaining time reaches zero or below. Later
		// frames skip this block because the duration is no longer positive.
		if (m_StunDuration > 0.0f)
		{
			m_StunDuration -= Time.deltaTime;
			if (m_StunDuration <= 0.0f && m_StunnedIcon != null)
			{
				m_StunnedIcon.SetActive(false);
			}
		}
	}

	void OnEnable()
	{
		if (m_MarkedIcon != null)
		{
			m_MarkedIcon.gameObject.SetActive(false);
		}
		if (m_NPCIndicator != null)
		{
			m_NPCIndicator.SetActive(false);
		}
	}

	public void SetCombatant(Combatant a_Combatant)
	{
		m_Combatant = a_Combatant;
		// The heading is left unchanged when the subspecies name is "Earthling".
		if (m_Combatant.m_SubSpeciesName != "Earthling")
		{
			headingLabel.text = m_Combatant.m_SubSpeciesName;	
		}
		m_Combatant.CurrentHealthChanged += OnCurrentHealthChanged;
		m_Combatant.MaxHealthChanged += OnMaxHealthChanged;

		// In multiplayer scenes, non-player combatants lose both the level background and the
		// level label.
		if (Helper.InMultiplayerScene() && !(m_Combatant is PlayerCombatant) && m_LevelBackground != null)
		{
			m_LevelBackground.SetActive(false);
			// Remove background does not remove the label
			if (levelLabel != null)
			{
				levelLabel.gameObject.SetActive(false);
			}
		}
	}

	private void OnCurrentHealthChanged (float prevValue, float newValue)
	{
		//hack temp
		if (Helper.InMultiplayerScene())
		{
			// In multiplayer the event arguments are ignored and the combatant's local health is
			// read instead. Otherwise the new value is rounded up, so 12.1 becomes 13.
			CurrValue = m_Combatant.m_LocalCurrentHealth;
		}
		else
		{
			CurrValue = Mathf.CeilToInt(newValue);
		}
	}

	private void OnMaxHealthChanged(float prevValue, float newValue)
	{
		// Acts only when the max actually changes. The range is reset to start at zero, and
		// reassigning CurrValue re-clamps and redraws against the new max.
		if (rangeMax != newValue)
		{
			//temp hack
			if (Helper.InMultiplayerScene())
			{
				rangeMax = m_Combatant.m_LocalMaxHealth;
				rangeMin = 0;
				CurrValue = m_Combatant.m_LocalCurrentHealth;
			}
			else
			{
				rangeMax = newValue;
				rangeMin = 0.0f;
				CurrValue = CurrValue; //hack to force refreshing UI
			}
		}
	}

	public void ShowMarkedIcon(bool a_Show)
	{
		if (m_MarkedIcon == null)
		{
			return;
		}

		// m_FadingIn stops a second fade-in from starting while one is running, since the icon is
		// already active during it. A fade-out starts only for an icon that is active in the
		// hierarchy.
		if (a_Show && !m_FadingIn && !m_MarkedIcon.gameObject.activeInHierarchy)
		{
			StartCoroutine(FadeInMarkedIcon());
		}
		else if (!a_Show && m_MarkedIcon.gameObject.activeInHierarchy)
		{
			StartCoroutine(FadeOutMarkedIcon());
		}
	}

	private bool m_FadingIn;
	private IEnumerator FadeInMarkedIcon()
	{
		m_FadingIn = true;
		m_MarkedIcon.gameObject.SetActive(true);
		SetMarkedIconAlpha(0f);
		float alpha = 0f;
		float timeSinceStart = scrTimeKeeper.Instance.f_time;
		while (alpha < 1f)
		{
			yield return null;
			// Alpha rises linearly on the time keeper's clock: with the 0.3 s duration, 0.15 s in
			// gives 0.5. The loop ends only once alpha reaches 1, so the last value set can exceed
			// 1.
			alpha = (scrTimeKeeper.Instance.f_time - timeSinceStart) / m_MarkedIconFadeDuration;
			SetMarkedIconAlpha(alpha);
		}
		m_FadingIn = false;
	}

	private IEnumerator FadeOutMarkedIcon()
	{
		SetMarkedIconAlpha(1f);
		float alpha = 1f;
		float timeSinceStart = scrTimeKeeper.Instance.f_time;
		while (alpha > 0f)
		{
			yield return null;
			// Alpha is the fraction of the duration still remaining. After 0.3 s it reaches 0 or
			// below, and the icon is then deactivated.
			alpha = (timeSinceStart + m_MarkedIconFadeDuration - scrTimeKeeper.Instance.f_time) / m_MarkedIconFadeDuration;
			SetMarkedIconAlpha(alpha);
		}
		m_MarkedIcon.gameObject.SetActive(false);
	}

	private void SetMarkedIconAlpha(float a_Alpha)
	{
		Color color = m_MarkedIcon.color;
		color.a = a_Alpha;
		m_MarkedIcon.color = color;
	}

	public void StunnedEvent(float a_Duration)
	{
		m_StunDuration = a_Duration;
		if (m_StunnedIcon != null)
		{
			m_StunnedIcon.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// NONE is routed to StoppedInteractingWithNPC. Other sections choose a sprite, resize it with
	/// MakePixelPerfect and show the indicator. A section missing from the switch keeps the
	/// previous sprite.
	/// </summary>
	public void SetInteractingWithNPC(QuickNavSection a_Section)
	{
		if (a_Section == QuickNavSection.NONE)
		{
			StoppedInteractingWithNPC();
			return;
		}
		if (m_NPCIcon != null && m_NPCIndicator != null)
		{
			switch (a_Section)
			{
			case QuickNavSection.ARMOURY:
				m_NPCIcon.spriteName = "MainMenu_Icon_Armoury2";
				break;
			case QuickNavSection.MERCHANT:
				m_NPCIcon.spriteName = "MainMenu_Icon_Merchant";
				break;
			case QuickNavSection.QUESTMASTER:
				m_NPCIcon.spriteName = "MainMenu_Icon_Quest";
				break;
			case QuickNavSection.SKILLS:
				m_NPCIcon.spriteName = "MainMenu_Icon_Skills";
				break;
			case QuickNavSection.LAIR:
				m_NPCIcon.spriteName = "MainMenu_Icon_Lair";
				break;
			}
			m_NPCIcon.MakePixelPerfect();
			m_NPCIndicator.SetActive(true);
		}
	}

	public void StoppedInteractingWithNPC()
	{
		if (m_NPCIndicator != null)
		{
			m_NPCIndicator.SetActive(false);
		}
	}
}
