using UnityEngine;
using System.Collections;

/// <summary>
/// Handles the auto-scripted Drina escape sequence after she is defeated.
/// </summary>
public class DrinaEndSequenceHelper : MonoBehaviour
{
    static DrinaEndSequenceHelper m_Instance;

    public Transform m_OlvanPosition;
    public Transform m_LenoriPosition;

    public Transform m_OlvanParent;
    public Transform m_LenoriParent;

    public Transform m_PlayerPosition;
    public GameObject m_PlayerLookAtPoint;

    public GameObject m_DrinaEscaperPrefab;
    public Transform m_Point_DrinaEscapeStart;
    public Transform m_Point_DrinaFlipToPoint;
    public Transform m_Point_DrinaPostFlipDestination;
    public Transform m_Point_PlayerWaitPoint;
    public GameObject[] m_WebWalls;

    public adv_NonPlayerCharacter m_DrinaEndFightDialogue;

    PlayerCombatant m_PlayerCombatant;

    //Drina's last position prior to spawning - stored when she died when menu is brought up to force her to
    //respawn at a specific location
    public static Vector3 m_LastDrinaPosition;

    protected GameObject m_DrinaGO;
    protected Combatant m_DrinaC;

    public PlayerCombatant PlayerCombatant
    {
        get
        {
            if (m_PlayerCombatant == null)
            {
                m_PlayerCombatant = global::PlayerCombatant.m_Instance;
            }
            return m_PlayerCombatant;
        }
    }

	void Awake () 
    {
        m_Instance = this;
	}

    void Start()
    {
        m_OlvanParent.gameObject.SetActive(false);
        m_LenoriParent.gameObject.SetActive(false);
    }

    public static void StartSequence()
    {
        if (m_Instance != null)
        {
            m_Instance._StartSequence();
        }
    }

    void _StartSequence()
    {
        m_OlvanParent.gameObject.SetActive(true);
        m_LenoriParent.gameObject.SetActive(true);

        PlayerCombatant.ToggleMovement(true, true);
        PlayerCombatant.m_CanMoveWithMouse   = false;
        PlayerCombatant.m_CanDoMeleeAttack = false;
        PlayerCombatant.m_CanDoRangedAttack = false;
        PlayerCombatant.m_CanDoSkill = false;
        PlayerCombatant.RestoreMoveSpeed();

        StartCoroutine(DrinaEscapeSequence());
    }

    protected IEnumerator DrinaEscapeSequence()
    {
        // m_LastDrinaPosition is static and must be set before the sequence starts.
        m_DrinaGO = Instantiate(m_DrinaEscaperPrefab, m_LastDrinaPosition, Quaternion.identity) as GameObject;
        m_DrinaC = m_DrinaGO.GetComponent<Combatant>();
        m_DrinaGO.SetActive(true);
        
        DatabaseEnemySubSpecies dbess = RoomHelper.m_Instance.InitialiseBossHelper(m_DrinaC);

        // One frame passes after instantiation before Reset and Reinitialise are applied.
        yield return null;
        m_DrinaGO.SetActive(true);
        m_DrinaC.Reset();
        m_DrinaGO.SetActive(true);
        m_DrinaC.Reinitialise(dbess, SpawnArchetype.BOSS);
        m_DrinaGO.SetActive(true);
        m_DrinaC.HideHealthBar();
        // Matching the player's allegiance, disabling AI, damage, conditions and the collider keep
        // this copy out of combat.
        m_DrinaC.m_Allegiance = PlayerCombatant.m_Allegiance;
        m_DrinaGO.GetComponent<AIManager>().DisableAI();
        m_Instance.m_DrinaC.m_SteeringAgent.m_arrivalDistance = 1.1f;
        m_DrinaC.m_CanGetConditions   = false;
        m_DrinaC.m_CanTakeDamage      = false;
        m_DrinaC.GetComponent<Collider>().enabled = false;

        
        
        StartCoroutine(MoveToPositionDelayed(m_DrinaC, m_Point_DrinaEscapeStart.position));
        
        //Wait for Drina to move to her escape location
        while (Vector3.Distance(m_DrinaC.m_Transform.position, m_Point_DrinaEscapeStart.position) > 10.0f)
        {
            yield return null;
            m_DrinaC.HideHealthBar();
            yield return null;
            yield return null;
            StartCoroutine(MoveToPositionDelayed(PlayerCombatant, m_DrinaC.m_Transform.position));
        }

        //Web walls spawn in to prevent Drina from fleeing the scene
        for (int i = 0; i < m_WebWalls.Length; i++)
        {
            m_WebWalls[i].SetActive(true);
        }

        //Player tries to run towards Drina
        StartCoroutine(MoveToPositionDelayed(PlayerCombatant, m_Point_PlayerWaitPoint.position));

        //While waiting for Drina and the player to arrive at their positions
        while (Vector3.Distance(m_DrinaC.m_Transform.position, m_Point_DrinaEscapeStart.position) > 1.5f || Vector3.Distance(PlayerCombatant.m_Transform.position, m_Point_PlayerWaitPoint.position) > 1.5f)
        {
            yield return null;
        }

        //Player is done moving, turn the player to face Drina
        PlayerCombatant.m_CurrTarget = m_DrinaGO;
        PlayerCombatant.TurnToFaceCurrTarget();

        m_DrinaC.m_Transform.LookAt(PlayerCombatant.m_Transform.position);
        m_DrinaC.PlayAnimation("Taunt", m_DrinaC.m_AnimManager.m_Animations[0].GetClip("Taunt").length);
        StartDrinaDialogue();
    }

