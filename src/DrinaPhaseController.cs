/*
 * Runs a scripted boss fight for the boss combatant and its pet spider as a chain of coroutine
 * phases. StartBattle prepares the fight, and StateChange then starts each phase. Each phase
 * coroutine ends by calling StateChange with the next phase: a run to the start point, an evasive
 * ranged fight, an invulnerable run to a choke point, a web-cage fight against the spider, a
 * vulnerable stun, cocoon traps, and a cocoon ending that loops back to the ranged fight. All
 * shared state sits on one static instance set in Awake, and Update stops everything once the boss
 * is gone or dead. Other scripts reach the fight through the static StartBattle, PlaySound,
 * PlayBowSound and ReportSuccessfulCocoon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the phase state machine and the scene references the phases need. Its static members reach
/// the single instance through m_Instance, so that instance must have run Awake before any static
/// call.
/// </summary>
public class DrinaPhaseController : MonoBehaviour
{//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// Phases run in declared order. SEVEN_COCOON_END hands back to ONE_BASICFIGHT, so the cycle
	/// from phase one repeats until the boss dies.
	/// </summary>
	protected enum PhaseStates { BATTLE_START, ONE_BASICFIGHT, TWO_SEEK_CHOKE, THREE_WAIT_AT_CHOKE, FOUR_CHOKEFIGHT, FIVE_VULNERABLE, SIX_COCOONS, SEVEN_COCOON_END };
    //---------------------------------
	// static members
	//---------------------------------
	protected static DrinaPhaseController m_Instance = null;
    //---------------------------------
	// properties
	//---------------------------------
    public static Combatant drinaCombatant
    {
        get
        {
            // Yields null when there is no instance yet or no boss was assigned, so callers must
            // handle null.
            Combatant target = null;
            if (m_Instance != null && m_Instance.m_Drina != null)
            {
                target = m_Instance.m_Drina;
            }
            return target;
        }
    }
	//---------------------------------
	// members
	//---------------------------------
	protected Combatant m_Drina;
	/// <summary>
	/// Scripted moves switch this AI off and back on, so it never fights the movement code.
	/// </summary>
	protected AIManager m_DrinaAI;
    public Transform m_Point_BattleStart;
    public Transform[] m_Points_Choke;
    /// <summary>
    /// Starts at -1 so the first IncrementChokePointIndex lands on 0. P3 maps indexes 0, 1 and 2 to
    /// the B1, G and B2 sets.
    /// </summary>
    protected int m_ChokeIndex = -1;
	/// <summary>
	/// Static flag reset in Awake and set in StartBattle. Update does nothing until it is true.
	/// </summary>
	public static bool m_Started;
	
	/// <summary>
	/// If the player already stands within this distance of the next choke point, phase two skips
	/// on to the point after it.
	/// </summary>
	public float m_MaxPlayerDistanceToNextChoke = 8.0f;
    /// <summary>
    /// In phase one, a player closer than this makes the boss try to flip away.
    /// </summary>
    public float m_MaxPlayerMeleeDistance = 2.5f;
	/// <summary>
	/// Used both as the length of the flip and as the sphere-cast length in IsPointClear.
	/// </summary>
	protected float m_FlipDistance = 6.0f;
	
	public GameObject m_Prefab_SilkTrailsInstance;
	public GameObject m_Prefab_CocoonTrapInstance;
    public GameObject m_Prefab_WebTrapInstance;
    public GameObject m_Prefab_Effect_InvulnerabilityShield;
    public GameObject m_Prefab_Effect_WebBarrier;
    public GameObject m_Prefab_Effect_Vortex;
    public GameObject m_Prefab_Effect_ShaderSwap;
    public Shader m_InvulnerabilityShader;
    
	/// <summary>
	/// Update copies this onto the bow's active state every frame, so each phase shows or hides the
	/// bow just by setting it.
	/// </summary>
	public static bool m_shouldUseArrow = false;
    /// <summary>
    /// The B1 set is used when m_ChokeIndex is 0, the G set when it is 1, and the B2 set when it is
    /// 2.
    /// </summary>
    public Transform B1_Parent;
    public Transform[] B1_Blockers;
    public Transform[] B1_NearWebs;
    public Transform[] B1_FarWebs;
    public Transform B1_CentreSuckPoint;
    public Transform B1_SpiderPoint;
    public Collider B1_StartTrigger;
	
	/// <summary>
	/// G webs are built once by SetUpGWebs. The G pull point is placed relative to the player
	/// rather than fixed.
	/// </summary>
	public Transform G_Parent;
    public Transform[] G_Blockers;
    public Transform[] G_NearWebs;
    public Transform[] G_FarWebs;
    public Transform G_CentreSuckPoint;
    public Transform G_SpiderPoint;
    public Collider G_StartTrigger;
	
	public Transform B2_Parent;
    public Transform[] B2_Blockers;
    public Transform[] B2_NearWebs;
    public Transform[] B2_FarWebs;
	public Transform B2_CentreSuckPoint;
    public Transform B2_SpiderPoint;
    public Collider B2_StartTrigger;
    
    /// <summary>
    /// At the end of phase four this prefab stands in for the spider while the real spider is
    /// parked at m_EnemyHidePosition.
    /// </summary>
    public GameObject m_DyingSpiderPrefab;
	
	/// <summary>
	/// Caps phase one. Phase six also divides the timer left over from phase one by this value to
	/// shorten its trap intervals.
	/// </summary>
	protected float m_PhaseOneMaxTime = 60.0f;
    /// <summary>
    /// Caps the web-trap loop in P4. Each pass adds 2 seconds, so 60 allows 30 passes.
    /// </summary>
    public float m_WebTrapPhaseMoronTime = 60.0f;
    
    public float m_RandomTrapsAppearRadius = 10.0f;
    
	protected Combatant m_PetSpiderC;
	protected AIManager m_PetSpiderAI;
	
	
	public AudioClip m_SFX_Jump;
	
    public AudioClip m_SFX_Bow_A;
    public AudioClip m_SFX_Bow_B;
    
    public AudioClip m_SFX_ShaderSwap;
    public AudioClip m_SFX_WebCage;
    public AudioClip m_SFX_WebCageBreak;
    public AudioClip m_SFX_SuckHealth;
    public AudioClip m_SFX_Teleport;
    
    public AudioClip[] m_VO_ArrowAttacks;
    public AudioClip[] m_VO_SpiderAttacks;
    public AudioClip[] m_VO_Stuns;
    public AudioClip[] m_VO_Cocoons;
    
    /// <summary>
    /// Counts bow shots fired in quick succession. PlayBowSound reads it together with the delay
    /// below to trigger a voice line.
    /// </summary>
    protected int m_ArrowAttacksCounter = 0;
    protected float m_ArrowAttacksSFXDelay = 0.0f;
    
    public GameObject m_Bow;
	/// <summary>
	/// Once true, StateChange ignores every request and Update stops its per-frame work.
	/// </summary>
	protected bool m_Ended = false;
    
    /// <summary>
    /// Set in P3 and used by LerpToPointSpider to pin the spider in place.
    /// </summary>
    protected Vector3 m_SpiderAppearPoint;
	
	/// <summary>
	/// Holds the elapsed time of the last phase one. P6 still reads it after phase one has ended.
	/// </summary>
	protected float m_PhaseTimer = 0.0f;
	protected float m_PhaseStartHP;
	
	/// <summary>
	/// Saved in phase two when the invulnerability shader is applied, and restored in phase five.
	/// </summary>
	protected Shader m_OriginalShader;
    protected Color m_OriginalColour;
    protected SkinnedMeshRenderer m_DrinaRenderer;
    protected GameObject m_DrinaInvulnerabilityParticlesGO;
    
    /// <summary>
    /// Setting this true makes PetHealthBarFaker leave its tracking loop even if the spider's
    /// health never reaches the target.
    /// </summary>
    protected bool m_overrideStopHealthBarFaking = false;
    
    /// <summary>
    /// Off-arena spot where the boss and the spider are parked while they are out of play.
    /// </summary>
    public Transform m_EnemyHidePosition;
    /// <summary>
    /// Looked up lazily as a child named "Drina" and cached in the field below. This needs m_Drina
    /// to be set first.
    /// </summary>
    protected Transform m_DrinaSelectionRing
    {
        get
        {
            if (m_pDrinaSelectionRing == null)
            {
                m_pDrinaSelectionRing = m_Drina.m_Transform.Find("Drina");
            }
            return m_pDrinaSelectionRing;
        }
    }
    protected Transform m_pDrinaSelectionRing;
    
    /// <summary>
    /// Set through ReportSuccessfulCocoon. It ends phase six early and makes phase seven choose the
    /// health-drain branch.
    /// </summary>
    protected bool m_isPlayerTrapped = false;
    
	//---------------------------------
	// functions
	//---------------------------------
	protected void Awake()
	{	m_Instance = this;
		// Static fields keep their values across scene loads in Unity, so both flags are cleared
		// for each new fight.
		m_shouldUseArrow = false;
		m_Started = false;
	}//-------------------------------
	/// <summary>
	/// Collects the boss and buddy combatants from RoomHelper. It then strips the renderers from
	/// the marker points, which keeps their transforms but makes them invisible.
	/// </summary>
	protected void Start()
	{	m_Instance.m_Drina = RoomHelper.m_Instance.m_BossCombatant;
		m_Instance.m_DrinaAI = m_Instance.m_Drina.GetComponentInChildren<AIManager>();
		
		m_Instance.m_PetSpiderC = RoomHelper.m_Instance.m_BossBuddyCombatant;
		m_Instance.m_PetSpiderAI = m_Instance.m_PetSpiderC.GetComponentInChildren<AIManager>();
		
		Destroy(m_Point_BattleStart.GetComponent<Renderer>());
		for (int i = 0; i < m_Points_Choke.Length; ++i)
		{	Destroy(m_Points_Choke[i].GetComponent<Renderer>());	}
	}//-------------------------------
	/// <summary>
	/// Static entry point that begins the fight. It must be called after Start has filled m_Drina
	/// and m_PetSpiderC.
	/// </summary>
	public static void StartBattle()
	{	m_Started = true;		
		// Heavier bodies make the boss and spider hard for the player to push around. Phase five
		// multiplies the boss's mass again for its stun.
		m_Instance.m_Drina.m_RigidBody.mass *= 100;
		m_Instance.m_PetSpiderC.m_RigidBody.mass *= 500;
		
		m_Instance.m_Drina.m_SteeringAgent.m_arrivalDistance = 1.1f;
		m_Instance.m_DrinaRenderer = m_Instance.m_Drina.GetComponentInChildren<SkinnedMeshRenderer>();
		m_Instance.m_DrinaRenderer.materials[0] = new Material(m_Instance.m_DrinaRenderer.materials[0]);
		
		// The G webs are created now and left hidden until P3 activates G_Parent for choke index
		// 1.
		m_Instance.SetUpGWebs();
		
        m_Instance.StateChange(PhaseStates.BATTLE_START);
	}//-------------------------------
	/// <summary>
	/// Does nothing before StartBattle or after the fight has ended.
	/// </summary>
	protected void Update()
	{	if (m_Started && !m_Ended)
		{	
            // Measures the time since the last bow shot. PlayBowSound resets it to zero.
            m_ArrowAttacksSFXDelay += Time.deltaTime;
            
            if (m_Drina != null)
            {   DrinaEndSequenceHelper.m_LastDrinaPosition = m_Drina.m_Transform.position;   }
            
            m_Bow.SetActive( m_shouldUseArrow );
            
            // The fight ends when the boss is missing, deactivated, or at zero health. The boss,
            // the spider and the climber are then destroyed.
            if (m_Drina == null || m_Drina.m_GameObject.activeSelf == false || m_Drina.CurrentHealth <= 0)
            {   m_Ended = true;
                if (m_Drina != null && m_Drina.m_GameObject != null)
                {   Destroy(m_Drina.m_GameObject);  }
                if (m_PetSpiderC.m_GameObject != null)
                {   Destroy(m_PetSpiderC.m_GameObject);     }
                Destroy(DrinaSpiderClimber.instance.gameObject);
                // Stops any running phase coroutine. Because m_Ended is already true, StateChange
                // cannot start a new one.
                StopAllCoroutines();
            }
		}
	}//-------------------------------
    /// <summary>
    /// Spawns one web barrier 1 unit above each near and far G web point. Each barrier faces the
    /// raised G pull point and is parented to G_Parent.
    /// </summary>
    protected void SetUpGWebs()
    {   G_Parent.gameObject.SetActive(true);
        Transform webInstance = null;
        
        for (int i = 0; i < G_NearWebs.Length; ++i)
        {   webInstance = (Instantiate(m_Prefab_Effect_WebBarrier, G_NearWebs[i].position + Vector3.up, Quaternion.identity) as GameObject).transform;
            webInstance.LookAt(G_CentreSuckPoint.position + Vector3.up);
            webInstance.parent = G_Parent;
        }
        for (int i = 0; i < G_FarWebs.Length; ++i)
        {   webInstance = (Instantiate(m_Prefab_Effect_WebBarrier, G_FarWebs[i].position + Vector3.up, Quaternion.identity) as GameObject).transform;
            webInstance.LookAt(G_CentreSuckPoint.position + Vector3.up);
            webInstance.parent = G_Parent;
        }
        
        // Deactivating the parent hides all the new webs until P3 shows them.
        G_Parent.gameObject.SetActive(false);
    }//-------------------------------
	/// <summary>
	/// Starts the coroutine for the requested phase. For BATTLE_START, TWO_SEEK_CHOKE and
	/// THREE_WAIT_AT_CHOKE it also does extra setup first.
	/// </summary>
	protected void StateChange(PhaseStates a_Phase)
	{	if (m_Ended)
		{   return; }
		switch (a_Phase)
		{	
			case PhaseStates.BATTLE_START:
                StartCoroutine(RunToPoint(m_Point_BattleStart.position, PhaseStates.ONE_BASICFIGHT));
			break;
            case PhaseStates.ONE_BASICFIGHT:
				StartCoroutine(P1_BattleEvasion());
			break;
            case PhaseStates.TWO_SEEK_CHOKE:
				// Advances at most two points. For example, from index -1 it moves to 0; if the
				// player is 5 units from point 0, which is under 8, it moves on to 1.
				IncrementChokePointIndex();
                if (DistanceToPlayer(m_Points_Choke[m_ChokeIndex].position) < m_MaxPlayerDistanceToNextChoke)
                {   IncrementChokePointIndex(); }
                
                
                
                // Phase five calls this again with false.
                m_Drina.HideShowHealthBarRetainName(true);
                PlaySound(m_SFX_ShaderSwap, m_Drina.m_Transform.position);
                
                
                
                if (m_DrinaRenderer == null)
                {   m_DrinaRenderer = m_Drina.GetComponentInChildren<SkinnedMeshRenderer>();    }
                
                // Saves the current shader and colour, switches to the invulnerability shader, and
                // passes the main texture to that shader's _SurfaceTex slot.
                Texture drinaMainTexture = m_DrinaRenderer.materials[0].mainTexture;
                
                m_OriginalShader = m_DrinaRenderer.materials[0].shader;
                m_OriginalColour = m_DrinaRenderer.materials[0].GetColor("_Color");
                m_DrinaRenderer.materials[0].shader = m_InvulnerabilityShader;
                m_DrinaRenderer.materials[0].SetTexture("_SurfaceTex", drinaMainTexture);
                m_DrinaRenderer.materials[0].SetColor("_Color", new Color(1, 0, 1));
                
                
                // The boss cannot be hurt or given conditions while invulnerable. P3 turns the
                // collider back on when the boss reaches the choke point.
                m_Drina.m_CanTakeDamage = false;
                m_Drina.m_CanGetConditions = false;
                m_Drina.GetComponent<Collider>().enabled = false;
				
                GameObject shaderSwapInstance = Instantiate(m_Prefab_Effect_ShaderSwap, m_Drina.m_Transform.position + Vector3.up * 0.5f, Quaternion.identity) as GameObject;
                Destroy(shaderSwapInstance, 2.0f);
                
				// RunToPoint moves on to THREE_WAIT_AT_CHOKE only after the boss arrives.
				StartCoroutine(RunToPoint(m_Points_Choke[m_ChokeIndex].position, PhaseStates.THREE_WAIT_AT_CHOKE));
			break;
            case PhaseStates.THREE_WAIT_AT_CHOKE:
                // Started by name because Unity can only stop a coroutine by name if it was
                // started by name. FIVE_VULNERABLE stops it by name.
                StartCoroutine("LerpToPoint");
				StartCoroutine(P3_WaitForPlayerAtChoke());
			break;
			case PhaseStates.FOUR_CHOKEFIGHT:
				StartCoroutine(P4_ChokeFight());
			break;
            case PhaseStates.FIVE_VULNERABLE:
                StopCoroutine("LerpToPoint");
				StartCoroutine(P5_Vulnerable());
			break;
            case PhaseStates.SIX_COCOONS:
				StartCoroutine(P6_Cocoons());
			break;
            case PhaseStates.SEVEN_COCOON_END:
				StartCoroutine(P7_Cocoon_End());
			break;
		}
	}//-------------------------------
    /// <summary>
    /// Pulls the boss 7 × delta time of the remaining gap toward the choke point each frame, at the
    /// boss's own height. It runs until stopped by name or until the component is disabled.
    /// </summary>
    protected IEnumerator LerpToPoint()
    {   
        Vector3 point = m_Points_Choke[m_ChokeIndex].position;
        point.y = m_Drina.m_Transform.position.y;
        while (this.enabled)
        {   m_Drina.m_Transform.position = Vector3.Lerp(m_Drina.m_Transform.position, point, scrTimeKeeper.Instance.f_deltaTime * 7.0f);
            yield return null;
        }
    }//-------------------------------
    /// <summary>
    /// Holds the spider on m_SpiderAppearPoint the same way. P4 stops it by name.
    /// </summary>
    protected IEnumerator LerpToPointSpider()
    {   
        Vector3 point = m_SpiderAppearPoint;
        point.y = m_PetSpiderC.m_Transform.position.y;
        while (this.enabled)
        {   m_PetSpiderC.m_Transform.position = Vector3.Lerp(m_PetSpiderC.m_Transform.position, point, scrTimeKeeper.Instance.f_deltaTime * 7.0f);
            yield return null;
        }
    }//-------------------------------
	/// <summary>
	/// Wraps around to the start, so with three points index 2 goes back to 0.
	/// </summary>
	protected void IncrementChokePointIndex()
	{	m_ChokeIndex++;
		if (m_ChokeIndex >= m_Points_Choke.Length)
		{	m_ChokeIndex = 0; }
	}//-------------------------------
	protected float DistanceToPlayer(Vector3 a_ToTargetPoint)
	{	return Vector3.Distance(PlayerCombatant.m_Instance.m_Transform.position, a_ToTargetPoint);  }
	/// <summary>
	/// Hands the boss to the navigation agent with its AI off and clears its negative conditions.
	/// Every 2 seconds it reissues the move until the boss is within 1.5 units. It then restores
	/// the AI and starts a_NextPhase.
	/// </summary>
	protected IEnumerator RunToPoint(Vector3 a_TargetPoint, PhaseStates a_NextPhase)
	{	m_DrinaAI.DisableAI();
        m_DrinaAI.m_NavigationAgent.MoveToPosition(a_TargetPoint, 0.5f);
        m_Drina.RemoveAllNegativeConditions();
		float repeatTimer = 2.0f;
		while(Vector3.Distance(m_Drina.m_Transform.position, a_TargetPoint) > 1.5f)
		{	yield return null;
            repeatTimer -= scrTimeKeeper.Instance.f_deltaTime;
            if (repeatTimer <= 0)
            {   m_DrinaAI.m_NavigationAgent.MoveToPosition(a_TargetPoint, 0.5f);
                repeatTimer = 2.0f;
            }
        }
        
        m_DrinaAI.EnableAI();
        StateChange(a_NextPhase);
	}//-------------------------------
    /// <summary>
    /// Ranged phase. Because &amp;&amp; binds tighter than ||, the loop keeps going while (time is
    /// under the cap and health is above start minus 10% of max) or while health equals its value
    /// at the start. For example, starting at 1000 of 1000, the phase ends at 900 health or after
    /// 60 seconds, but only once some damage has been taken.
    /// </summary>
    protected IEnumerator P1_BattleEvasion()
	{	m_shouldUseArrow = true;
        
        m_PhaseTimer = 0.0f;
		m_PhaseStartHP = m_Drina.CurrentHealth;
        float tenPercentHP = m_Drina.m_MaxHealth * 0.1f;
		while (m_PhaseTimer < m_PhaseOneMaxTime && m_Drina.m_CurrentHealth > m_PhaseStartHP - tenPercentHP || m_Drina.CurrentHealth == m_PhaseStartHP )
		{	
            m_PhaseTimer += scrTimeKeeper.Instance.f_deltaTime;
            
            yield return new WaitForEndOfFrame();
            
			// A flip is tried only while the AI is enabled, so a flip already in progress is never
			// restarted.
			if (m_DrinaAI.isAIEnabled && DistanceToPlayer(m_Drina.m_Transform.position) < m_MaxPlayerMeleeDistance)
			{	Vector3 flipToPoint = Vector3.zero;
                
				if (FindSafeFlipPoint(ref flipToPoint) == true)
				{   m_DrinaAI.DisableAI();
                    // The half-second pause gives the player a chance to see the jump coming.
                    yield return new WaitForSeconds(0.5f);	
                    PlaySound(m_SFX_Jump, m_Drina.m_Transform.position);
                    // The collider is off during the leap so the boss passes through whatever lies
                    // in its path.
                    m_Drina.GetComponent<Collider>().enabled = false;					
					Vector3 startFlipPosition = m_Drina.m_Transform.position;
					float flipTimer = 0.0f;
					// A one-second straight-line lerp: flipTimer runs from 0 to 1 in game time.
					while (flipTimer < 1.0f)
					{	flipTimer += scrTimeKeeper.Instance.f_deltaTime;
						m_Drina.m_Transform.position = Vector3.Lerp(startFlipPosition, flipToPoint, flipTimer);
                        yield return new WaitForEndOfFrame();
                    }
                    m_Drina.GetComponent<Collider>().enabled = true;
					m_DrinaAI.EnableAI();
				}
			}
		}
		m_shouldUseArrow = false;
        StateChange(PhaseStates.TWO_SEEK_CHOKE);
	}//-------------------------------
	/// <summary>
	/// Tries points m_FlipDistance units behind, left and right of the boss, in that order. It
	/// plays the matching flip animation for the first clear point. It returns false if none is
	/// clear, and the out point then holds the last rejected candidate.
	/// </summary>
	protected bool FindSafeFlipPoint(ref Vector3 a_FlipToPoint)
	{	string animation = string.Empty;
		
        Vector3 dirToPlayer = (PlayerCombatant.m_Instance.m_Transform.position - m_Drina.m_Transform.position).normalized;
		a_FlipToPoint = m_Drina.m_Transform.position + m_Drina.m_Transform.forward * -m_FlipDistance;
		
		if (IsPointClear(a_FlipToPoint))
		{	animation = "FlipBackwards"; }
		else
		{	a_FlipToPoint = m_Drina.m_Transform.position + m_Drina.m_Transform.right * -m_FlipDistance;
			
            if (IsPointClear(a_FlipToPoint))
			{	animation = "FlipLeft"; }
			else
			{	a_FlipToPoint = m_Drina.m_Transform.position + m_Drina.m_Transform.right * m_FlipDistance;
				
				if (IsPointClear(a_FlipToPoint))	//maybe a bit vanilla but will do. AI might not flip as far on the 45 degree
                                                    //angles but who likes an impossible to react AI
				{	animation = "FlipRight"; }
				else
				{	return false;   }
			}
		}
		
		if (animation != string.Empty)
		{   m_Drina.PlayAnimation(animation, 2);   }
		// Flattens the target to the boss's current height so the lerp does not move it
		// vertically.
		a_FlipToPoint.y = m_Drina.m_Transform.position.y;
		
		return true;
	}//-------------------------------
	/// <summary>
	/// A point is clear when its path node is not blocked, it lies inside the terrain bounds, and a
	/// 1.5-radius sphere cast from the boss toward it over m_FlipDistance hits nothing in layer
	/// mask 1.
	/// </summary>
	protected bool IsPointClear(Vector3 a_Point)
	{	return ( !m_DrinaAI.m_NavigationAgent.PathTerrain.IsNodeBlocked(m_DrinaAI.m_NavigationAgent.PathTerrain.GetPathNodeIndex(a_Point))
                     && m_DrinaAI.m_NavigationAgent.PathTerrain.IsInBounds(a_Point)
                     && !Physics.SphereCast(new Ray(m_Drina.m_Transform.position, (a_Point - m_Drina.m_Transform.position).normalized),1.5f, m_FlipDistance, 1) );
	}//-------------------------------
	/// <summary>
	/// Waits at the choke point for the player to come within 7 units. It then pulls the player
	/// into that point's web cage, beams the spider in across from them, and starts the choke
	/// fight.
	/// </summary>
	protected IEnumerator P3_WaitForPlayerAtChoke()
	{	m_shouldUseArrow = true;
        m_Drina.GetComponent<Collider>().enabled = true;
		
		Vector3 invParticleAppearPoint = m_Points_Choke[m_ChokeIndex].position;
        // The shield effect sits on the ground below the choke point. P5 destroys it.
        invParticleAppearPoint.y = 0.1f;
		m_DrinaInvulnerabilityParticlesGO = Instantiate(m_Prefab_Effect_InvulnerabilityShield, invParticleAppearPoint, Quaternion.identity) as GameObject;
        
		while (DistanceToPlayer(m_Drina.m_Transform.position) > 7.0f)
		{	yield return null;  }
        
        
		
		Vector3 suckPoint = B1_CentreSuckPoint.position;
		// For G the cage is built around the player's approach. For example, a player 20 units
		// east of G's centre is pulled to 6.1 units east, and the spider appears 10.1 units west.
		float suckDistance_G = 6.1f;
		if (m_ChokeIndex == 2)
		{	suckPoint = B2_CentreSuckPoint.position;		}
		else if (m_ChokeIndex == 1)
		{	suckPoint = G_CentreSuckPoint.position + ((PlayerCombatant.m_Instance.m_Transform.position - G_CentreSuckPoint.position).normalized * suckDistance_G);		}
		
        GameObject vortexInstance = Instantiate(m_Prefab_Effect_Vortex, suckPoint + Vector3.up * 0.5f, Quaternion.identity) as GameObject;
        Destroy(vortexInstance, 2.0f);
        // Only x and z are moved, so the player keeps their height.
        PlayerCombatant.m_Instance.m_Transform.position = new Vector3(suckPoint.x, PlayerCombatant.m_Instance.m_Transform.position.y, suckPoint.z);
		PlaySound(m_SFX_WebCage, PlayerCombatant.m_Instance.m_Transform.position);
		
		Vector3 spiderBeamInPoint = Vector3.zero;
		switch (m_ChokeIndex)
		{	case(0): B1_Parent.gameObject.SetActive(true); spiderBeamInPoint = B1_SpiderPoint.position; break;
			case(1): G_Parent.gameObject.SetActive(true); spiderBeamInPoint = G_CentreSuckPoint.position + ((G_CentreSuckPoint.position - PlayerCombatant.m_Instance.m_Transform.position).normalized * (suckDistance_G + 4.0f)); break;
			case(2): B2_Parent.gameObject.SetActive(true); spiderBeamInPoint = B2_SpiderPoint.position; break;
		}
		
		
        // Keeps the spider at its own height and moves it to the chosen cage point.
        spiderBeamInPoint.y = m_PetSpiderC.m_Transform.position.y;
        m_PetSpiderC.m_Transform.position = spiderBeamInPoint;
        // This pair of layers is set to ignore collisions here, and P4 turns collisions back on.
        Physics.IgnoreLayerCollision(21, 0, true);
        m_PetSpiderAI.DisableAI();
        m_PetSpiderC.m_Transform.LookAt(m_Drina.m_Transform.position);
		
        PlaySound(m_SFX_Teleport, m_PetSpiderC.m_Transform.position);
        Destroy(Instantiate(ScriptReferenceConnector.Instance.m_EvilPetArriveEffect, m_PetSpiderC.m_Transform.position, Quaternion.identity) as GameObject, 3.0f);
        
        DrinaSpiderClimber.instance.BeamOutSpider();
        
        // Recorded after the teleport so LerpToPointSpider holds the spider exactly where it
        // arrived.
        m_SpiderAppearPoint = m_PetSpiderC.m_Transform.position;
        StartCoroutine("LerpToPointSpider");
        
        StateChange(PhaseStates.FOUR_CHOKEFIGHT);
	}//-------------------------------
	/// <summary>
	/// The spider fights until it has lost 4% of the boss's maximum health, or until the time cap
	/// runs out. The cage is then removed and the spider is swapped for a dying prop. Phase five
	/// starts while this coroutine carries on for one more second to beam the prop away.
	/// </summary>
	protected IEnumerator P4_ChokeFight()
	{   PlaySound(m_VO_SpiderAttacks[Random.Range(0, m_VO_SpiderAttacks.Length)], m_Instance.m_Drina.m_Transform.position);
        m_shouldUseArrow = true;
        
        // For example, with a boss maximum of 5000 the spider must lose 200 from its current
        // health.
        float targetSpiderHealth = m_PetSpiderC.CurrentHealth - (m_Drina.m_MaxHealth * 0.04f);
        m_overrideStopHealthBarFaking = false;
        
        
        // Runs alongside this loop and reads m_overrideStopHealthBarFaking to know when to stop.
        StartCoroutine(PetHealthBarFaker(targetSpiderHealth));
        
        float moronTimer = 0.0f;
		while (m_PetSpiderC.CurrentHealth > targetSpiderHealth && moronTimer < m_WebTrapPhaseMoronTime)
		{	yield return new WaitForSeconds(1.0f);
			
			m_PetSpiderC.PlayAnimation("ShootWeb", m_PetSpiderC.m_AnimManager.m_Animations[0].GetClip("ShootWeb").length);
			
			yield return new WaitForSeconds(1.0f);
			
			// The silk trail only flies to where the player stood, and the web trap is dropped at
			// that spot at ground level.
			GameObject silk = Instantiate(m_Prefab_SilkTrailsInstance, m_PetSpiderC.m_Transform.position, Quaternion.identity) as GameObject;
			silk.GetComponent<DrinaSilkTrailInstance>().m_TargetPoint = PlayerCombatant.m_Instance.m_Transform.position;
			
			Vector3 webPoint = PlayerCombatant.m_Instance.m_Transform.position;
			webPoint.y = 0.1f;
			Instantiate(m_Prefab_WebTrapInstance, webPoint, Quaternion.identity);
			
            // Adds 2 to match the two one-second waits in each pass.
            moronTimer += 2.0f;
		}
        m_overrideStopHealthBarFaking = true;
        
		PlaySound(m_SFX_WebCageBreak, m_PetSpiderC.m_Transform.position);
		for (int i = 0; i < 3; ++i)
		{	GameObject diesilk = Instantiate(m_Prefab_SilkTrailsInstance, m_PetSpiderC.m_Transform.position + Random.onUnitSphere, Quaternion.identity) as GameObject;
			diesilk.GetComponent<DrinaSilkTrailInstance>().m_TargetPoint = m_Drina.m_Transform.position;
		}
        
        Physics.IgnoreLayerCollision(21, 0, false);
        StopCoroutine("LerpToPointSpider");
        
        GameObject fakeSpider = Instantiate(m_DyingSpiderPrefab, m_PetSpiderC.m_Transform.position, m_PetSpiderC.m_Transform.rotation) as GameObject;
        // The real spider is parked off-arena rather than destroyed, because phase seven brings it
        // back.
        m_PetSpiderC.m_Transform.position = m_EnemyHidePosition.position;
        
        m_shouldUseArrow = false;
        
        B1_Parent.gameObject.SetActive(false);
        B2_Parent.gameObject.SetActive(false);
        G_Parent.gameObject.SetActive(false);
        
        yield return new WaitForSeconds(1.0f);
        
        // StateChange starts P5 at once, while this coroutine goes on to clean up the fake spider.
        StateChange(PhaseStates.FIVE_VULNERABLE);
        
        yield return new WaitForSeconds(1.0f);
        PlaySound(m_SFX_Teleport, fakeSpider.transform.position);
        Destroy(Instantiate(ScriptReferenceConnector.Instance.m_EvilPetDepartEffect, fakeSpider.transform.position, Quaternion.identity) as GameObject, 3.0f);
        
        DrinaSpiderClimber.instance.BeamInSpider();
        
        Destroy(fakeSpider);
    }//-------------------------------
    /// <summary>
    /// Makes the spider's health bar show only the health it still has to lose. For example, at 800
    /// health with a target of 600, the range becomes 200, and at 700 health the bar shows 100.
    /// After the loop it holds the bar at zero for 3 seconds.
    /// </summary>
    protected IEnumerator PetHealthBarFaker(float a_TargetHealth)
	{   m_PetSpiderC.healthBar.rangeMax = m_PetSpiderC.CurrentHealth - a_TargetHealth;
		while (m_PetSpiderC.CurrentHealth >= a_TargetHealth && !m_overrideStopHealthBarFaking)
		{	m_PetSpiderC.healthBar.CurrValue = m_PetSpiderC.CurrentHealth - a_TargetHealth;
			yield return null;
        }
        
        float i = 0;
        while (i < 3.0f)
        {   i += scrTimeKeeper.Instance.f_deltaTime;
            m_PetSpiderC.healthBar.CurrValue = 0.0f;
            yield return null;
        }
    }//-------------------------------
    /// <summary>
    /// Makes the boss damageable for four plays of its stunned animation. It then teleports the
    /// boss off-arena and starts the cocoon phase.
    /// </summary>
    protected IEnumerator P5_Vulnerable()
	{   m_shouldUseArrow = false;
        
        StartCoroutine(SlideRingForward());
        m_Drina.HideShowHealthBarRetainName(false);
        
        m_DrinaRenderer.materials[0].shader = m_OriginalShader;
        m_DrinaRenderer.materials[0].SetColor("_Color", m_OriginalColour);
		m_Drina.m_CanTakeDamage = true;
        m_Drina.m_CanGetConditions = true;
        // Together with the ×100 from StartBattle this gives ×100000 during the stun. The ×0.001
        // below returns it to ×100.
        m_Drina.m_RigidBody.mass *= 1000;
        
        GameObject shaderSwapInstance = Instantiate(m_Prefab_Effect_ShaderSwap, m_Drina.m_Transform.position + Vector3.up * 0.5f, Quaternion.identity) as GameObject;
        Destroy(shaderSwapInstance, 2.0f);
        if (m_DrinaInvulnerabilityParticlesGO != null)
        {   Destroy(m_DrinaInvulnerabilityParticlesGO);     }
        
        
        for (int i = 0; i < 4; ++i)	//this is 4 loops to exaggerate the delay on return to not vulnerable, vanilla as hell but will make sense to players
        {   if (i == 1) //play only once
            {   PlaySound(m_VO_Stuns[Random.Range(0, m_VO_Stuns.Length)], m_Instance.m_Drina.m_Transform.position); }
            
            m_Drina.PlayAnimation("DeadIdle", m_Drina.m_AnimManager.m_Animations[0].GetClip("DeadIdle").length);
            yield return new WaitForSeconds(m_Drina.m_AnimManager.m_Animations[0].GetClip("DeadIdle").length);
        }
		
        m_Drina.m_RigidBody.mass *= 0.001f;
        // Puts back the ring that SlideRingForward moved.
        m_DrinaSelectionRing.localPosition = Vector3.zero;
        PlaySound(m_SFX_Teleport, m_Drina.m_Transform.position);
        Destroy(Instantiate(ScriptReferenceConnector.Instance.m_EvilPetDepartEffect, m_Drina.m_Transform.position, Quaternion.identity) as GameObject, 3.0f);
        m_Drina.m_Transform.position = m_EnemyHidePosition.position;
        
        
        StateChange(PhaseStates.SIX_COCOONS);
    }//-------------------------------
    /// <summary>
    /// Slides the selection ring toward a local offset of -0.5 on z. Lerp's t rises by 2 × delta
    /// time per frame, so the ring reaches the offset in about half a second of game time.
    /// </summary>
    protected IEnumerator SlideRingForward()
    {   
        Vector3 finalOffset = new Vector3(0, 0, -0.5f);
        float i = 0.0f;
        while (i < 1.0f)
        {   i += scrTimeKeeper.Instance.f_deltaTime * 2.0f;
            m_DrinaSelectionRing.localPosition = Vector3.Lerp(m_DrinaSelectionRing.localPosition, finalOffset, i);
            yield return null;
        }
    }//-------------------------------
	/// <summary>
	/// Spawns cocoon traps around the player until the time runs out or a cocoon catches them. It
	/// then disarms the traps and starts phase seven.
	/// </summary>
	protected IEnumerator P6_Cocoons()
	{   PlaySound(m_VO_Cocoons[Random.Range(0, m_VO_Cocoons.Length)], m_Instance.m_Drina.m_Transform.position);
        m_shouldUseArrow = false;
        
        m_isPlayerTrapped = false;
		// The phase lasts 20 seconds at full health and 40 seconds at zero health, so it gets
		// longer as the boss weakens.
		float phaseDuration = 40.0f - (m_Drina.m_CurrentHealth / m_Drina.m_MaxHealth) * 20.0f;
		float phaseTimer = 0.0f;
		
		float cocoonTargetedTimer = 5.0f;
        float cocoonRandomTimer = 1.0f;
        
        List<GameObject> trapsList = new List<GameObject>();
		while(phaseTimer < phaseDuration && !m_isPlayerTrapped)
		{	phaseTimer += scrTimeKeeper.Instance.f_deltaTime;
            cocoonRandomTimer -= scrTimeKeeper.Instance.f_deltaTime;
            cocoonTargetedTimer -= scrTimeKeeper.Instance.f_deltaTime;
			yield return null;
            
            if (cocoonTargetedTimer <= 0)
            {   cocoonTargetedTimer = 5.0f - (4.5f * Mathf.Clamp01(m_PhaseTimer / m_PhaseOneMaxTime));
                
                Vector3 cocoonPoint = PlayerCombatant.m_Instance.m_Transform.position;
                cocoonPoint.y = 0.1f;
                trapsList.Add(Instantiate(m_Prefab_CocoonTrapInstance, cocoonPoint, Quaternion.identity) as GameObject);
            }
            if (cocoonRandomTimer <= 0)
            {   cocoonRandomTimer = 1.0f - (0.75f * Mathf.Clamp01(m_PhaseTimer / m_PhaseOneMaxTime));
                
                // Places the trap at a random walkable point between 2 and
                // m_RandomTrapsAppearRadius units from the player.
                Vector3 cocoonPoint = FindLegalBeamInPoint(2.0f, m_RandomTrapsAppearRadius);
                cocoonPoint.y = 0.1f;
                trapsList.Add(Instantiate(m_Prefab_CocoonTrapInstance, cocoonPoint, Quaternion.identity) as GameObject);
            }
            
		}
		
        // Removing the trap component stops each trap from acting at once. Its object is removed 2
        // seconds later.
        for (int i = 0; i < trapsList.Count; ++i)
        {   if (trapsList[i] != null)
            {   DrinaCocoonTrapInstance trapThingo = trapsList[i].GetComponent<DrinaCocoonTrapInstance>();
                if (trapThingo != null)
                {   Destroy(trapThingo); }
                Destroy(trapsList[i], 2.0f);
            }
        }
        
        yield return null;
        
		StateChange(PhaseStates.SEVEN_COCOON_END);
    }//-------------------------------
    /// <summary>
    /// Static hook for cocoon traps. It ends phase six's loop at the next frame.
    /// </summary>
    public static void ReportSuccessfulCocoon()
	{   m_Instance.m_isPlayerTrapped = true;    }
    //-------------------------------
    protected IEnumerator P7_Cocoon_End()
	{   m_shouldUseArrow = false;
        
        // The boss reappears 2 to 2.5 units from the player at its own height and turns to taunt
        // them.
        Vector3 drinaBeamInPoint = FindLegalBeamInPoint(2.0f,2.5f);
        drinaBeamInPoint.y = m_Drina.m_Transform.position.y;
        m_Drina.m_Transform.position = drinaBeamInPoint;
        PlaySound(m_SFX_Teleport, m_Drina.m_Transform.position);
        Destroy(Instantiate(ScriptReferenceConnector.Instance.m_EvilPetArriveEffect, m_Drina.m_Transform.position, Quaternion.identity) as GameObject, 3.0f);
        m_Drina.PlayAnimation("Taunt", m_Drina.m_AnimManager.m_Animations[0].GetClip("Taunt").length);
        m_Drina.m_Transform.LookAt(PlayerCombatant.m_Instance.m_Transform);
        
        // The drain only happens if the player was cocooned. Otherwise phase one restarts after
        // one frame.
        if (m_isPlayerTrapped)
        {   yield return new WaitForSeconds(1.0f);
            
            m_Drina.PlayAnimation("Taunt", m_Drina.m_AnimManager.m_Animations[0].GetClip("Taunt").length);
        
            m_PetSpiderAI.DisableAI();
            // The spider appears 3.5 to 4 units from the player, at its own height, facing the
            // boss.
            Vector3 spiderBeamInPoint = FindLegalBeamInPoint(3.5f, 4.0f);
            spiderBeamInPoint.y = m_PetSpiderC.m_Transform.position.y;
            m_PetSpiderC.m_Transform.position = spiderBeamInPoint;
            m_PetSpiderC.m_Transform.LookAt(m_Drina.m_Transform.position);
            
            PlaySound(m_SFX_Teleport, m_PetSpiderC.m_Transform.position);
            Destroy(Instantiate(ScriptReferenceConnector.Instance.m_EvilPetArriveEffect, m_PetSpiderC.m_Transform.position, Quaternion.identity) as GameObject, 3.0f);
            DrinaSpiderClimber.instance.BeamOutSpider();
            
            m_PetSpiderC.TutorialReloadHealthBar();
            m_PetSpiderC.PlayAnimation("Taunt", m_PetSpiderC.m_AnimManager.m_Animations[0].GetClip("Taunt").length);
        
            yield return new WaitForSeconds(2.0f);
            
            m_PetSpiderC.PlayAnimation("Taunt", m_PetSpiderC.m_AnimManager.m_Animations[0].GetClip("Taunt").length);
            PlaySound(m_SFX_SuckHealth, m_Drina.m_Transform.position);
            
            
            // Ten drain ticks, half a second apart. Each tick removes 6% of the player's maximum
            // health and heals the boss by 2% of its own. For example, a player with 200 maximum
            // health loses 12 per tick, which is 120 in total.
            for (int i = 0; i < 10; ++i)
            {   GameObject silk = Instantiate(m_Prefab_SilkTrailsInstance, PlayerCombatant.m_Instance.m_Transform.position, Quaternion.identity) as GameObject;
                silk.GetComponent<DrinaSilkTrailInstance>().m_TargetPoint = m_Drina.m_Transform.position;
                
                GameObject silk2 = Instantiate(m_Prefab_SilkTrailsInstance, PlayerCombatant.m_Instance.m_Transform.position, Quaternion.identity) as GameObject;
                silk2.GetComponent<DrinaSilkTrailInstance>().m_TargetPoint = m_PetSpiderC.m_Transform.position;
                
                PlayerCombatant.m_Instance.GetAttacked(MakeHealthDrainAttackInstance(false), false);
                
                yield return new WaitForSeconds(0.5f);
                
                m_Drina.GetAttacked(MakeHealthDrainAttackInstance(true), false);
            }
            
            yield return new WaitForSeconds(1.0f);
            
            m_Drina.PlayAnimation("Taunt", m_Drina.m_AnimManager.m_Animations[0].GetClip("Taunt").length);
            
            PlaySound(m_SFX_Teleport, m_PetSpiderC.m_Transform.position);
            Destroy(Instantiate(ScriptReferenceConnector.Instance.m_EvilPetDepartEffect, m_PetSpiderC.m_Transform.position, Quaternion.identity) as GameObject, 3.0f);
            // The spider goes back off-arena and the climber is beamed back in, reversing the
            // earlier beam-out.
            m_PetSpiderC.m_Transform.position = m_EnemyHidePosition.position;
            DrinaSpiderClimber.instance.BeamInSpider();
            
            yield return new WaitForSeconds(1.0f);
        }
        else
        {   yield return null;  }
		
        StateChange(PhaseStates.ONE_BASICFIGHT);
    }//-------------------------------
    /// <summary>
    /// Repeats random picks around the player until one lands on an unblocked, in-bounds path node.
    /// If no such point exists within the range, the loop does not end.
    /// </summary>
    protected Vector3 FindLegalBeamInPoint(float a_RadiusMax, float a_RadiusMin)
    {   Vector3 finalBeamPoint = PlayerCombatant.m_Instance.m_Transform.position;
	
        do
        {   Vector3 offset = Random.onUnitSphere;
            // The y of this point comes out of the scaling and is not reliable, so callers replace
            // it with their own height.
            offset.y = PlayerCombatant.m_Instance.m_Transform.position.y;
            finalBeamPoint = PlayerCombatant.m_Instance.m_Transform.position + (offset * Random.Range(a_RadiusMin, a_RadiusMax));
        }
        while( PlayerCombatant.m_Instance.m_NavAgent.PathTerrain.IsNodeBlocked(PlayerCombatant.m_Instance.m_NavAgent.PathTerrain.GetPathNodeIndex(finalBeamPoint))
            || !PlayerCombatant.m_Instance.m_NavAgent.PathTerrain.IsInBounds(finalBeamPoint) );
		
        return finalBeamPoint;
    }//-------------------------------
    /// <summary>
    /// With a_isHealing false it builds a plain damage hit for the player. With it true it builds a
    /// zero-damage hit carrying a one-tick buff condition that raises the boss's health.
    /// </summary>
    protected AttackInstance MakeHealthDrainAttackInstance(bool a_isHealing)
    {   AttackInstance instance = new AttackInstance();
        
        instance.m_Owner = m_Drina;
        instance.m_Allegiance = instance.m_Owner.m_Allegiance;
        instance.m_FinalDamage = instance.m_PureDamage = a_isHealing ? 0.0f : (PlayerCombatant.m_Instance.MaxHealth * 0.6f) * 0.1f;  //60% max health drain, drain over 10 sub loops
        instance.m_AllowFriendlyFire = false;
        
        if (a_isHealing)
        {   OnTickCondition cond = new OnTickCondition();
            cond.m_IsBuff = true;
            cond.m_ConditionID = "DRINA HEAL";
            cond.m_TickInterval = 0.0f;
            cond.m_TickNumber = 1;
            cond.m_ChanceToOccur = 1.0f;
            cond.m_ConditionIntensity = 20.0f;
            cond.m_Actions = new ConditionAction[1];
            StatChangeAction healthAction = new StatChangeAction("HEALTH", false, m_Drina.MaxHealth * 0.2f * 0.1f); //gives back 20% max health over 10 sub loops
            cond.m_Actions[0] = healthAction;
            
            instance.m_Conditions = new Condition[1];
            instance.m_Conditions[0] = cond;
        }
        
        return instance;
    }//-------------------------------
    public static void PlaySound(AudioClip a_Clip, Vector3 a_Position)
	{	GameObject soundEffectInstance = new GameObject("OneShotAudio: " + a_Clip.name);
		soundEffectInstance.transform.position = a_Position;
		AudioSource newSource = soundEffectInstance.AddComponent<AudioSource>();
		newSource.clip = a_Clip;
		newSource.volume = AudioHelper.SFXVolume;
		newSource.rolloffMode = AudioRolloffMode.Linear;
		newSource.loop = false;
		newSource.Play();
		Destroy(soundEffectInstance, a_Clip.length + 0.1f);
	}//-------------------------------
    /// <summary>
    /// Picks one of two bow clips at random, since the integer Random.Range(0, 2) returns 0 or 1. A
    /// shot within 3.5 seconds of the previous one adds to the counter. For example, three shots
    /// two seconds apart bring it to 3, which plays an arrow voice line and resets the count.
    /// </summary>
    public static void PlayBowSound()
    {
        if(Random.Range(0, 2) == 0)
        {   PlaySound(m_Instance.m_SFX_Bow_A, m_Instance.m_Drina.m_Transform.position); }
        else
        {   PlaySound(m_Instance.m_SFX_Bow_B, m_Instance.m_Drina.m_Transform.position); }
        
        if (m_Instance.m_ArrowAttacksSFXDelay < 3.5f)
        {   m_Instance.m_ArrowAttacksCounter++;  }
        
        if (m_Instance.m_ArrowAttacksCounter >= 3)
        {   m_Instance.m_ArrowAttacksCounter = 0;
            PlaySound(m_Instance.m_VO_ArrowAttacks[Random.Range(0, m_Instance.m_VO_ArrowAttacks.Length)], m_Instance.m_Drina.m_Transform.position);
        }
        
        // Every shot restarts the 3.5-second window, and Update advances it again.
        m_Instance.m_ArrowAttacksSFXDelay = 0;
    }//-------------------------------
}
