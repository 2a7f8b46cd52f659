/*
 * Moves a thrown rock in a straight line and damages the first valid enemy it touches. Initialise
 * sets the owner and damage rate. Throw fixes the direction and starts both the movement in Update
 * and a ten-second lifetime, and OnCollisionEnter ignores contacts until Throw has run.
 */
using UnityEngine;

public class MonkeyRockTossInstance : MonoBehaviour
{
    public float m_Speed = 5f;

    protected Vector3 m_Direction;
    float m_StartTime;
    protected float m_DamagePerLevel;
    protected float m_MaxDuration = 10f;
    public float m_RotationSpeedMultiplier = 100f;
    protected bool m_Thrown = false;
    Transform m_Transform;
    Combatant m_Owner;

    private void Awake()
    {
        m_Transform = transform;
    }

    public void Initialise(Combatant a_Owner, float a_DamagePerLevel)
    {
        this.m_Owner = a_Owner;
        this.m_DamagePerLevel = a_DamagePerLevel;
    }

    public void Throw(Vector3 a_Direction)
    {
        m_Direction = a_Direction;
        m_Thrown = true;
        m_StartTime = Time.timeSinceLevelLoad;
    }

    private void Update()
    {
        if (m_Thrown)
        {
            Vector3 currentPosition = m_Transform.position;
            // Movement uses scrTimeKeeper's delta time: at the default speed of 5 the rock covers
            // 5 units per second of that clock, while the lifetime check below uses
            // Time.timeSinceLevelLoad.
            Vector3 amountToMove = m_Direction * scrTimeKeeper.Instance.f_deltaTime * m_Speed;
            currentPosition += amountToMove;
            m_Transform.position = currentPosition;

            float rotationAmount = scrTimeKeeper.Instance.f_deltaTime * m_Speed * m_RotationSpeedMultiplier;
            // Spin is about the rock's local X axis and does not change its path, since movement
            // uses the stored world direction; the default values give 500 degrees per second.
            m_Transform.Rotate(rotationAmount, 0, 0);

            // If it's been a while since we threw it, be sure to kill it off:
            if (Time.timeSinceLevelLoad > m_StartTime + m_MaxDuration)
            {
                DestroyRock();
            }
        }
    }

    private void OnCollisionEnter(Collision a_Other)
    {
        if (m_Thrown)
        {
            Combatant target = Helper.GetComponentInHierarchyUp<Combatant>(a_Other.gameObject);
            // Only a combatant other than the owner, on another allegiance and not a pet, takes
            // damage and destroys the rock; other contacts leave it flying.
            if (target != null && target != m_Owner
                && target.m_Allegiance != m_Owner.m_Allegiance
                && !(target is PetCombatant))
            {
                // Get the final damage
                float finalDamage = m_Owner.CalculateSkillStat(m_Owner.m_Level, m_DamagePerLevel, false);

                AttackInstance attack = new AttackInstance();
                attack.m_Allegiance = m_Owner.m_Allegiance;
                attack.m_AllowFriendlyFire = false;
                attack.m_Owner = m_Owner;
                attack.m_Target = target;
                attack.m_FinalDamage = finalDamage;
                attack.m_PureDamage = finalDamage;

                target.GetAttacked(attack, false);

                DestroyRock();
            }
        }
    }

    void DestroyRock()
    {
        Destroy(gameObject);
    }
}
