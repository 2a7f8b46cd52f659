/*
 * Runs the same one-shot pet-swap skill as the Conqueror boss, but for the boss buddy. It has no
 * multiplayer or RoomHelper null checks and a 4-second absence. It refuses to trigger while the
 * buddy's active behaviour is CatFuryBehaviour, and at close range it picks between emberseed and
 * tigerclaw. As in the Conqueror version, UpdateAI enables it, Update fires DoSkill once and
 * disables it again, and CritterBeamOut removes and returns the buddy around the boss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DevinGenericBehaviour : BaseBehaviour
{
	public string m_SkillTag = "tigerclaw";
	public float m_TriggerChance = 0.8f;
	public float m_LowHealthChanceAdd = 1.5f;
	public int m_SkillLevel;
    protected float m_LastBeamOutTime;

    protected const float PET_COOLDOWN_TIME = 4f;
	
	public override void ReceiveOverrideDictionary(Dictionary<string, System.Object> a_Overrides, string[] a_SkillTags = null)
	{		
		m_SkillLevel = Mathf.RoundToInt(GetFloatValueFromDict(a_Overrides, SKILL_LEVEL_TAG, m_SkillLevel));
		
		// At least one tag is required. The first becomes the starting skill, and each one is
		// registered with the Combatant.
		m_SkillTag = a_SkillTags[0];
		
		foreach (string tag in a_SkillTags)
		{
			GetComponent<Combatant>().ReceiveSkillTag(tag, m_SkillLevel, a_Overrides);
		}
	}
	
	public override string[] GetOverrideStrings()
	{
		throw new System.NotImplementedException();
	}
	
	public override void ReceiveSkills(string[] a_SkillTags)
	{
	}
	
	public override void UpdateAI()
	{
		if (!m_IsEnabled)
		{				
			// Blinking starts only when going from disabled to enabled.
			m_BlinkCol = new Color().FromHex("#FFCC00");
			TurnOnBlinking();
		}

		m_IsEnabled = true;
	}

	public override void StopAI()
	{
		m_IsEnabled = false;
	}
	
	public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
	{
		if (m_AIManager != null)
		{
			// Returns 0 at full health or when the buddy is inactive, so the swap needs both a
			// wounded boss and a present buddy.
			if (a_Combatant.m_CurrentHealth >= a_Combatant.m_MaxHealth
			   || !RoomHelper.m_Instance.m_BossBuddyCombatant.m_GameObject.activeSelf)
			{
				return 0f;
			}
			
			// Reads the buddy's current behaviour from its AIManager. While that is
			// CatFuryBehaviour, this swap is held back so the buddy is not removed mid-behaviour.
			BaseBehaviour petBehaviour = RoomHelper.m_Instance.m_BossBuddyCombatant.GetComponent<AIManager>().m_ActiveBehaviour;
						
			if (petBehaviour != null && petBehaviour is CatFuryBehaviour)
			{
				return 0f;
			}
			
			// The cooldown is read for the previously chosen tag, before it may change below.
			if (m_AIManager.m_Detection.GetEnemyDetected() && a_Combatant.GetSkill(m_SkillTag).GetCooldownStatus() >= 1f)
			{
				if (Vector3.Distance(PlayerCombatant.m_Instance.m_Transform.position, a_Combatant.m_Transform.position) < 4f)
				{
					// Within 4 units, a PRNG.value below 0.5 picks emberseed and anything else
					// picks tigerclaw. Beyond 4 units it is always getoverhere.
					if (PRNG.value < 0.5f)
					{
						m_SkillTag = "emberseed";
					}
					else
					{
						m_SkillTag = "tigerclaw";
					}
				}
				else
				{
					m_SkillTag = "getoverhere";
				}
				// 0.8 normally, or 2.3 once HasLowHealth is true.
				return m_TriggerChance + (a_Combatant.HasLowHealth() ? m_LowHealthChanceAdd : 0f);
			}
		}
		
		return 0f;
	}

    protected IEnumerator CritterBeamOut()
    {
        GameObject.Destroy(Instantiate(ScriptReferenceConnector.Instance.m_EvilPetDepartEffect, RoomHelper.m_Instance.m_BossBuddyCombatant.m_Transform.position, Quaternion.identity), 3f);
        RoomHelper.m_Instance.m_BossBuddyCombatant.m_GameObject.SetActive(false);

        // The buddy stays hidden for 4 seconds before reappearing.
        yield return new WaitForSeconds(PET_COOLDOWN_TIME);

        var newPetPos = RoomHelper.m_Instance.m_BossCombatant.m_Transform.position;
        const int layerMask = 1 << 12 | 1 << 14 | 1 << 15 | 1 << 18;

        // Up to 15 random spots within ±3.5 x and ±2 z of the boss are probed with a 0.5 sphere,
        // and the first clear one is used. Otherwise the buddy lands on the boss's own position.
        for (int i = 0; i < 15; i++)
        {
            var relocatePosition = newPetPos + new Vector3(UnityEngine.Random.Range(-3.5f, 3.5f), 0.05f, UnityEngine.Random.Range(-2f, 2f));

            if (!Physics.CheckSphere(
                relocatePosition,
                0.5f,
                layerMask))
            {
                newPetPos = relocatePosition;
                break;
            }
        }

        RoomHelper.m_Instance.m_BossBuddyCombatant.m_Transform.position = newPetPos;
        GameObject.Destroy(Instantiate(ScriptReferenceConnector.Instance.m_EvilPetArriveEffect, RoomHelper.m_Instance.m_BossBuddyCombatant.m_Transform.position, Quaternion.identity), 3f);
        RoomHelper.m_Instance.m_BossBuddyCombatant.m_GameObject.SetActive(true);
        // After reactivation, the buddy's AI is restarted, it targets the player as last attacker,
        // and its health bar is reloaded.
        RoomHelper.m_Instance.m_BossBuddyCombatant.GetComponent<AIManager>().EnableAI();
        RoomHelper.m_Instance.m_BossBuddyCombatant.LastAttackedByChangedEvent(PlayerCombatant.m_Instance);
        RoomHelper.m_Instance.m_BossBuddyCombatant.GetComponent<AIDetection>().StartPetBlockingCheck();
        RoomHelper.m_Instance.m_BossBuddyCombatant.TutorialReloadHealthBar();
    }
	
	public override void Initialise(AIManager a_AIManager)
	{
		base.Initialise(a_AIManager);
	}
	
	private void Update()
	{
		if (m_IsEnabled)
		{
			if (m_AIManager != null)
			{
				StartCoroutine(DoSkill());
				// Disabling immediately means one activation starts exactly one DoSkill coroutine.
				StopAI();
			}
		}
	}
	
	IEnumerator DoSkill()
	{
		yield return new WaitForSeconds(1f);
		DoSkillNoCoroutine();
	}
	
	void DoSkillNoCoroutine()
	{
        // The beam-out runs only if the buddy is still active a second after activation. The skill
        // below fires either way.
        if (RoomHelper.m_Instance.m_BossBuddyCombatant.m_GameObject.activeSelf)
        {
            StartCoroutine(CritterBeamOut());
        }
        m_LastBeamOutTime = scrTimeKeeper.Instance.f_time;
		// Fires the tag last chosen by ChanceForBehaviour with no SkillInput.
		m_AIManager.GetCombatant().DoSkill(m_SkillTag, null);
	}
}
