/*
 * Drives a pet's idle behaviour as a state machine: Start picks an initial state, Update advances
 * standing, sleeping, walking and fidget states each frame, and SetState plays the matching
 * animation and resets the hold and refresh timers. Interactions such as eating, petting and ball
 * play run as coroutines that set m_WasHijacked, which stops Update's random behaviour until they
 * end. Walks finish when Update reaches m_DesiredPosition and switches to STANDING, which is what
 * CheckIfWalkingDone waits for.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Pairs a pet clip with the ball clip that BallLanded starts at the same moment.
/// </summary>
[System.Serializable]
public class PetAndBallAnimation
{
	public AnimationClip m_PetAnimationClip;
	public AnimationClip m_BallAnimationClip;
}

public class LairPetManager : MonoBehaviour 
{
	//enums -------------------------------------
	public enum State
	{
		STANDING,			// Default standing
		SLEEPING,			// Default sleeping
		WALKING,			// Specific point walk
		WANDERING,			// Same as walking, but random point
		ANIMATING_STAND,	// Animation overrides only
		ANIMATING_SLEEP,	// Animation overrides only
		IDLE_LOOPFOREVER	// Animation overrides only
	};
	
	public EPetSpecies m_eSpecies = EPetSpecies.INVALID;
	public Animation m_PetAnimation;
	public Collider m_PetCollider;
	public PetMiniGameManager m_Manager;
	public string m_SittingAnim;
	public string m_StandingAnim;
	public string m_SleepingAnim;
	public string m_SleepToStand;
	public string m_StandToSleep;
	public string m_Sit2Stand;
	public string m_Stand2Sit;
	public string m_Sit2Sleep;
	public string m_Sleep2Sit;
	public string m_WalkAnim;
	public string m_EatAnim;
	public string m_DrinkAnim;
	public string m_SittingFidget;
	public string m_StandingFidget;
	public string m_SleepingFidget;
	public string m_PounceAnim;
	public string m_ReadyForBallStandAnim;
	public string m_ReadyForBallSitAnim;
	public PetAndBallAnimation[] m_StandingBallPlayAnimations;
	public PetAndBallAnimation[] m_SittingBallPlayAnimations;
	public string m_PetSit;
	public string m_PetStand;
	/// <summary>
	/// Seconds SetState puts into m_StateHoldTimer on entering STANDING or SLEEPING; a standing pet
	/// may only go to sleep once this has counted below zero.
	/// </summary>
	public float m_MinimumStateHold = 7f;
	public State m_PetState = State.STANDING;
	
	private Vector3 m_DesiredPosition;
	/// <summary>
	/// Cleared during SceneLoadCoroutine's delay and during the first half of modular sleep/stand
	/// transitions; while false, Update skips the STANDING and SLEEPING behaviour rolls.
	/// </summary>
	private bool m_CanChangeState = true;	// Hack to get around Scene Loading issues
	/// <summary>
	/// Set by PlayAnim when a fidget clip ends; Update's ANIMATING_STAND and ANIMATING_SLEEP cases
	/// watch it to return to the base state.
	/// </summary>
	private bool m_JustFinishedAnimation = false;
	
	/// <summary>
	/// Seconds between behaviour rolls while standing; SetState and the transition coroutines reset
	/// m_RefreshTimer to this.
	/// </summary>
	public float m_BehaviourRefreshRate;
	private float m_RefreshTimer;
	public float m_WalkSpeed;
	private float m_RunMult;
	/// <summary>
	/// Units moved per unit of time toward m_DesiredPosition; SetSpeed changes it together with the
	/// walk clip's playback speed.
	/// </summary>
	private float m_CurrentSpeed;
	public float m_PounceDist;
	/// <summary>
	/// Only x and z of these bounds are used, by Wander and CheckIfPointInBounds.
	/// </summary>
	public Vector3 m_MaxWalkBounds;
	public Vector3 m_MinWalkBounds;
	private float m_StateHoldTimer;
	/// <summary>
	/// True while a coroutine-driven interaction or transition owns the pet; Update then skips
	/// random behaviour, StartPetting is ignored and CanIssueOrders returns false.
	/// </summary>
	private bool m_WasHijacked = false;
	
	public Camera m_MainCamera;
	public BallTossBehaviour m_BallRef;
	public ParticleSystem m_HeartParticles;
	public ParticleSystem m_GroomParticles;
	public FoodManager m_FoodManager;
	
	public void Start()
	{
		// Hack
		if (Application.loadedLevelName == "scTutorial") 
		{
			return;
		}
		
		string _InitialAnimation = string.Empty;
		switch (m_PetState)
		{
			case State.STANDING:
				_InitialAnimation = m_StandingAnim;
				SetState(State.STANDING);
				break;
			case State.SLEEPING:
				_InitialAnimation = m_SleepingAnim;
				SetState(State.SLEEPING);
				break;
			default:
				// assume state is currently invalid
				_InitialAnimation = m_SleepingAnim;
				SetState(State.SLEEPING);
				break;
		}
		
		// The near-zero fade shows the first pose at once instead of blending into it.
		m_PetAnimation.CrossFadeQueued(_InitialAnimation, 0.001f, QueueMode.PlayNow);
		
		m_CurrentSpeed = m_WalkSpeed;
		gameObject.transform.position = m_DesiredPosition = Vector3.zero;	// Hard-coded in accordance to pet representation in all pet cam models
		gameObject.transform.rotation = Quaternion.AngleAxis(180f, Vector3.up);	// Face the gameplay camera
		
		// Blocks state changes for two seconds, then wakes the pet if it started asleep.
		StartCoroutine(SceneLoadCoroutine(2f));
	}
	
	private IEnumerator SceneLoadCoroutine(float a_fDelay)
	{
		// Both flags stay set for the whole delay so Update leaves the pet in its starting state.
		m_WasHijacked = true;
		m_CanChangeState = false;
		
		float fTimer = 0f;
		
		do
		{
			// The delay counts scrTimeKeeper's time step, not Time.deltaTime; because the check
			// follows the yield, at least one frame is always waited.
			fTimer += scrTimeKeeper.Instance.f_deltaTime;
			yield return 0;
		}
		while (fTimer < a_fDelay);
		
		m_CanChangeState = true;
		m_WasHijacked = false;
		
		// Only a sleeping pet reacts here; a standing pet simply resumes Update's behaviour rolls.
		switch (m_PetState)
		{
			case State.SLEEPING:
				yield return StartCoroutine(SleepToStandTransitionCoroutine());
				SetState(State.STANDING);
				break;
		}
	}
	
	public void Update()
	{
		// Counts down every frame in every state, so time spent walking or fidgeting also counts
		// toward the minimum hold.
		m_StateHoldTimer -= scrTimeKeeper.Instance.f_deltaTime;
		
		switch (m_PetState)
		{
			case State.STANDING:
				// Can change states, hack for scene loading
				if (m_CanChangeState == false)
				{
					break;
				}
				// Hack
				if (m_WasHijacked == true)
				{
					break;
				}
				
				// Give it a behaviours
				m_RefreshTimer -= scrTimeKeeper.Instance.f_deltaTime;
				
				if (m_RefreshTimer < 0f)
				{
					m_RefreshTimer = m_BehaviourRefreshRate;				// Reset the timer
					// Each refresh has a 35% chance of acting; of those, 30% fidget, 30% wander
					// and 40% try to sleep, about 10.5%, 10.5% and 14% per refresh.
					if (Random.value < 0.65f)
					{
						break;												// Random chance
					}
					
					float roll = Random.value;
					
					if (roll < 0.3f)	// Animate
					{
						SetState(State.ANIMATING_STAND);
					}
					else if (roll < 0.6f)	// Wander
					{
						Wander();
					}
					else
					{
						// If the hold timer has not run out, the sleep roll does nothing and the
						// pet waits for the next refresh.
						if (m_StateHoldTimer < 0f)			// Sleep
						{
							StartCoroutine(StandToSleepTransitionCoroutine());
						}
					}
				}
				break;
			case State.SLEEPING:
				// Can change states, hack for scene loading
				if (m_CanChangeState == false)
				{
					break;
				}
				// Hack
				if (m_WasHijacked == true)
				{
					break;
				}
				
				m_RefreshTimer -= scrTimeKeeper.Instance.f_deltaTime;
				
				// Unlike STANDING, these rolls run every frame, not on the refresh timer: 15% of
				// frames act, and of those 75% fidget and 25% wake, about 11.25% and 3.75% per
				// frame.
				if (Random.value > 0.15f)
				{
					break;												// Random chance
				}
				
				if (Random.value > 0.25f)	// Animate
				{
					SetState(State.ANIMATING_SLEEP);
				}
				else						// Wake up
				{
					StartCoroutine(SleepToStandTransitionCoroutine());
				}
				break;
			case State.WALKING:
			case State.WANDERING:
				// Moves a fixed step of time step times m_CurrentSpeed along the direction to the
				// target, so speed does not depend on the remaining distance.
				transform.position += (m_DesiredPosition - transform.position).normalized * (scrTimeKeeper.Instance.f_deltaTime * m_CurrentSpeed);
				
				// if we reached the target
				if ((transform.position - m_DesiredPosition).sqrMagnitude < 0.025f)
				{
					// Arrival means within about 0.158 units (square root of 0.025); the speed
					// reset keeps a doubled ball-chase speed from carrying into later walks.
					SetSpeed(m_WalkSpeed);
					
					// clear this point
					m_DesiredPosition = Vector3.zero;
					
					// Switching to STANDING here is what releases CheckIfWalkingDone in the eat
					// and ball coroutines.
					SetState(State.STANDING);
				}
				break;
			case State.ANIMATING_STAND:
				// If we just finished an animation
				if (m_JustFinishedAnimation)
				{
					SetState(State.STANDING);
				}
				break;
			case State.ANIMATING_SLEEP:
				if (m_JustFinishedAnimation)
				{
					SetState(State.SLEEPING);
				}
				break;
			case State.IDLE_LOOPFOREVER:
				// empty because nothing to update
				break;
			default:
				// assume standing is safest
				Debug.LogError("[" + gameObject.name + "] LairPetManager.Update() : Attempting to enter invalid state [" + m_PetState.ToString() + "]. Setting state to STANDING");
				SetState(State.STANDING);
				break;
		}
	}
	
	private void Wander()
	{
		// Picks a random target inside the walk bounds on the ground plane (y = 0); the pet turns
		// toward it over 0.4 s while starting to walk.
		float X = UnityEngine.Random.Range(m_MinWalkBounds.x, m_MaxWalkBounds.x);
		float Z = UnityEngine.Random.Range(m_MinWalkBounds.z, m_MaxWalkBounds.z);
		m_DesiredPosition = new Vector3(X, 0f, Z);
		
		StartCoroutine(TurnToFaceTarget(m_DesiredPosition, 0.4f));
		
		SetState(State.WANDERING);
	}
	
	private void SetState(State a_State)
	{
		switch (a_State)
		{
		// With no fidget clip name set, the call falls back to the base state, and the return
		// keeps the outer call from then overwriting m_PetState with the ANIMATING value.
		case State.ANIMATING_STAND:
			if (string.IsNullOrEmpty(m_StandingFidget))
			{
				SetState(State.STANDING);
				return;
			}
			StartCoroutine(PlayAnim(m_StandingFidget));
			break;
		case State.ANIMATING_SLEEP:
			if (string.IsNullOrEmpty(m_SleepingFidget))
			{
				SetState(State.SLEEPING);
				return;
			}
			StartCoroutine(PlayAnim(m_SleepingFidget));
			break;
		case State.SLEEPING:
			// Going to sleep
			m_StateHoldTimer = m_MinimumStateHold;
			m_RefreshTimer = m_BehaviourRefreshRate;
			m_PetAnimation.CrossFadeQueued(m_SleepingAnim, 0.3f, QueueMode.PlayNow);
			break;
		case State.STANDING:
			// Always face the camera
			StartCoroutine(TurnToFaceTarget(transform.position + Vector3.back, 0.5f));
			
			m_StateHoldTimer = m_MinimumStateHold;
			m_RefreshTimer = m_BehaviourRefreshRate;
			
			m_PetAnimation.CrossFadeQueued(m_StandingAnim, 0.3f, QueueMode.PlayNow);
			break;
		case State.WALKING:
			m_PetAnimation.CrossFadeQueued(m_WalkAnim, 0.3f, QueueMode.PlayNow);
			break;
		case State.IDLE_LOOPFOREVER:
			string _DefaultAnim = string.Empty;
			// Avian species loop a clip named CombatIdle, others the standing clip; Play switches
			// at once instead of cross-fading.
			if (PetDataUtility.GetGenusOfSpecies(m_eSpecies) == EPetGenus.AVIAN)
			{
				_DefaultAnim = "CombatIdle";
			}
			else
			{
				_DefaultAnim = m_StandingAnim;
			}
			
			m_PetAnimation.Play(_DefaultAnim);
			break;
		case State.WANDERING:
			m_PetAnimation.CrossFadeQueued(m_WalkAnim, 0.3f, QueueMode.PlayNow);
			break;
		default:
			Debug.LogError("[" + gameObject.name + "] LairPetManager.SetState() : Attempting to set invalid state [" + a_State.ToString() + "]. Aborting state");
			break;
		}
		
		// Recording the state last means the recursive fallbacks above return before this and keep
		// their own state.
		m_PetState = a_State;
		m_RefreshTimer = m_BehaviourRefreshRate;	// Reset the timer
	}
	
	private IEnumerator PlayAnim(string a_Animation)
	{
		// Clears the flag before waiting on the clip so Update does not react to a value left from
		// the previous fidget.
		m_JustFinishedAnimation = false;
		
		yield return StartCoroutine(m_PetAnimation.WhilePlaying(a_Animation));
		
		m_JustFinishedAnimation = true;
	}
	
	public void PlayIdleAnimForever()
	{
		SetState(State.IDLE_LOOPFOREVER);
	}

	
	/// <summary>
	/// Runs for a_TurnTime in scrTimeKeeper time, slerping further each frame; t reaches at least 1
	/// on the last step, so the pet ends facing the point.
	/// </summary>
	public IEnumerator TurnToFaceTarget(Vector3 a_FacePosition, float a_TurnTime)
	{
		float _Timer = 0f;
		Vector3 _TargetPoint = a_FacePosition;
		
		do
		{
			_Timer += scrTimeKeeper.Instance.f_deltaTime;
			FaceTarget(_TargetPoint, _Timer / a_TurnTime);
			yield return 0;
		}
		while (_Timer < a_TurnTime);
	}
	
	/// <summary>
	/// Slerps from the current rotation, not a fixed start, so repeated calls with rising a_T
	/// converge; e.g. a_T of 0.5 closes half the remaining angle. Pitch and roll are then zeroed so
	/// the pet turns only about the vertical axis.
	/// </summary>
	protected void FaceTarget(Vector3 a_Point, float a_T)
	{
		Vector3 _Dir = a_Point - transform.position;
		_Dir.y = 0f;
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(_Dir), a_T);
		transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
	}

	public void StartEating(Vector3 a_FoodPos)
	{
		// Stays set until EatCoroutine has finished the eat clip.
		m_WasHijacked = true;

		StartCoroutine(EatCoroutine(a_FoodPos));
	}
	
	private IEnumerator EatCoroutine(Vector3 a_FoodPos)
	{
		// Stand up first
		if (m_PetState == State.ANIMATING_SLEEP || m_PetState == State.SLEEPING)
		{
			yield return StartCoroutine(SleepToStandTransitionCoroutine());
		}
		
		// The pet stops in front of the food along +z, 0.83 units for KOMODO and 0.45 for other
		// species; the species is read from saved player data, not m_eSpecies.
		EPetSpecies ePetType = (EPetSpecies)PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex;
		if (ePetType == EPetSpecies.KOMODO)
			m_DesiredPosition = a_FoodPos + Vector3.forward * 0.83f;
		else
			m_DesiredPosition = a_FoodPos + Vector3.forward * 0.45f;
		StartCoroutine(TurnToFaceTarget(m_DesiredPosition, 0.4f));
		
		m_PetAnimation.CrossFadeQueued(m_WalkAnim, 0.3f, QueueMode.PlayNow);
		// WALKING hands movement to Update; once Update switches to STANDING on arrival, the bowls
		// are emptied and the eat clip plays.
		SetState(State.WALKING);
		
		yield return StartCoroutine(CheckIfWalkingDone());
		m_FoodManager.EmptyBowls();
		yield return StartCoroutine(m_PetAnimation.WhilePlaying(m_EatAnim));
		
		m_WasHijacked = false;
	}
	
	public void StartPetting(bool a_IsGroom)
	{
		// Petting requests that arrive while another interaction runs are dropped, not queued.
		if (m_WasHijacked == false)
			StartCoroutine(PetCoroutine(a_IsGroom));
	}

	private IEnumerator SleepToStandTransitionCoroutine()
	{
		// The previous hijack value is restored at the end, so a caller such as EatCoroutine or
		// PetCoroutine keeps control after the pet stands.
		bool _PrevHijacked = m_WasHijacked;
		m_WasHijacked = true;
		
		// Checks whether the Animation component has a clip under this name; without one the
		// transition is built from the sleep-to-sit and sit-to-stand clips, each skipped if
		// absent.
		if (m_PetAnimation[m_SleepToStand] == true)	// Dedicated animation....hopefully
		{
			yield return StartCoroutine(m_PetAnimation.WhilePlaying(m_SleepToStand, 0.5f));
		}
		else	// Modular animation
		{
			// While false, Update skips behaviour rolls; it is raised again between the two halves
			// of the modular transition.
			m_CanChangeState = false;
			
			if (m_PetAnimation[m_Sleep2Sit] == true)
			{
				yield return StartCoroutine(m_PetAnimation.WhilePlaying(m_Sleep2Sit));
			}
			
			m_CanChangeState = true;			// Can only exit a sitting transition once behaviours stop
			
			if (m_PetAnimation[m_Sit2Stand] == true)
			{
				yield return StartCoroutine(m_PetAnimation.WhilePlaying(m_Sit2Stand));
			}
		}
		
		// By this point we are standing, so set state to standing
		SetState(State.STANDING);
		m_RefreshTimer = m_BehaviourRefreshRate;
		
		m_WasHijacked = _PrevHijacked;
	}

	
	private IEnumerator StandToSleepTransitionCoroutine()
	{
		// Unlike the wake transition, this clears m_WasHijacked at the end instead of restoring a
		// saved value.
		m_WasHijacked = true;
		
		if (m_PetAnimation[m_StandToSleep] == true)	// Dedicated animation....hopefully
		{
			yield return StartCoroutine(m_PetAnimation.WhilePlaying(m_StandToSleep, 0.5f));
		}
		else	// Modular animation
		{
			m_CanChangeState = false;
			
			if (m_PetAnimation[m_Stand2Sit] == true)
			{
				yield return StartCoroutine(m_PetAnimation.WhilePlaying(m_Stand2Sit));
			}
			
			m_CanChangeState = true;			// Can only move onto this animation once previous behaviours stop
			
			if (m_PetAnimation[m_Sit2Sleep] == true)
			{
				yield return StartCoroutine(m_PetAnimation.WhilePlaying(m_Sit2Sleep));
			}
		}
		
		// By this point we are sleeping, so set state to sleeping
		SetState(State.SLEEPING);
		m_RefreshTimer = m_BehaviourRefreshRate;
		
		m_WasHijacked = false;
	}
	
	private IEnumerator WanderToStandTransitionCoroutine()
	{
		// Ends the wander by switching to STANDING, then turns toward the abandoned wander target
		// over 0.4 s.
		m_WasHijacked = true;
		
		SetState(State.STANDING);
		yield return StartCoroutine(TurnToFaceTarget(m_DesiredPosition, 0.4f));
		
		m_WasHijacked = false;
	}

	
	private IEnumerator PetCoroutine(bool a_IsGroom)
	{
		m_WasHijacked = true;
		
		// Stand up first
		if (m_PetState == State.ANIMATING_SLEEP || m_PetState == State.SLEEPING)
		{
			yield return StartCoroutine(SleepToStandTransitionCoroutine());
		}
		
		// Only WANDERING is interrupted here; a WALKING pet keeps its current walk.
		if (m_PetState == State.WANDERING)
		{
			yield return StartCoroutine(WanderToStandTransitionCoroutine());
		}
		// Play some particles!
		NGUITools.PlaySound(m_Manager.m_Hearts[Random.Range(0, m_Manager.m_Hearts.Length)]);
		ParticleSystem particles = null;
		
		if (a_IsGroom)
		{
			particles = m_GroomParticles;
		}
		else
		{
			particles = m_HeartParticles;
		}
		
		if (particles != null)
		{
			particles.Play();
		}
		
		// The petting clip only plays for a standing pet; in other states the particles start and
		// stop within the same frame.
		switch (m_PetState)
		{
		case State.STANDING:
		case State.ANIMATING_STAND:
			yield return StartCoroutine(m_PetAnimation.WhilePlaying(m_PetStand));
			break;
		default:
			break;
		}
		
		if (particles != null)
		{
			particles.Stop();
		}
		
		m_WasHijacked = false;
	}
	
	
	public void StartPlaying()
	{
		// PlayCoroutine does not clear this; BallLanded does once the ball animation has finished.
		m_WasHijacked = true;
		
		StartCoroutine(PlayCoroutine());
	}
	
	private IEnumerator PlayCoroutine()
	{
		{
			// Stand up first
			if (m_PetState == State.ANIMATING_SLEEP || m_PetState == State.SLEEPING)
			{
				yield return StartCoroutine(SleepToStandTransitionCoroutine());
			}
			
			// The turn toward the camera runs alongside the ready clip rather than before it.
			StartCoroutine(TurnToFaceTarget(m_MainCamera.transform.position, 0.4f));
			
			if (string.IsNullOrEmpty(m_ReadyForBallStandAnim) == false)
			{
				yield return StartCoroutine(m_PetAnimation.WhilePlaying(m_ReadyForBallStandAnim));
			}
		}
	}
	

	public void SendBallCoords(Vector3 a_BallPos)
	{
		StartCoroutine(BallLanded(a_BallPos));
	}
	
	public IEnumerator BallLanded(Vector3 a_BallPos)
	{
		// Go pick up said ball!
		m_DesiredPosition = a_BallPos + Vector3.forward * 1f;
		StartCoroutine(TurnToFaceTarget(m_DesiredPosition, 0.3f));
		SetSpeed(m_WalkSpeed * 2f);
		m_PetAnimation.CrossFadeQueued(m_WalkAnim, 0.3f, QueueMode.PlayNow);
		m_PetState = State.WALKING;
		
		yield return StartCoroutine(CheckIfWalkingDone());
		
		// Only the standing ball animations are drawn from here, so that array must hold at least
		// one entry.
		int randomAnimIndex = Random.Range(0, m_StandingBallPlayAnimations.Length);
		PetAndBallAnimation animToUse = m_StandingBallPlayAnimations[randomAnimIndex];
		
		// animate to the balls position so that we can animate the ball AND the pet
		
		StartCoroutine(SetPositionAndRotation(transform, m_BallRef.m_RealToyForAnimation.transform.position, m_BallRef.m_RealToyForAnimation.transform.rotation, 0.5f));
		m_BallRef.StartAnimation(animToUse.m_BallAnimationClip.name, 0.0f, QueueMode.PlayNow);
		yield return StartCoroutine(m_PetAnimation.WhilePlaying(animToUse.m_PetAnimationClip.name));
		
		SetState(State.STANDING);
		m_WasHijacked = false;
		
		m_BallRef.BallTossFinished();
	}

	private IEnumerator SetPositionAndRotation(Transform a_TransformToSet, Vector3 a_Position, Quaternion a_Rotation, float a_Duration)
	{
		// Reapplies the same pose every frame for a_Duration, timed with Time.deltaTime rather
		// than scrTimeKeeper, overriding any other movement meanwhile.
		float timeElapsed = 0.0f;
		while (timeElapsed < a_Duration)
		{
			// if our transform has been destroyed, get out of this function
			if (a_TransformToSet == null)
			{
				yield break;
			}

			a_TransformToSet.position = a_Position;
			a_TransformToSet.rotation = a_Rotation;
			timeElapsed += Time.deltaTime;
			yield return null;
		}
	}
	
	private IEnumerator CheckIfWalkingDone()
	{
		do
		{
			// Yields before checking, so at least one frame passes; it ends only when something
			// sets STANDING, normally Update on arrival.
			yield return null;
		}
		while (m_PetState != State.STANDING);
	}
	
	private void SetSpeed(float a_Speed)
	{
		// Scales the walk clip with movement speed: the doubled ball-chase speed plays the walk at
		// 2x; m_WalkSpeed must be nonzero.
		m_PetAnimation[m_WalkAnim].speed = a_Speed / m_WalkSpeed;
		m_CurrentSpeed = a_Speed;
	}
	
	public bool CheckIfPointInBounds(Vector3 a_Point)
	{
		// Bounds are inclusive and y is ignored; e.g. with x bounds of -2 and 2, a point at x = 2
		// passes if its z is in range.
		if (a_Point.x > m_MaxWalkBounds.x || a_Point.x < m_MinWalkBounds.x)
		{
			return false;
		}
		
		if (a_Point.z > m_MaxWalkBounds.z || a_Point.z < m_MinWalkBounds.z)
		{
			return false;
		}
		return true;
	}
	
	public bool CanIssueOrders()
	{
		return !m_WasHijacked;
	}
}
