/*
 * Runs a boss's pet-swap skill. ChanceForBehaviour scores it and picks which skill tag to use.
 * UpdateAI enables it. The next Update starts DoSkill and disables the behaviour again, so each
 * activation fires exactly one skill. One second later, DoSkillNoCoroutine fires the skill and,
 * outside multiplayer while the pet is active, starts CritterBeamOut. That coroutine hides the
 * boss's pet for PET_COOLDOWN_TIME seconds, then brings it back on a free spot near the boss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConquerorGenericBehaviour : BaseBehaviour
{
	public string m_SkillTag = "tigerclaw";
	public float m_TriggerChance = 0.8f;
	public float m_LowHealthChanceAdd = 1.5f;
	public int m_SkillLevel;
    protected float m_LastBeamOutTime;

    protected const float PET_COOLDOWN_TIME = 5f;
	
	public override void ReceiveOverrideDictionary(Dictionary<string, System.Object> a_Overrides, string[] a_SkillTags = null)
	{
		// The override value is read as a float with the current level as its default, then
		// rounded to an int.
		m_SkillLevel = Mathf.RoundToInt(GetFloatValueFromDict(a_Overrides, SKILL_LEVEL_TAG, m_SkillLevel));
		
		// The caller must supply at least one tag. The first tag becomes the starting skill, and
		// every tag is registered with the Combatant at the new level.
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
		// The blink colour and blinking start only on the change from disabled to enabled, not on
		// repeated calls while already active.
		if (!m_IsEnabled)
		{				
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
			// Because && binds tighter than ||, this returns 0 in two cases: at full health, or
			// outside multiplayer when there is no RoomHelper or the pet is inactive.
			if (a_Combatant.m_CurrentHealth >= a_Combatant.m_MaxHealth
			   || !Helper.InMultiplayerScene() && (RoomHelper.m_Instance == null || !RoomHelper.m_Instance.m_ConquererPetCombatant.m_GameObject.activeSelf))
			{
				return 0f;
			}
			
			// The cooldown is checked for the previously chosen tag, before this call may switch
			// it. Player 3 units away picks tigerclaw; 6 units away picks getoverhere.
			if (m_AIManager.m_Detection.GetEnemyDetected() && a_Combatant.GetSkill(m_SkillTag).GetCooldownStatus() >= 1f)
			{
				if (Vector3.Distance(PlayerCombatant.m_Instance.m_Transform.position, a_Combatant.m_Transform.position) < 4f)
				{
					m_SkillTag = "tigerclaw";
				}
				else
				{
					m_SkillTag = "getoverhere";
				}
				// A score of 0.8 rises to 2.3 when HasLowHealth is true.
				return m_TriggerChance + (a_Combatant.HasLowHealth() ? m_LowHealthChanceAdd : 0f);
			}
		}
		
		return 0f;
	}

    protected IEnumerator CritterBeamOut()
    {
        GameObject.Destroy(Instantiate(ScriptReferenceConnector.Instance.m_EvilPetDepartEffect, RoomHelper.m_Instance.m_ConquererPetCombatant.m_Transform.position, Quaternion.identity), 3f);
        RoomHelper.m_Instance.m_ConquererPetCombatant.m_GameObject.SetActive(false);

        yield return new WaitForSeconds(PET_COOLDOWN_TIME);

        var newPetPos = RoomHelper.m_Instance.m_ConquererCombatant.m_Transform.position;
        // A sphere of radius 0.5 is tested against layers 12, 14, 15 and 18.
        const int layerMask = 1 << 12 | 1 << 14 | 1 << 15 | 1 << 18;

        // Up to 15 random offsets are tried, each within ±3.5 on x and ±2 on z and lifted 0.05 on
        // y, and the first clear one is taken. If all 15 are blocked, the pet reappears exactly at
        // the boss's position.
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

        RoomHelper.m_Instance.m_ConquererPetCombatant.m_Transform.position = newPetPos;
        GameObject.Destroy(Instantiate(ScriptReferenceConnector.Instance.m_EvilPetArriveEffect, RoomHelper.m_Instance.m_ConquererPetCombatant.m_Transform.position, Quaternion.identity), 3f);
        RoomHelper.m_Instance.m_ConquererPetCombatant.m_GameObject.SetActive(true);
        // Once visible again, the pet's AI is re-enabled and the player is set as its last
        // attacker.
        RoomHelper.m_Instance.m_ConquererPetCombatant.GetComponent<AIManager>().EnableAI();
        RoomHelper.m_Instance.m_ConquererPetCombatant.LastAttackedByChangedEvent(PlayerCombatant.m_Instance);
        RoomHelper.m_Instance.m_ConquererPetCombatant.GetComponent<AIDetection>().StartPetBlockingCheck();
        RoomHelper.m_Instance.m_ConquererPetCombatant.TutorialReloadHealthBar();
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
				// Disabling right after starting the coroutine stops the next frame from starting
				// a second one.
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
        if (!Helper.InMultiplayerScene() && RoomHelper.m_Instance.m_ConquererPetCombatant.m_GameObject.activeSelf)
        {
            StartCoroutine(CritterBeamOut());
        }

        // The time the skill fired is stored from scrTimeKeeper, not Time.
        m_LastBeamOutTime = scrTimeKeeper.Instance.f_time;
		// The skill fires with whichever tag ChanceForBehaviour last chose, and with no
		// SkillInput.
		m_AIManager.GetCombatant().DoSkill(m_SkillTag, null);
	}
}
