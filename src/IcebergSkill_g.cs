/*
 * Drops an iceberg on the nearest valid enemy around the targeted point. StartSkill records the
 * point, and UseIce searches outward from it. The search rejects allies, towers, pets, switch
 * objects and names with the Drina prefix, then moves the point onto the chosen combatant,
 * disables its collider and spawns the iceberg prefab at height 0.6. The prefab's
 * IcebergSkillInstance receives the lifetime, level-bonused damages, modifiers, owner, target and
 * skill level, plus a zero-damage attack instance that enables it.
 */
using UnityEngine;
using System.Collections.Generic;

public class IcebergSkill_g : Skill_2
{
    public GameObject m_IcebergPrefab;
    public float m_IcebergLifetime = 7.0f;
    public float m_IcebergDamage = 3f; //Centre ice
    public float m_IceShardDamage = 1f;
    public Vector3 m_IceColliderScale = new Vector3(1f,1f,1f);
    public string m_ExplodeSoundTag;

    private Vector3 m_TargetPosition;

    public IcebergSkill_g()
    {
    }

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
    {
        this.m_IcebergLifetime = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_IcebergLifetime", this.m_IcebergLifetime, false);
        this.m_IcebergDamage = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_IcebergDamage", this.m_IcebergDamage, false);
        this.m_IceShardDamage = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_IceShardDamage", this.m_IceShardDamage, false);
        base.ReceiveOverrideDictionary(a_Overrides);
    }

    protected void UseIce()
    {
        this.PetSkillTriggered(true);
        m_Owner.m_AnimManager.PlaySkillAnimation("Heal", 1f);
        Vector3 _posToSpawn; 
        Combatant _taTarg = null;
        bool _found = false;
        // Searches at radii 0.25, 1.25 and 2.25. The search stops at the smallest radius that
        // holds a candidate, so a nearer foe is preferred over farther ones.
        for (int j = 0; j < 3 && !_found; j++)
        {
            // The radius is j plus 0.25, and the search uses a fixed layer mask. Bells and
            // portcullis switches are skipped.
            Collider[] _cols = Physics.OverlapSphere(this.m_TargetPosition, (float)j + 0.25f, 2101248);
            for (int i = 0; i < _cols.Length; i++)
            {
                if (_cols[i].GetComponent<BellBehaviour>() != null || _cols[i].GetComponent<PortcullisSwitch>() != null)
                    continue;
                _taTarg = _cols[i].GetComponent<Combatant>();
                // The owner and towers are skipped. Pets are passed over as well, since only a
                // non-pet combatant ends the search.
                if (_taTarg == m_Owner || _taTarg is TowerCombatant)
                    continue;
                if (_taTarg != null && !(_taTarg is PetCombatant))
                {
                    _found = true;
                    break;
                }
            }
        }
        // Returns without spawning when nothing was found, or when the last examined combatant is
        // an ally, a tower or named with the Drina prefix. The animation and pet trigger above
        // have already run.
        if (_taTarg == null || _taTarg.m_Allegiance == this.m_Owner.m_Allegiance || _taTarg.name.StartsWith("Drina") || _taTarg is TowerCombatant)
        {
            return;
        }
        this.m_TargetPosition = _taTarg.m_Transform.position;
        _posToSpawn = this.m_TargetPosition;
			
        // Disable collider for icebreg spawn effect
        _taTarg.GetComponent<Collider>().enabled = false;
        
        // Height is fixed at 0.6 whatever the target's y.
        _posToSpawn = new Vector3(_posToSpawn.x, 0.6f, _posToSpawn.z);
        GameObject _ib = UnityEngine.Object.Instantiate<GameObject>(this.m_IcebergPrefab, _posToSpawn, Quaternion.identity);

        // Scale comes from m_IceColliderScale, and the position is set again after Instantiate.
        _ib.transform.localScale = m_IceColliderScale;
        _ib.transform.position = _posToSpawn;
        
        IcebergSkillInstance _ibsi = _ib.GetComponent<IcebergSkillInstance>();

        // The centre ice damage and the shard damage each take the level bonus.
        float _fIcebergDmg = PlayerBaseCombatData.CalculateBonusForLevel(this.m_Owner.GetLevel(), m_IcebergDamage, 0.2f);
        float _fShardDmg = PlayerBaseCombatData.CalculateBonusForLevel(this.m_Owner.GetLevel(), m_IceShardDamage, 0.2f);
        _ibsi.Initialise(m_IcebergLifetime, _fIcebergDmg, m_SkillDamageModifier, m_DamageRandomFactor, _fShardDmg, m_Owner, _taTarg, m_SkillLevel);
        _ibsi.m_ExplodeSoundTag = m_ExplodeSoundTag;
        AttackInstance _atk = new AttackInstance();
        _atk.m_Owner = m_Owner;
        _atk.m_Allegiance = m_Owner.m_Allegiance;
        _atk.m_FinalDamage = (_atk.m_PureDamage = (0f));
        _atk.m_AllowFriendlyFire = false;
        // The attack carries zero damage and no friendly fire. The damage values were already
        // passed through Initialise.
        _ibsi.EnableSkillInstance(_atk);
    }

    public override string[] GetAllSkillSounds()
    {
        List<string> _returnList = new List<string>(base.GetAllSkillSounds());

        // Adds the explosion sound so it is listed with the base skill's sounds.
        _returnList.Add(m_ExplodeSoundTag);

        return _returnList.ToArray();
    }

    public override void StartSkill(SkillInput a_SkillInput)
    {
        base.StartSkill(a_SkillInput);
        m_TargetPosition = a_SkillInput.m_TargetedPostion ;

    }

}
