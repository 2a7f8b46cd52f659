/*
 * Encases a target combatant in an ice block for m_Duration, then breaks the block, frees the
 * target and fires a ring of ice shards. Initialise records the target's rotation, height and
 * health bar position, then freezes it through FreezeDefrostEnemy. It also registers the block in
 * the room manager's m_Icebergs under the owner's ID. While enabled, Update pins the target to the
 * block. On expiry it defrosts the target, spawns shards, plays effects and destroys the block;
 * OnDestroy then drops the registration. For a frozen player, the master client sends the block
 * position in FixedUpdate, and other clients receive it through SyncPosition and follow it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IcebergSkillInstance : SkillInstance
{
    private int m_SkillLevel;
    private Combatant m_Owner;
    private int m_OwnerID;                          // Photon ID
    private float m_CollideMaxDamage;
    private float m_ShardDamage;
    private float m_MaxVelocity = 5f;
    private Rigidbody m_Rigidbody;
    private Collider m_Collider;
    private Transform m_Transform;
    private bool m_Shoving;
    private float m_CubeScale = 0.5f;
    public GameObject m_IceShardProjectilePrefab;
    public GameObject m_IceBreakEffectPrefab;
    public GameObject m_IceBreakShardsEffectPrefab;
    public GameObject m_IceAppearEffectPrefab;
    protected float m_DamageRandomFactor;
    public GameObject m_SittingPenguinPrefab;
    protected Transform m_SittingPenguin;
    protected Vector3 m_PenguinDirection;
    public string m_ExplodeSoundTag;
    private Vector3 m_NetworkPosition;
    private bool m_NetworkSynced;
    protected Combatant m_TargetEnemy;
    protected float m_OldSpeed;
    protected Quaternion m_TargetEnemyInitialRotation;
    protected float m_TargetEnemyInitialYPosition;
    protected float m_TargetEnemyHealthBarInitialYPosition;
    protected float m_TargetEnemyHealthBarInitialLocalYPosition;
    protected Transform m_TargetenemyHealthBar;

    private int m_NumberOfShards = 8;
    protected float m_DamageModifier = 1f;
    public float m_PenguinAppearDelay = 1f;
    public Vector3 m_PenguinOffset = new Vector3(0f, 0.5f, 0f);

    public void Initialise(float a_Delay, float a_CollideDamage, float a_fDamageModifier, float a_fDamageRandomFactor, float a_ShardDamage, Combatant a_Owner, Combatant a_TargetEnemy, int a_SkillLevel = 1)
    {
        m_Duration = a_Delay;
        m_Owner = a_Owner;
        if (m_Owner != null)
        {
            m_OwnerID = m_Owner.m_MultiplayerCombatantID;
        }
        // Only the first block per owner ID is registered; a later one for the same owner leaves
        // the existing entry in place. With a null owner the ID stays 0.
        if ((MultiplayerRoomManager_Base.Instance != null) && (!MultiplayerRoomManager_Base.Instance.m_Icebergs.ContainsKey(m_OwnerID)))
        {
            MultiplayerRoomManager_Base.Instance.m_Icebergs.Add(m_OwnerID, this);
        }
        m_SkillLevel = a_SkillLevel;
        m_CollideMaxDamage = a_CollideDamage;
        m_ShardDamage = a_ShardDamage;
        m_DamageModifier = a_fDamageModifier;
        m_DamageRandomFactor = a_fDamageRandomFactor;

        m_Rigidbody = GetComponent<Rigidbody>();
        m_Collider = GetComponent<Collider>();
        m_Transform = transform;

        m_TargetEnemy = a_TargetEnemy;
        // These starting values are what FreezeDefrostEnemy restores when the block breaks, so
        // they are read before Update starts moving the target.
        m_TargetEnemyInitialRotation = m_TargetEnemy.m_Transform.rotation;
        m_TargetEnemyInitialYPosition = m_TargetEnemy.m_Transform.position.y;
        m_TargetenemyHealthBar = m_TargetEnemy.m_Transform.Find("HealthBar");
        if (m_TargetenemyHealthBar != null)
        {
            m_TargetEnemyHealthBarInitialYPosition = m_TargetenemyHealthBar.position.y;
            m_TargetEnemyHealthBarInitialLocalYPosition = m_TargetenemyHealthBar.localPosition.y;
        }
        FreezeDefrostEnemy(false);

        GameObject effect = Instantiate(m_IceAppearEffectPrefab, m_Transform.position, Quaternion.identity) as GameObject;
        effect.transform.parent = m_Transform;
        Destroy(effect, 3f);

        // m_Owner must be set here, since DirectionFromPlayer reads the owner's position.
        m_PenguinDirection = DirectionFromPlayer();
    }

    protected IEnumerator DelayedPenguinAppear()
    {
        yield return new WaitForSeconds(m_PenguinAppearDelay);
        // The penguin sits 0.55 units against m_PenguinDirection, on the side away from the owner,
        // and faces that way. An owner north of the block puts it 0.55 units south, looking south.
        // The += changes the field itself, so a second run would shift it again.
        m_PenguinOffset += m_PenguinDirection * -0.55f;
        m_SittingPenguin = (Instantiate(m_SittingPenguinPrefab, m_Transform.position + m_PenguinOffset, Quaternion.identity) as GameObject).transform;
        m_SittingPenguin.parent = m_Transform;
        m_SittingPenguin.LookAt(m_SittingPenguin.position - m_PenguinDirection);
        Skill_2.ShowPetQuickTeleportEffect(m_SittingPenguin, false);
    }

    public void Trigger(Collider other)
    {
        OnTriggerEnter(other);
    }

    protected override void OnTriggerEnter(Collider other)
    {
        // Below skill level 2 contacts do nothing. The owner touching the block starts shoving,
        // and any other combatant takes collision damage scaled by the block's speed over
        // m_MaxVelocity. A maximum of 100 at speed 2.5 gives 50 before CalculateSkillStat, and
        // speeds above 5 give more than the maximum.
        if (m_IsEnabled && m_SkillLevel > 0)
        {
            Combatant combatant = other.GetComponentInChildren<Combatant>();
            if (combatant != null)
            {
                if (combatant == m_Owner && m_SkillLevel >= 2)
                {
                    m_Shoving = true;
                }
                else if (m_SkillLevel >= 2)
                {
                    AttackInstance atk = new AttackInstance();
                    atk.m_Owner = m_Owner;
                    atk.m_Allegiance = m_Owner.m_Allegiance;
                    atk.m_AllowFriendlyFire = false;
                    float fDamage = m_CollideMaxDamage * (m_Rigidbody.velocity.magnitude / m_MaxVelocity);
                    atk.m_PureDamage = atk.m_FinalDamage = Mathf.CeilToInt(m_Owner.CalculateSkillStat(m_Owner.m_Level, fDamage, false));
                    combatant.GetAttacked(atk, false);
                }
            }
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        if (m_IsEnabled)
        {
            Combatant combatant = other.GetComponentInChildren<Combatant>();
            if (combatant != null)
            {
                // Only the owner leaving ends the shove.
                if (combatant == m_Owner)
                {
                    m_Shoving = false;
                }
            }
        }
    }

    protected override void Update()
    {
        if (m_IsEnabled)
        {
            // Animation speed and rotation are reapplied every frame so the target stays still
            // while frozen.
            m_TargetEnemy.m_AnimManager.UpdateAttackAnimationSpeed(0f);
            if(!(m_TargetEnemy is PlayerCombatant))
            {
                // Non-player targets are parked 10 units below the block; players are placed by
                // the network branch below instead.
                m_TargetEnemy.m_Transform.position = m_Transform.position - Vector3.up * 10f;
            }
            m_TargetEnemy.m_Transform.rotation = m_TargetEnemyInitialRotation;
            if (m_TargetenemyHealthBar != null)
            {
                // The health bar follows the block horizontally but keeps its original height.
                m_TargetenemyHealthBar.transform.position = new Vector3(m_Transform.position.x, m_TargetEnemyHealthBarInitialYPosition, m_Transform.position.z);
            }

            if (scrTimeKeeper.Instance.f_time > (m_StartTime + m_Duration))
            {
                // Disabling first keeps this expiry branch from running again before Destroy takes
                // effect.
                m_IsEnabled = false;

                FreezeDefrostEnemy(true);

                // Create and fire ice shards
                if(m_SkillLevel >= 1)
                {
                    // Shards need only skill level 1, while collision damage needs level 2.
                    for (int i = 0; i < m_NumberOfShards; ++i)
                    {
                        CreateShardProjectile(i, m_DamageModifier, m_DamageRandomFactor);
                    }
                }

                if (m_SittingPenguin != null)
                {
                    Skill_2.ShowPetQuickTeleportEffect(m_SittingPenguin, false);
                }

                // Create breaking effect
                GameObject effect = Instantiate(m_IceBreakEffectPrefab, m_Transform.position, Quaternion.identity) as GameObject;
                Destroy(effect, 3f);

                if (!string.IsNullOrEmpty(m_ExplodeSoundTag))
                {
                    SoundManager.Instance.PlaySound(m_ExplodeSoundTag, transform.position, 0f, false);
                }

                Destroy(gameObject);
            }
            else
            {
                // Sync player transforms, used for multiplayer
                if (m_TargetEnemy is PlayerCombatant)
                {
                    // A non-master client eases toward the last received position by deltaTime
                    // times the manager's lerp amount each frame. Until the first SyncPosition
                    // arrives, it leaves the player where it is. The master places the player at
                    // its own block position.
                    if (!PhotonNetwork.isMasterClient && m_NetworkSynced)
                    {
                        transform.position = Vector3.Lerp(m_Transform.position, m_NetworkPosition, Time.deltaTime * MultiplayerPhotonManager.Instance.m_MultiplayerEnemyLerpAmount);
                    }

                    if (PhotonNetwork.isMasterClient || m_NetworkSynced)
                    {
                        m_TargetEnemy.m_Transform.position = transform.position;
                    }
                }
            }
        }
    }

    void OnDestroy()
    {
        if ((MultiplayerRoomManager_Base.Instance != null) && MultiplayerRoomManager_Base.Instance.m_Icebergs.ContainsKey(m_OwnerID))
        {
            MultiplayerRoomManager_Base.Instance.m_Icebergs.Remove(m_OwnerID);
        }
    }

    protected void FixedUpdate()
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (m_IsEnabled && m_Shoving)
            {
                PlayerShove();
            }

            // The position is sent every physics step while the block exists, whether or not it is
            // enabled.
            MultiplayerPhotonManager.Instance.SyncIcecube(m_OwnerID, transform.position);
        }
    }

    protected void PlayerShove()
    {
        if (PhotonNetwork.isMasterClient)
        {
        }
    }

    public void SyncPosition(Vector3 a_Position)
    {
        m_NetworkPosition = a_Position;
        m_NetworkSynced = true;
    }

    protected Vector3 DirectionFromPlayer()
    {
        Vector3 direction = Vector3.zero;

        // The z axis is tested before x, and m_CubeScale of 0.5 acts as a dead band. An owner 1
        // unit ahead in z gives forward. One 0.3 off in z and 2 to the right gives right. One
        // within 0.5 on both axes gives zero.
        if (m_Owner.m_Transform.position.z > (m_Transform.position.z + m_CubeScale))
        {
            direction = Vector3.forward;
        }
        else if (m_Owner.m_Transform.position.z < (m_Transform.position.z - m_CubeScale))
        {
            direction = Vector3.back;
        }
        else if (m_Owner.m_Transform.position.x > (m_Transform.position.x + m_CubeScale))
        {
            direction = Vector3.right;
        }
        else if (m_Owner.m_Transform.position.x < (m_Transform.position.x - m_CubeScale))
        {
            direction = Vector3.left;
        }

        return direction;
    }

    protected void CreateShardProjectile(int a_Direction, float a_fDamageModifier, float a_fDamageRandomFactor)
    {
        GameObject projectile = Instantiate(m_IceShardProjectilePrefab, m_Transform.position, Quaternion.identity) as GameObject;

        // Shards ignore the frozen target's collider, and the target is also passed to
        // EnableSkillInstance as the ignore target.
        Physics.IgnoreCollision(m_TargetEnemy.GetComponent<Collider>(), projectile.GetComponent<Collider>());
        

        LinearRangedSkillInstance instance = projectile.GetComponent<LinearRangedSkillInstance>();

        AttackInstance atk = new AttackInstance();

        atk.m_Owner = m_Owner;
        atk.m_Allegiance = m_Owner.m_Allegiance;
        atk.m_AllowFriendlyFire = false;

        // Shard damage is CalculateSkillStat on m_ShardDamage times the modifier, randomized by up
        // to plus or minus the factor, doubled for a player owner with m_DoubleDamage, then
        // rounded up. A value of 20 with modifier 1.5 and a roll of 0.1 gives 33.
        float fDamage = m_Owner.CalculateSkillStat(m_Owner.m_Level, m_ShardDamage, false) * a_fDamageModifier;
        fDamage += fDamage * Random.Range(-a_fDamageRandomFactor, a_fDamageRandomFactor);
        
        if ((m_Owner != null) && (m_Owner is PlayerCombatant) && ((m_Owner as PlayerCombatant).m_DoubleDamage))
        {
            fDamage *= 2f;
        }

        atk.m_PureDamage = atk.m_FinalDamage = Mathf.CeilToInt(fDamage);

        // With 8 shards each index adds 45 degrees, and (sin, 0, cos) makes index 0 point along +z
        // and index 2 along +x. Each shard starts 0.7 units out along its direction.
        float angle = (float)a_Direction * (360/(float)m_NumberOfShards);
        instance.m_TravelDir = new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), 0, Mathf.Cos(angle * Mathf.Deg2Rad));
        instance.gameObject.transform.position += (instance.m_TravelDir * 0.7f);
        instance.EnableSkillInstance(atk, m_TargetEnemy);
    }

    public void ArrowBreak(float a_TimeToHit)
    {
        if (m_SkillLevel >= 3)
        {
        }
    }

    protected void FreezeDefrostEnemy(bool a_isDefrosting)
    {
        // The argument is true when defrosting: the target's collider, mesh and selection ring are
        // off while frozen and back on afterwards.
        m_TargetEnemy.GetComponent<Collider>().enabled = a_isDefrosting;

        HideEnemy(a_isDefrosting);
        m_TargetEnemy.HideShowSelectionRing(a_isDefrosting);

        if (!a_isDefrosting)
        {
            m_TargetEnemy.m_AnimManager.UpdateAttackAnimationSpeed(0f);

            if (m_TargetEnemy.AIManager != null)
            {
                m_TargetEnemy.AIManager.DisableAI();
            }

            // A frozen player has current actions interrupted and loses movement, attacks, skills,
            // damage intake and regeneration.
            if (m_TargetEnemy is PlayerCombatant)
            {
                PlayerCombatant pc = (m_TargetEnemy as PlayerCombatant);
                pc.InterruptCurrentActions();
                pc.m_CanMoveWithMouse = false;
                pc.m_CanDoMeleeAttack = false;
                pc.m_CanDoRangedAttack = false;
                pc.m_CanDoSkill = false;
                pc.m_CanTakeDamage = false;
                pc.PreventRegen = true;
                pc.m_IsFrozen = true;
            }
        }
        else
        {
            m_TargetEnemy.m_AnimManager.UpdateAttackAnimationSpeed(1f);

            if (m_TargetEnemy.AIManager != null)
            {
                m_TargetEnemy.AIManager.EnableAI();
            }

            // A player who died while frozen keeps these restrictions.
            if (m_TargetEnemy is PlayerCombatant && !m_TargetEnemy.IsDead())
            {
                PlayerCombatant pc = (m_TargetEnemy as PlayerCombatant);
                pc.m_CanMoveWithMouse = true;
                pc.m_CanDoMeleeAttack = true;
                pc.m_CanDoRangedAttack = true;
                pc.m_CanDoSkill = true;
                pc.m_CanTakeDamage = true;
                pc.PreventRegen = false;
                pc.m_IsFrozen = false;
            }

            // Non-networked targets are dropped at the block's x and z at their original height,
            // while networked players are left where the network put them. The health bar returns
            // to its recorded local height with x and z zeroed.
            if (!(m_TargetEnemy is PlayerCombatant) || ((m_TargetEnemy is PlayerCombatant) && !(m_TargetEnemy as PlayerCombatant).IsNetworkedPlayer))
            {
                m_TargetEnemy.m_Transform.position = new Vector3(m_Transform.position.x, m_TargetEnemyInitialYPosition, m_Transform.position.z);
            }
            if (m_TargetenemyHealthBar != null)
            {
                m_TargetenemyHealthBar.localPosition = new Vector3(0, m_TargetEnemyHealthBarInitialLocalYPosition, 0);
            }
        }
    }

    // Hides enemy mesh
    protected void HideEnemy(bool a_Show)
    {
        SkinnedMeshRenderer[] renderers = m_TargetEnemy.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < renderers.Length; ++i)
        {
            // Because of the break, only the first renderer whose name lacks "bile" or "Bile" is
            // switched; true shows it and false hides it.
            if (!renderers[i].name.Contains("bile") && !renderers[i].name.Contains("Bile"))
            {
                renderers[i].enabled = a_Show;
                break;
            }
        }
    }
}
