using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This new AI behaviour makes it much easier to charge and release skills in a channeled manner.
/// </summary>
public class RangedAttackBehaviour : BaseBehaviour
{
    /// <summary>
    /// Seconds between firing and the next release.
    /// </summary>
    public float m_TimeBetweenEachAttack = 3f;
    public float m_LookRotateSpeed = 3f;

    protected float m_TimeSinceLastAttack;

    /// <summary>
    /// Compared against squared distance, so 64 means a range of 8 units and the tutorial's 30
    /// about 5.5.
    /// </summary>
    public float m_DistanceToShootNormal = 64f;

	float m_DistanceToShootTutorial = 30f;
	float m_ArrivalDistanceTutorial = 4f;

    protected bool m_AttackedOnce;
    protected RangedWeaponSkill_2 m_Skill;
    
    public string m_SkillTag;
    
    public int m_SkillLevel;

    protected Transform m_Transform;
    
    protected Combatant m_Target;

    public bool m_SkipDistanceCheck;

    private Combatant m_CurrentCombatant;

    public override void UpdateAI()
    {
        m_IsEnabled = true;
        // Zero timer makes the first shot fire on the first in-range frame.
        m_TimeSinceLastAttack = 0;
        m_AttackedOnce = false;
        m_Target = m_AIManager.m_Detection.CurrentEnemy;
    }

    public override void StopAI()
    {
        m_IsEnabled = false;
    }

    public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
    {
        // Once running, or after being attacked, this behaviour claims full priority.
        if(m_IsEnabled || m_AIManager.m_LastAttackedBy != null)
        {
            return 1f;
        }
        else
        {
            if (m_AIManager != null)
            {
                if (m_AIManager.m_Detection.GetEnemyDetected() == true)
                {
					// A 0.4 chance only when an enemy is detected and the skill's cooldown status
					// has reached 1.
					if(a_Combatant.GetSkill(m_SkillTag).GetCooldownStatus () >= 1f)
					{
						return 0.4f;
					}
                }
            }
        }

        return 0f;
    }

    public override void Initialise(AIManager a_AIManager)
    {
        m_BehaviourName = "Ranged Attack";

        base.Initialise(a_AIManager);

        //Get a reference to the skill
        m_Skill = a_AIManager.GetCombatant().GetSkill(m_SkillTag) as RangedWeaponSkill_2;

		m_Transform = transform;

        //Give a warning if no skills have been connected
        if (m_Skill == null)
        {
            Debug.LogWarning("Ranged Skill not attached!", this.gameObject);
            m_IsEnabled = false;
        }
    }

    private void Start()
    {
        m_CurrentCombatant = GetComponent<Combatant>();
    }

