/*
 * A boss trap that plays a sound when it appears, shows a warning zone for m_WarningDuration, then
 * spawns its effect and gives any player combatant within half of m_Radius a zero-damage
 * move-speed slow. Each caught player also causes the pet to be slowed. All the timing runs in one
 * coroutine started from Start, and the object is destroyed about 2.2 seconds after the strike.
 */
using UnityEngine;
using System.Collections;

public class DrinaWebTrapInstance : MonoBehaviour
{
    public GameObject m_TrapEffectPrefab;
    public GameObject m_WarningZonePrefab;
    protected Transform m_Transform;
	
	public AudioClip m_SFX_TrapAppear;
	
    public float m_WarningDuration = 1.5f;
    
    /// <summary>
    /// Passed as the MOVE_SPEED value of the slow's stat change.
    /// </summary>
    public float m_SlowMagnitude = 0.25f;
    public float m_SlowDuration = 3.0f;
    public float m_Radius = 2.0f;


    protected void Start()
    {
        m_Transform = transform;
        
        Vector3 v3ModdedPosition = m_Transform.position;
        v3ModdedPosition.y += 0.1f;
        m_Transform.position = v3ModdedPosition;
		
		DrinaPhaseController.PlaySound(m_SFX_TrapAppear, m_Transform.position);
        
        StartCoroutine(TrapCoroutine());
    }
	
	protected IEnumerator TrapCoroutine()
    {
        GameObject warningGO = Instantiate(m_WarningZonePrefab, m_Transform.position, Quaternion.identity) as GameObject;
        // The particle size equals the diameter: radius 2 gives 4.
        warningGO.GetComponentInChildren<ParticleSystem>().startSize =  m_Radius * 2;
        warningGO.transform.parent = m_Transform;
        
        yield return new WaitForSeconds(m_WarningDuration);

        Destroy(warningGO);
        GameObject go = Instantiate(m_TrapEffectPrefab, transform.position, Quaternion.identity) as GameObject;
        go.transform.parent = transform;

        TestAttack();
        yield return new WaitForSeconds(0.2f);

        Destroy(this.gameObject, 2f);

    }

    protected void TestAttack()
    {
        // The hit radius is half of m_Radius: 2.0 becomes 1.0, a quarter of the warning's
        // diameter.
        Collider[] sphere = Physics.OverlapSphere(m_Transform.position, m_Radius * 0.5f, 4096);
        for (int i = 0; i < sphere.Length; ++i)
        {
             Combatant combatant = sphere[i].GetComponent<Combatant>();
             if (combatant != null && combatant is PlayerCombatant)
             {
                 combatant.GetAttacked(MakeAttackInstance(), false);
                 // The pet is slowed whenever the player is caught, wherever the pet is.
                 PetManager.m_Instance.m_PetCombatant.GetAttacked(MakeAttackInstance(), false);
             }
        }
    }

    /// <summary>
    /// A new attack is built for each target, so no two targets share the same instance or
    /// condition.
    /// </summary>
    protected AttackInstance MakeAttackInstance()
    {
        AttackInstance atk = new AttackInstance();
        atk.m_Owner = DrinaPhaseController.drinaCombatant;
        atk.m_Allegiance = atk.m_Owner.m_Allegiance;
        atk.m_FinalDamage = atk.m_PureDamage = 0.0f;
        atk.m_AllowFriendlyFire = false;

        atk.m_Conditions = new Condition[1];

        SlowDownCondition slowCondition = new SlowDownCondition();
        slowCondition.m_ConditionID = "Drina Web Slow Condition";
        slowCondition.m_ConditionLength = m_SlowDuration;

        slowCondition.m_Actions = new ConditionAction[1];
        StatChangeAction changeStatAction = new StatChangeAction("MOVE_SPEED", true, m_SlowMagnitude);
        slowCondition.m_Actions[0] = changeStatAction;

        atk.m_Conditions[0] = slowCondition;
        
        return atk;
    }
}