    /// <summary>
    /// Runs after the dialogue; the flip is faked by lerping the position over one second of
    /// scrTimeKeeper time after the animation starts.
    /// </summary>
    IEnumerator DrinaFlipAwaySequence()
    {
        m_DrinaC.PlayAnimation("FlipBackwards", 2.0f);
        //Wait until she's partially done the flip before teleporting her
        yield return new WaitForSeconds(0.5f);
        Vector3 startFlipPosition = m_DrinaC.m_Transform.position;
        float flipTimer = 0;
        while (flipTimer < 1.0f)
        {
            flipTimer += scrTimeKeeper.Instance.f_deltaTime;
            m_DrinaC.m_Transform.position = Vector3.Lerp(startFlipPosition, m_Point_DrinaFlipToPoint.position, flipTimer);
            yield return null;
        }
        yield return new WaitForSeconds(0.2f);

        StartCoroutine(MoveToPositionDelayed(m_DrinaC, m_Point_DrinaPostFlipDestination.position));

        yield return new WaitForSeconds(0.25f);

        //Set the player's path to take them behind Drina's post-flip position, then start the greencloak triggered sequence
        StartCoroutine(MoveToPositionDelayed(PlayerCombatant, m_Point_DrinaEscapeStart.position));

        yield return new WaitForSeconds(0.5f);

        StartGreencloakSequence();
        // Drina is removed a second after the player is sent toward the green cloak.
        Destroy(m_DrinaGO, 1.0f);
    }

    void StartDrinaDialogue()
    {
        m_DrinaEndFightDialogue.Talk();
    }

    void DrinaDialogueFinished()
    {
        StartCoroutine(DrinaFlipAwaySequence());
    }

    /// <summary>
    /// After Drina has completed her quest-scripted movement, begin moving the player to the green cloak to trigger the transition in the external quest.
    /// </summary>
    protected void StartGreencloakSequence()
    {
        // Success and failure both end the sequence, so the quest transition happens even if the
        // path fails.
        PlayerCombatant.m_NavAgent.OnNavigationRequestSucceeded += DoEndDialogue;
        PlayerCombatant.m_NavAgent.OnNavigationRequestFailed += DoEndDialogue;
        StartCoroutine(MoveToPositionDelayed(PlayerCombatant, m_PlayerPosition.position));
    }

    /// <summary>
    /// A workaround to force a combatant to move to a position by sending the move request again on the next frame.
    /// </summary>
    IEnumerator MoveToPositionDelayed(Combatant a_Combatant, Vector3 a_Position)
    {
        // The nav agent is looked up on first use if not already assigned.
        if (a_Combatant.m_NavAgent == null)
        {
            a_Combatant.m_NavAgent = a_Combatant.GetComponent<NavigationAgentComponent>();
        }
        a_Combatant.m_NavAgent.MoveToPosition(a_Position, 0.1f);
        if (a_Combatant is PlayerCombatant)
        {
            (a_Combatant as PlayerCombatant).m_CurrTargetPos = a_Position;
        }
        
        yield return null;

        // The same move request is sent again a frame later.
        a_Combatant.m_NavAgent.MoveToPosition(a_Position, 0.1f);
        if (a_Combatant is PlayerCombatant)
        {
            (a_Combatant as PlayerCombatant).m_CurrTargetPos = a_Position;
        }
    }

    void DoEndDialogue()
    {
        // Handlers are removed first so a later navigation result does not repeat the transition.
        PlayerCombatant.m_NavAgent.OnNavigationRequestSucceeded -= DoEndDialogue;
        PlayerCombatant.m_NavAgent.OnNavigationRequestFailed -= DoEndDialogue;
        PlayerCombatant.m_CurrTarget = m_PlayerLookAtPoint;
        PlayerCombatant.TurnToFaceCurrTarget();
        QuestManager.m_Instance.TransitionReached(string.Empty);
    }
}
