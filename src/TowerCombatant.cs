/*
 * Extends Combatant with tower behaviour: status icons that follow damage and death, a one-time
 * upgrade that doubles health, a timed attack-speed boost, damage bonuses from linked towers, and
 * PvP announcements when the tower is hit or destroyed. Health changes reported by the base class
 * drive the attacked icon and its timed reset. GetAttacked reads that icon's state to decide
 * whether a hit starts a new attack worth announcing, and an announce cooldown keeps repeated hits
 * quiet. Once the tower is upgraded, later UpgradeTower calls start the speed boost instead. Death
 * hides extra objects and the normal icons, shows the dead icon, and then lets the base class
 * finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TowerCombatant : Combatant
{
	/// <summary>
	/// The boost lasts this many seconds, followed by AttackSpeedBoostCooldown seconds before
	/// another boost can start.
	/// </summary>
	public const float AttackSpeedBoostDuration = 45f;
	public const float AttackSpeedBoostCooldown = 25f;

	private bool m_Upgraded = false;
	private bool m_SpeedBoosted = false;
	/// <summary>
	/// scrTimeKeeper time at which the current boost began, exposed through GetSpeedBoostStartTime.
	/// </summary>
	private float m_SpeedBoostStartTime = 0;
	public UISprite m_IconNormal;
	public UISprite m_IconAttacked;
	public UISprite m_IconDead;

	public float m_TowerAlarmTime;

	/// <summary>
	/// Set after an announcement is posted; it suppresses further under-attack messages but never
	/// blocks destruction messages.
	/// </summary>
	private bool m_AnnounceCooldownOn = false;

	public GameObject m_OldModel;
	public GameObject m_UpgradedModel;
	public GameObject m_SpeedBoostParticles;
	public GameObject[] m_AlsoHideWhenDead;
	public GameObject m_Explosion;

	/// <summary>
	/// Towers that power this one; each adds 0.5 to m_DamageMod while it is alive.
	/// </summary>
	public List<TowerCombatant> m_PowerLinkArray = new List<TowerCombatant>();

	protected override void Awake()
	{
		base.Awake();
		m_BileColour = Color.magenta;

		// Each icon is turned about Z by the parent's Y angle, so this needs a parent transform.
		float parentRot = transform.parent.rotation.eulerAngles.y;
		if (m_IconNormal != null) {
			MakeInitialIconRotation(m_IconNormal, parentRot);
		}
		if (m_IconAttacked != null) {
			MakeInitialIconRotation(m_IconAttacked, parentRot);
		}
		if (m_IconDead != null) {
			MakeInitialIconRotation(m_IconDead, parentRot);
		}
		// Bonuses are counted only here, so links added after Awake give none; two links give
		// +1.0.
		foreach (TowerCombatant combatant in m_PowerLinkArray) {
			combatant.CombatantHasDied += PowerLinkLost;
			this.m_DamageMod += .5f;
		}
	}

	/// <summary>
	/// Undoes one link's bonus when that tower dies: it unsubscribes, drops the tower from the list
	/// and subtracts 0.5.
	/// </summary>
	public void PowerLinkLost(Combatant combatant)
	{
		combatant.CombatantHasDied -= PowerLinkLost;
		this.m_PowerLinkArray.Remove(combatant as TowerCombatant);
		this.m_DamageMod -= .5f;
	}

	private void MakeInitialIconRotation(UISprite a_Sprite, float a_NewRotationZ)
	{
		a_Sprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, a_NewRotationZ));
	}

    protected override void UnitCurrentHealthChanged(float prevValue, float newValue)
    {
        base.UnitCurrentHealthChanged(prevValue, newValue);
        // Only a drop in health that leaves the tower alive shows the attacked icon, and
        // m_IconNormal must also be set.
        if (m_IconAttacked != null && prevValue > newValue && newValue > 0)
        {
            m_IconAttacked.gameObject.SetActive(true);
            m_IconNormal.gameObject.SetActive(false);

            //if we were already hiding our icons lets delay hiding them for another 2 seconds.
            StopCoroutine("HideAttackedIcon");
            // The string forms are used for both calls because StopCoroutine by name only stops
            // coroutines that were started by name.
            StartCoroutine("HideAttackedIcon", 2.0f);
        }
    }

    IEnumerator HideAttackedIcon(float a_Delay)
	{
		yield return new WaitForSeconds(a_Delay);
		m_IconNormal.gameObject.SetActive(true);
		m_IconAttacked.gameObject.SetActive(false);
	}

    public override void GetAttacked(AttackInstance atk, bool a_dontPassAttack = false)
    {
        // Read before base.GetAttacked, since a health drop during that call would turn the
        // attacked icon on; true means the icon was hidden, so this hit starts a new attack.
        bool bJustAttacked = !m_IconAttacked.gameObject.activeInHierarchy;
        base.GetAttacked(atk, a_dontPassAttack);

        //Make sure our tower has a target or if not target the attacker
        if (AIDetection.m_CurrentEnemy == null && atk.m_Owner.m_Allegiance != m_Allegiance)
        {
            AIDetection.CurrentEnemy = atk.m_Owner;
        }

        //handle sending the message to the player that is under attack
        if (PvpMessageSystem.Instance != null)
        {
            // Destruction passes this check whether or not a cooldown is running, while an ongoing
            // attack is announced only when the cooldown is off.
            if ((bJustAttacked && !m_AnnounceCooldownOn) || (CurrentHealth <= 0.0f))
            {
                Texture iconTexture = null;
                Texture messageIconTexture = null;
                string messageString = string.Empty;
                PlayerCombatant attacker = null;

                int attackerAllegiance = atk.m_Owner.m_Allegiance;
                // The default icon shows the attacker's faction; it is replaced by the attacker's
                // selfie when a player made the hit.
                iconTexture = attackerAllegiance == Allegiance.Greencloak ? 
                    PvpMessageSystem.Instance.m_GreencloakIcon : 
                    PvpMessageSystem.Instance.m_ConquerorsIcon;

                if (CurrentHealth > 0.0f)
                {
                    //We are under attack
                    if(m_Allegiance == PlayerCombatant.m_Instance.m_Allegiance)
                    {
                        messageString = "Your tower is under attack!";
                        messageIconTexture = PvpMessageSystem.Instance.m_TowerUnderAttack;
                    }
                }
                else
                {
                    //This is when the tower has been destroyed by the attacker
                    if (m_Allegiance != PlayerCombatant.m_Instance.m_Allegiance)
                    {
                        //send a message to the player that the tower has been destroyed.
                        if (atk.m_Owner is PlayerCombatant)
                        {
                            messageString = (atk.m_Owner as PlayerCombatant).PlayerProfile.m_AccountName + " Destroyed a tower!";
                            if ((atk.m_Owner as PlayerCombatant) == PlayerCombatant.m_Instance)
                            {
                                var playerProps = new ExitGames.Client.Photon.Hashtable();
                                // Adds one to the local player's TowerKills custom property, which
                                // must already hold an int or the cast throws.
                                playerProps.Add("TowerKills", (int)PhotonNetwork.player.customProperties["TowerKills"] + 1);
                                PhotonNetwork.player.SetCustomProperties(playerProps);
                            }
                        }
                        else
                        {
                            messageString = "Your Team Destroyed a tower!";
                        }

                        messageIconTexture = PvpMessageSystem.Instance.m_TowerDestroyed;
                    }
                    else
                    {
                        //This is when the player tower has been destroyed by the attacker
                        if(atk.m_Owner is PlayerCombatant)
                        {
                            messageString = (atk.m_Owner as PlayerCombatant).PlayerProfile.m_AccountName + " Destroyed your tower!";
                        }
                        else
                        {
                            messageString = "One of your towers was destroyed!";
                        }
                        messageIconTexture = PvpMessageSystem.Instance.m_TowerDestroyed;
                    }
                }

                if (atk.m_Owner is PlayerCombatant)
                {
                    attacker = atk.m_Owner as PlayerCombatant;
                    iconTexture = attacker.m_Selfie;
                }

                // An empty message, as when an enemy tower is hit but still standing, posts
                // nothing and starts no cooldown.
                if (messageString.Length > 0)
                {
                    var accountName = "Attacker";
                    if(attacker != null)
                    {
                        accountName = attacker.PlayerProfile.m_AccountName;
                    }
                    PvpMessageSystem.Instance.PostMessage(messageString, accountName, "Tower", iconTexture, messageIconTexture, attackerAllegiance);

                    // At most one cooldown coroutine runs, so destruction posts during a cooldown
                    // do not extend it.
                    if (!m_AnnounceCooldownOn)
                    {
                        StartCoroutine(StartAnnounceCooldown());
                    }
                }
            }
        }

        // Every GetAttacked call that finds health at zero or below spawns an explosion, which is
        // destroyed after 5 seconds.
        if (CurrentHealth <= 0.0f)
        {
            if (m_Explosion != null)
            {
                GameObject effect = Instantiate(m_Explosion, transform.position, transform.rotation) as GameObject;
                Destroy(effect, 5);
            }
        }

        
    }

	/// <summary>
	/// Keeps the cooldown on while the attacked icon is shown, checking every 0.7 s, then for 3.2 s
	/// more. The icon hides 2 s after the last hit, so announcements resume about 5.2 to 5.9 s
	/// after that hit.
	/// </summary>
	IEnumerator StartAnnounceCooldown()
	{
		m_AnnounceCooldownOn = true;
		while (m_IconAttacked.gameObject.activeInHierarchy)
		{
			yield return new WaitForSeconds(.7f);
		}

		yield return new WaitForSeconds(3.2f);
		m_AnnounceCooldownOn = false;
	}

	/// <summary>
	/// The first call doubles max health and adds the old maximum to current health, so 100 max
	/// with 60 current becomes 200 and 160. Both the m_ and m_Local health pairs are changed.
	/// </summary>
	public void UpgradeTower()
	{
		if (!m_Upgraded)
		{
			float prevMaxHealth = m_MaxHealth;
			m_MaxHealth *= 2;
			m_CurrentHealth += prevMaxHealth;

			m_LocalMaxHealth *= 2;
			m_LocalCurrentHealth += prevMaxHealth;

			this.MaxHealth = m_MaxHealth;

			if (m_OldModel != null)
			{
				m_OldModel.SetActive(false);
				// m_UpgradedModel must be set whenever m_OldModel is.
				m_UpgradedModel.SetActive(true);
			}
			m_Upgraded = true;

            // Only the host pushes the new tower state to the room manager.
            if(MultiplayerPhotonManager.IsHost)
            {
                MultiplayerRoomManager2.Instance.UpdateTowersState();
            }
		}
		else if(!m_SpeedBoosted)
		{
			// Later calls start a boost only when none is running or cooling down.
			StartCoroutine(SpeedBoostTimer());
		}
	}

	/// <summary>
	/// Activation halves the first ranged skill's cooldown, its phase start times and the time
	/// between attacks, and deactivation doubles them. Calls must therefore come in pairs: 1.0 s
	/// becomes 0.5 s and then goes back to 1.0 s.
	/// </summary>
	public void DoTowerSpeedBoost(bool a_Active)
	{
		float multiplier = a_Active ? .5f : 2;

		m_RangedWeaponSkills[0].m_Cooldown *= multiplier;
		foreach (SkillPhase phase in m_RangedWeaponSkills[0].m_SkillPhases)
		{
			phase.m_StartTime *= multiplier;
		}

		RangedAttackBehaviour rangeAtk = GetComponent<RangedAttackBehaviour>();
		if(rangeAtk != null)
		{
			rangeAtk.m_TimeBetweenEachAttack *= multiplier;
		}
	}

	IEnumerator SpeedBoostTimer()
	{
		m_SpeedBoosted = true;
		m_SpeedBoostStartTime = scrTimeKeeper.Instance.f_time;
		DoTowerSpeedBoost(true);
		m_SpeedBoostParticles.SetActive(true);
		yield return new WaitForSeconds(AttackSpeedBoostDuration);
		m_SpeedBoostParticles.SetActive(false);
		DoTowerSpeedBoost(false);
		yield return new WaitForSeconds(AttackSpeedBoostCooldown);
		m_SpeedBoosted = false;
	}

    public void AdjustTowerSpeed(float a_PercentageOfSpeed)
    {
        // Scales the same timings by the inverse of the fraction given: 0.5 doubles them and 2
        // halves them. Repeated calls multiply together.
        float multiplier = 1/a_PercentageOfSpeed;

        m_RangedWeaponSkills[0].m_Cooldown *= multiplier;
        foreach (SkillPhase phase in m_RangedWeaponSkills[0].m_SkillPhases)
        {
            phase.m_StartTime *= multiplier;
        }

        RangedAttackBehaviour rangeAtk = GetComponent<RangedAttackBehaviour>();
        if (rangeAtk != null)
        {
            rangeAtk.m_TimeBetweenEachAttack *= multiplier;
        }
    }

	public bool IsUpgraded
	{
		get
		{
			return m_Upgraded;
		}
	}

    public bool IsSpedUp
    {
        get
        {
            return m_SpeedBoosted;
        }
    }

    public float GetSpeedBoostStartTime
    {
        get
        {
            return m_SpeedBoostStartTime;
        }
    }

	protected override void Death()
	{
		//remove the tower heals if its dead and we are not processing the event to avoid nesting event calls
		if(!m_DeathFired && m_AlsoHideWhenDead != null && m_AlsoHideWhenDead.Length > 0)
		{
			foreach(GameObject obj in m_AlsoHideWhenDead)
			{
				obj.SetActive(false);
			}
		}

		//deal with the icons
		if(m_IconDead != null)
		{
			//show the dead icon for the tower
			m_IconDead.gameObject.SetActive(true);

			//set up the rotation. We need to get it's parent, and then its parents
			// parent, since the face is looking outwards from the base of the spinning
			// tower. We add the new parent to the parent's parent to prevent the model
			// from also being a sibling of the icon.
			Transform icon = m_IconDead.transform.parent;
			icon.parent = icon.parent.parent;
			icon.gameObject.layer = 27;
			m_IconDead.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
		}

		//hide either the normal or attacked icons
		if (m_IconNormal != null)
		{
			m_IconNormal.gameObject.SetActive(false);
		}

		if(m_IconAttacked != null)
		{
			m_IconAttacked.gameObject.SetActive(false);
		}

		// Captured before base.Death, so the check below compares the allegiance held at the
		// moment of death.
		int deadNexusAllegiance = m_Allegiance;

		//call the parent death function
		base.Death();

		// The room manager picks a new watch target only when a tower on the local player's team
		// dies.
		if (AnD_RoomManager.Instance != null && PlayerCombatant.m_Instance != null
			&& deadNexusAllegiance == PlayerCombatant.m_Instance.m_Allegiance)
		{
			AnD_RoomManager.Instance.SetupWatchTarget();
		}
	}
}
