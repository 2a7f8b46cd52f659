using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FoxTailSkill_g : Skill_2
{
    public KnockbackStunCondition m_StunConditionTemplate;
    public LayerMask m_ValidTeleportCollisionMask;
    public GameObject m_StunRingPrefab ;
    public float m_TeleportTriggerDelay = 0.1f;
    public float m_StunRadius = 2.5f;
    public float m_StunDuration = 2.0f;
    private Vector3 m_TargetPosition;

    public FoxTailSkill_g()
    {
    }

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
    {
        this.m_TeleportTriggerDelay = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_TeleportTriggerDelay", this.m_TeleportTriggerDelay, false);
        this.m_StunRadius = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_StunRadius", this.m_StunRadius, false);
        this.m_StunDuration = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_StunDuration", this.m_StunDuration, false);
        base.ReceiveOverrideDictionary(a_Overrides);
    }

    public override void Initialise(Combatant a_Owner)
    {
        base.Initialise(a_Owner);
        if (this.m_SkillLevel >= 2)
        {
            this.m_StunDuration = this.m_StunDuration * 1.5f;
        }
        if (this.m_SkillLevel >= 3)
        {
            this.m_Cooldown = this.m_Cooldown * 0.5f;
        }
    }

    protected void UseTail()
    {
        this.m_PetGameObject.GetComponent<Collider>().enabled = true;
        StopCoroutine("FoxJumpMotion");
        ShowParticleEffect();
        SeriouslyEnablePet();
        PetSkillTriggered(true);
        if (this.m_TeleportTriggerDelay < 0.1f)
            this.m_TeleportTriggerDelay = 0.1f;
        if (this.m_SkillLevel >= 1 && this.m_StunRingPrefab != null)
            UnityEngine.Object.Instantiate(this.m_StunRingPrefab, this.m_Owner.m_Transform.position, Quaternion.identity);
        if (this.m_SkillLevel >= 1 && this.m_AttackInstances[0] != null)
        {
            Vector3 _myPos = this.m_Owner.m_Transform.position;
            Collider[] _cols = Physics.OverlapSphere(_myPos, this.m_StunRadius);
            foreach (Collider _col in _cols)
            {
                Combatant _com = _col.GetComponent<Combatant>();
                if (_com != null && _com != this.m_Owner && _com.m_Allegiance != this.m_Owner.m_Allegiance)
                {
                    AttackInstance _att = this.m_AttackInstances[0].Clone();
                    _att.m_Target = _com;
                    this.AddStunCondition(_att);
                    if (this.m_Owner != null && this.m_Owner is PlayerCombatant)
                    {
                        if ((this.m_Owner as PlayerCombatant).m_DoubleDamage)
                        {
                            _att.m_PureDamage = _att.m_PureDamage * 2.0f;
                            _att.m_FinalDamage = _att.m_FinalDamage * 2.0f;
                        }
                    }
                    _att.m_FinalDamage = PlayerBaseCombatData.CalculateBonusForLevel(this.m_Owner.GetLevel(), _att.m_FinalDamage, 0.2f);
                    _com.GetAttacked(_att, false);
                }
            }
        }
        Vector3 _point = Vector3.zero;
        if (m_TargetPosition != Vector3.zero)
        {
            if (CheckTeleportPointValidity(m_TargetPosition))
            {
                _point = m_TargetPosition;    
            }
        }
        else //Originally supposed to come from player movement direction only, for now, a random teleport point will do
        {
            for (int i = 0; i < 5; i++)//try 5 times to get a valid neighbour
            {
                Vector3 _candidate = this.m_Owner.m_Transform.position + new Vector3(this.GetRandomJumpOrd(), 0f, this.GetRandomJumpOrd());
                if (CheckTeleportPointValidity(_candidate))
                {
                    _point = _candidate;
                    break;
                }
            }
        }
        if (_point != Vector3.zero)
        {
            this.m_Owner.m_NavAgent.CancelActiveRequest(true);
            this.StartCoroutine(DelayedTeleport(this.m_Owner, _point, this.m_TeleportTriggerDelay));
        }
    }

    public override void StartSkill(SkillInput a_SkillInput)
    {
        base.StartSkill(a_SkillInput);
        m_TargetPosition = a_SkillInput.m_TargetedPostion ;
    }

    float GetRandomJumpOrd ( ) 
    {
        return ( ( UnityEngine.Random.Range( 2.0f, 5.0f ) ) * ( UnityEngine.Random.Range(0,2) == 0 ? -1 : 1 ) );
    }
    
    protected void FoxJump()
    {
    } 
    //A system that would allow us to get player pet play a different kind of animation then immedate tp for fox tail
    protected IEnumerator FoxJumpMotion() 
    {
        Quaternion targetPetRotation = Quaternion.LookRotation((this.m_TargetPosition - this.m_PetTransform.position), Vector3.up);
        while (true)
        {
            this.m_PetTransform.rotation = Quaternion.Lerp(this.m_PetTransform.rotation, targetPetRotation, Time.deltaTime * 5f);
            this.m_PetTransform.position = Vector3.Lerp(this.m_PetTransform.position, this.m_TargetPosition, Time.deltaTime * 3f);
            yield return new WaitForEndOfFrame();
        }
    }

    private bool CheckTeleportPointValidity(Vector3 a_Point)
    {
        bool _isInBoundry = false;
        bool _dontCollide = true;

        ///True if node at given location is blocked
        if (m_Owner.m_NavAgent.PathTerrain.IsNodeBlocked(m_Owner.m_NavAgent.PathTerrain.GetPathNodeIndex(a_Point)) ||
            !m_Owner.m_NavAgent.PathTerrain.IsInBounds(a_Point) ||
            Physics.CheckSphere(a_Point, 1.0f, 32768))
            _dontCollide = false;
        else
            _isInBoundry = true;
#if !UNITY_IOS
        if (Helper.InMultiplayerScene((int)MultiplayerArena.Normal))
        {
            LayerMask _DungeonForceFieldMask = (1<<LayerMask.NameToLayer("MultiForceFields"));
            Ray _Ray = new Ray(m_Owner.m_Transform.position, (a_Point - m_Owner.m_Transform.position));
            if (Physics.Raycast(_Ray,100,_DungeonForceFieldMask ))
                _dontCollide = false;
        }
#endif
        
        return _dontCollide && _isInBoundry;
    }

    private IEnumerator DelayedTeleport(Combatant a_Owner, Vector3 a_TeleportToPoint, float a_Delay)
    {
        yield return new WaitForSeconds(a_Delay);
        m_Owner.m_Transform.position = a_TeleportToPoint;
    }

    protected override void PopulateAttackInstances(Combatant a_Combatant)
    {
        AttackInstance _atk = new AttackInstance();
        _atk.m_Owner = a_Combatant;
        _atk.m_Allegiance = a_Combatant.m_Allegiance;
        _atk.m_PureDamage = 0f;
        _atk.m_FinalDamage = 0f;
        _atk.m_AllowFriendlyFire = false;
        _atk.m_IsNegative = true;
        this.m_AttackInstances = new AttackInstance[]
        {
            _atk
        };
    }

    private void AddStunCondition(AttackInstance atk)
    {
        KnockbackStunCondition _stun = this.m_StunConditionTemplate.Clone();
        _stun.m_ConditionLength = this.m_StunDuration;
        _stun.m_Actions = new ConditionAction[1];
        StatusChangeAction _slowAction = new StatusChangeAction(StatusChangeTypes.STUN, this.m_StunDuration);
        _stun.m_Actions[0] = _slowAction;
        atk.m_Conditions = new Condition[1];
        atk.m_Conditions[0] = _stun;
    }
        
        public void ShowParticleEffect()
        {
            scrParticleEffectManager _peffect = ScriptReferenceConnector.GetFoxTailEffect();
            if(_peffect != null){
                scrParticleEffect _pclone = _peffect.GetClonedEffect();
                if(_pclone != null)
                {
                    _pclone.particlesOneShot[0].startSize = m_SkillLevel == 0 ? 0 : 1;
                    _pclone.gameObject.SetActive(true);
                    _pclone.target = m_Owner.m_Transform;
                    _pclone.TriggerEffect(m_Owner.m_GameObject);
                    _pclone.transform.position = m_Owner.m_Transform.position;
                    _pclone.destroyAfterSomeTime = true;
                }
            }
    }
}