    private void Update()
    {
        // Nothing runs while the archer is moving.
        if (m_CurrentCombatant.m_ArcherMoving == false)
        {

            if (m_IsEnabled)
            {
                if (m_Target != null && m_Target.m_InDeadZone == false)
                {
                    if (Helper.InMultiplayerScene() == false)
                    {
                        // Single player always retargets to the local player, overriding
                        // detection.
                        m_Target = m_AIManager.m_Detection.CurrentEnemy = PlayerCombatant.m_Instance;
                    }
                    else
                    {
                        m_Target = m_AIManager.m_Detection.CurrentEnemy;
                    }
                    
                    m_AIManager.m_Detection.SetEnemyDetected(true);

                    if (m_Target != null)
                    {
                        //Get the distance between this AI and its target
                        float distToTarget = (m_Target.transform.position - m_Transform.position).sqrMagnitude;

                        //Look at the target. This is just a provisional solution while we don't have special animations for this behaviour.
                        Quaternion lookRot = Quaternion.LookRotation((m_Target.transform.position - m_Transform.position).normalized);
                        m_Transform.rotation = Quaternion.Lerp(m_Transform.rotation, lookRot, m_LookRotateSpeed * scrTimeKeeper.Instance.f_deltaTime);

                        // Pitch and roll are zeroed so the shooter stays upright.
                        m_Transform.eulerAngles = new Vector3(0, m_Transform.eulerAngles.y, 0);

						bool thereIsAWall = false;

						// In horizontal splitscreen a ray within 50 units checks whether a force
						// field blocks the line to the target before a player does.
						if(Helper.InMultiplayerScene (ARENA_TYPE.HSPLITSCREEN) == true)
						{
							RaycastHit hitSomeObject;
							
							Ray rayToPlayer = new Ray(m_CurrentCombatant.m_Transform.position, m_Target.m_Transform.position - m_CurrentCombatant.m_Transform.position);
							
							int layerMask = (1 << LayerMask.NameToLayer("MultiForceFields")) | (1 << LayerMask.NameToLayer("Player"));
							
							if(Physics.Raycast (rayToPlayer, out hitSomeObject, 50f, layerMask) == true)
							{
								if(hitSomeObject.collider.gameObject.layer == LayerMask.NameToLayer("MultiForceFields"))
								{
									thereIsAWall = true;
								}
							}
						}

                        //Calculate exactly how far away from a target the AI will attempt to attack from.
                        float shootingDistance = m_DistanceToShootNormal;
						
						if (JALVIBEXApplication.loadedLevelName == "scTutorial")
						{
							shootingDistance = m_DistanceToShootTutorial;
						}

                        //If within attack distance
                        if (m_SkipDistanceCheck || 
                            (thereIsAWall == false && (distToTarget < shootingDistance)))
                        {


                            //If the attack is still charging
                            if (m_TimeSinceLastAttack > 0f)
                            {
                                m_TimeSinceLastAttack -= scrTimeKeeper.Instance.f_deltaTime;
                            }
                            //Time for the attack to be released
                            else
                            {
                                // After one shot the next expiry of the timer stops the behaviour,
                                // so each activation fires exactly once.
                                if (m_AttackedOnce == true)
                                {
                                    m_AttackedOnce = false;
                                    StopAI();
                                }
                                else
                                {
									//Reset the timer so the next attack gets charged
									m_TimeSinceLastAttack = m_TimeBetweenEachAttack;

                                    m_AIManager.GetCombatant().DoSkill(m_SkillTag, new SkillInput(m_Target));


                                    m_AttackedOnce = true;
                                }
                            }
                        }
                        //Otherwise close in on the enemy (but don't come closer than the look distance)
                        else
                        {
                            //Don't allow the towers to move closer, because if they do so into walls, then 
                            //they'll get stuck (not pathfind). We do it this way so that BC still gets it, though...
                            if ((m_CurrentCombatant is TowerCombatant) == false && 
                                m_AIManager.m_NavRequestCompleted == true &&
                                MoveToGameObject(m_Target.gameObject, thereIsAWall ) == true)
                            {
                                m_AIManager.m_AnimationManager.PlayRunAnimation();
                                m_AIManager.m_NavRequestCompleted = false;
                            }
                        }
                    }
                    else
                    {
                        m_AIManager.m_NavigationAgent.CancelActiveRequest(true);
                        m_AIManager.m_NavRequestCompleted = true;

                        StopAI();
                    }
                }
                else
                {
                    m_IsEnabled = false;
                }
            }
        }

    }


    #region DATABASE

    
	/// <summary>
	/// Assumes a_SkillTags has at least one entry; the first becomes this behaviour's skill and all
	/// are registered on the combatant.
	/// </summary>
	public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
    {
		m_SkillLevel = Mathf.RoundToInt(DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, SKILL_LEVEL_TAG, m_SkillLevel, false));
        m_SkillTag = a_SkillTags[0];

        foreach(string tag in a_SkillTags)
        {
            GetComponent<Combatant>().ReceiveSkillTag(tag, m_SkillLevel, a_Overrides);
        }
    }

    public override string[] GetOverrideStrings()
    {
		return null;
    }

    public override void ReceiveSkills(string[] a_SkillTags)
    {
    }

    #endregion

    #region Movement

    /// <summary>
    /// Attempt to navigate toward a game object.
    /// </summary>
    /// <returns>True if it found a valid path.</returns>
    public bool MoveToGameObject(GameObject go, bool behindBarrier, bool cancelVelocity = true)
    {
		m_AIManager.m_NavigationAgent.CancelActiveRequest(cancelVelocity);
		
		if(JALVIBEXApplication.loadedLevelName == "scTutorial")
		{
			m_AIManager.m_SteeringAgent.m_arrivalDistance = m_ArrivalDistanceTutorial;
		}
		else
		{
			m_AIManager.m_SteeringAgent.m_arrivalDistance = behindBarrier == true ? 0.7f : 6f;
		}

        return m_AIManager.m_NavigationAgent.MoveToGameObject(go);
    }

    #endregion
}
