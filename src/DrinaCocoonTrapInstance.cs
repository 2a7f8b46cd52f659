/*
 * A boss trap that shows a warning zone, waits m_WarningDuration, then spawns its effect, plays a
 * sound and stuns any player combatant inside a smaller radius for m_StunDuration. Each hit player
 * also causes the pet to be stunned and a success to be reported to DrinaPhaseController.
 * Everything starts from Start through one coroutine, and the object is destroyed shortly after
 * the strike.
 */
using UnityEngine;
using System.Collections;

public class DrinaCocoonTrapInstance : MonoBehaviour
{
    public GameObject m_TrapEffectPrefab;
    public GameObject m_WarningZonePrefab;
    public GameObject m_WebPrisonPrefab;
	
	public AudioClip m_SFX_CocoonTrigger;
	
    protected Transform m_Transform;

    public float m_WarningDuration = 2.5f;
    public float m_Radius = 3.5f;
    public float m_StunDuration = 10.0f;

    protected void Start()
    {
        m_Transform = transform;

        Vector3 v3ModdedPosition = m_Transform.position;
        // Lifts the trap 0.1 units, so the warning and effect spawned at this position sit
        // slightly above it.
        v3ModdedPosition.y += 0.1f;
        m_Transform.position = v3ModdedPosition;

        StartCoroutine(TrapCoroutine());
    }
	
	protected IEnumerator TrapCoroutine()
    {
        GameObject warningGO = Instantiate(m_WarningZonePrefab, m_Transform.position, Quaternion.identity) as GameObject;
        // The particle size is set to the diameter: radius 3.5 gives 7.
        warningGO.GetComponentInChildren<ParticleSystem>().startSize =  m_Radius * 2;
        warningGO.transform.parent = m_Transform;
        
        yield return new WaitForSeconds(m_WarningDuration);

        Destroy(warningGO);
        GameObject go = Instantiate(m_TrapEffectPrefab, transform.position, Quaternion.identity) as GameObject;
        go.transform.parent = transform;
		
		DrinaPhaseController.PlaySound(m_SFX_CocoonTrigger, m_Transform.position);
		
        TestAttack();

        yield return new WaitForSeconds(0.2f);

        // After the 0.2 second wait the object is queued for destruction 2 seconds later, about
        // 2.2 seconds after the strike.
        Destroy(this.gameObject, 2f);

    }

    protected void TestAttack()
    {
        // The hit check uses a radius 1.5 smaller than the warning: 3.5 becomes 2.0. The 4096
        // layer mask limits which colliders are returned.
        Collider[] sphere = Physics.OverlapSphere(m_Transform.position, m_Radius - 1.5f, 4096);
        for (int i = 0; i < sphere.Length; ++i)
        {
             // Only a Combatant on the collider's own object is found, not one in its children.
             Combatant combatant = sphere[i].GetComponent<Combatant>();
             if (combatant != null && combatant is PlayerCombatant)
             {
                 combatant.GetAttacked(MakeAttackInstance(combatant), false);
                 // The pet gets the same stun whenever the player is caught, wherever the pet is
                 // standing.
                 PetManager.m_Instance.m_PetCombatant.GetAttacked(MakeAttackInstance(PetManager.m_Instance.m_PetCombatant), false);

                 DrinaPhaseController.ReportSuccessfulCocoon();
             }
        }
    }

    /// <summary>
    /// Builds a zero-damage stun that refreshes rather than stacks, and as a side effect spawns a
    /// web prison on the target that is destroyed when the stun ends.
    /// </summary>
    protected AttackInstance MakeAttackInstance(Combatant a_Target)
    {
        AttackInstance atk = new AttackInstance();
        atk.m_Owner = DrinaPhaseController.drinaCombatant;
        atk.m_Allegiance = atk.m_Owner.m_Allegiance;
        atk.m_FinalDamage = atk.m_PureDamage = 0.0f;
        atk.m_AllowFriendlyFire = false;

        atk.m_Conditions = new Condition[1];

        KnockbackStunCondition condition = new KnockbackStunCondition();

        condition.m_Actions = new ConditionAction[1];
        condition.m_Actions[0] = new StatusChangeAction(StatusChangeTypes.STUN, m_StunDuration);
        condition.m_ConditionLength = m_StunDuration;
        condition.m_isHidden = false;
        condition.m_IsBuff = false;
        condition.m_DoesStack = false;
        condition.m_StacksInPower = false;
        condition.m_RefreshDuration = true;
        condition.m_ConditionIntensity = 0.0f;
        condition.m_ChanceToOccur = 1.0f;
        condition.m_Target = a_Target;
        condition.m_ConditionID = "stun";

        atk.m_Conditions[0] = condition;

        // The web is placed 1 unit above the target and parented to it so it moves with the
        // target.
        GameObject webGo = Instantiate(m_WebPrisonPrefab, a_Target.m_Transform.position + Vector3.up * 1f, Quaternion.identity) as GameObject;
        webGo.transform.parent = a_Target.m_Transform;

        Destroy(webGo, m_StunDuration);

        return atk;
    }
}
