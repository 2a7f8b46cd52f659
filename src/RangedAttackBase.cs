/*
 * Base for ranged attacks, holding their shared setup and collision routing. StartAttack records
 * the owner, start position, normalised direction and target, looks up the scene's scrTimeKeeper,
 * then calls the virtual InitialiseRangedAttack. Trigger contacts with an AttackableObject go to
 * the virtual OnHitAttackableUnit. This base class moves nothing and deals no damage itself.
 */
using UnityEngine;

public class RangedAttackBase : MonoBehaviour 
{
    public float m_Speed = 5.0f;
    public float m_Lifetime = -1.0f;
    public AttackableObject m_Owner;
    public UnitAgent m_OwnerUnitAgent;
    public Vector3 m_StartPosition;
    public Vector3 m_Direction;
    public GameObject m_Target;
    public scrTimeKeeper m_TimeKeeper;
    public int m_MinDamage = 5;
    public int m_MaxDamage = 10;

    protected float m_LivedFor;

    public void StartAttack(AttackableObject owner, UnitAgent ownerUnitAgent, Vector3 startPosition, Vector3 direction, GameObject target)
    {
        m_Owner = owner;
        m_OwnerUnitAgent = ownerUnitAgent;
        m_StartPosition = startPosition;
        this.transform.position = m_StartPosition;
        m_Direction = direction;
        // Normalised in place to length 1; a zero vector stays zero.
        m_Direction.Normalize();
        m_Target = target;
        // Searches the scene on every call; the result is null if no scrTimeKeeper exists.
        m_TimeKeeper = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
        // Runs last, so overrides see every field already set.
        InitialiseRangedAttack();
    }

    protected virtual void InitialiseRangedAttack()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        AttackableObject unit = other.GetComponent<AttackableObject>();
        // Colliders without an AttackableObject are ignored.
        if(unit != null)
        {
            OnHitAttackableUnit(unit);
        }
    }

    protected virtual void OnHitAttackableUnit(AttackableObject unitHit)
    {

    }
}
