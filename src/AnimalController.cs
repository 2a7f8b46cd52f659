/*
 * Drives a pet model's legacy Animation through a small state machine. Init takes an
 * AnimationManager, resets and scales the model, checks that each clip name is set, caches the
 * renderer, collider and rigidbody, and starts the idle clip. The Animate_ methods crossfade to a
 * clip through BlendToAnim and record the state, so a repeat request for the same state does
 * nothing. Hide and Show toggle visibility, collision and physics with particle effects, and Show
 * returns the pet to idle after a delay. Every other method reads animalManager, so Init must
 * succeed first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AnimalController : MonoBehaviour {
	enum EInternalState {
		eInvalid = 0,
		eIdle = 1,
		eRun = 2,
		eJump = 3,
		eDive = 4,
		eStrafeLeft = 5,
		eStrafeRight = 6,
	}
	/// <summary>
	/// Set only by Init, and every other method reads it.
	/// </summary>
	private AnimationManager animalManager;
	public Animation animalAnimation;
	public ParticleSystem disappearEffect;
	public ParticleSystem appearEffect;

	protected SkinnedMeshRenderer m_SkinnedMeshRenderer;
	protected Collider m_Collider;
	protected Rigidbody m_Rigidbody;


	/// <summary>
	/// Compared by each Animate_ method to skip repeat requests. It stays eInvalid until the first
	/// Animate_ call or the end of Show's coroutine.
	/// </summary>
	EInternalState m_eState = EInternalState.eInvalid;

	/// <summary>
	/// Name of the clip last played or blended in. BlendToAnim fades this clip out when it
	/// switches.
	/// </summary>
	string m_strCurrentAnim = string.Empty;
	

	// Use this for initialization
	public bool Init (AnimationManager a_refMgr) {
		// Returns false without changing anything when the manager or its model is missing.
		if (a_refMgr == null) {
			return false;
		}
		if (a_refMgr.m_Model == null) {
			return false;
		}

		animalManager = a_refMgr;
		animalAnimation = animalManager.m_Model;

		// Reset transform
		animalManager.gameObject.transform.localPosition = Vector3.zero;
		animalManager.gameObject.transform.localScale = Vector3.one;
		
		// The base scale is the model's own local scale, except for two named models that get
		// fixed base scales.
		Vector3 scale = animalManager.m_Model.gameObject.transform.localScale;
		if (animalManager.m_Model.name == "Salamander")
		{
			scale = Vector3.one;
		}else if (animalManager.m_Model.name == "Penguin")
		{
			scale = Vector3.one * 3f;
		}

		// m_PetScalar maps linearly onto 0.85 to 1.15, so 0.5 gives 1.0. Mathf.Lerp clamps it to
		// that range, and the result is then multiplied by the species default scale.
		float actualScale = Mathf.Lerp(0.85f, 1.15f, PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PetScalar);
		actualScale *= PetDataUtility.GetPetDefaultScale((EPetSpecies)PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex);

		animalManager.m_Model.gameObject.transform.localScale = scale * actualScale;


		#region Verification
		// An empty clip name only logs an error here, and Init still goes on to return true.
		if (String.IsNullOrEmpty(animalManager.m_AttackIdleAnimation)) {
			Debug.LogError("[" + gameObject.name + "] AnimalController.Init() : No combat idle anim set!", gameObject);
		}
		if (String.IsNullOrEmpty(animalManager.m_RunAnimation)) {
			Debug.LogError("[" + gameObject.name + "] AnimalController.Init() : No run anim set!", gameObject);
		}
		if (String.IsNullOrEmpty(animalManager.m_JumpAnimation)) {
			Debug.LogError("[" + gameObject.name + "] AnimalController.Init() : No jump anim set!", gameObject);
		}
		if (String.IsNullOrEmpty(animalManager.m_DiveAnimation)) {
			Debug.LogError("[" + gameObject.name + "] AnimalController.Init() : No dive anim set!", gameObject);
		}
		if (String.IsNullOrEmpty(animalManager.m_StrafeLeftAnimation)) {
			Debug.LogError("[" + gameObject.name + "] AnimalController.Init() : No left strafe anim set!", gameObject);
		}
		if (String.IsNullOrEmpty(animalManager.m_StrafeRightAnimation)) {
			Debug.LogError("[" + gameObject.name + "] AnimalController.Init() : No right strafe anim set!", gameObject);
		}
		#endregion
		
		ResetAllAnimationSpeed();
		
		// Each lookup searches the manager's object and its children and may return null. Hide and
		// EnableAfterSeconds check for null before use.
		m_SkinnedMeshRenderer = animalManager.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		m_Collider = animalManager.gameObject.GetComponentInChildren<Collider>();
		m_Rigidbody = animalManager.gameObject.GetComponentInChildren<Rigidbody>();
		
		// Play idle
		m_strCurrentAnim = animalManager.m_AttackIdleAnimation;
		// Idle is recorded as the current clip so the first blend fades it out. m_eState is left
		// unchanged here.
		animalAnimation.Play(m_strCurrentAnim);
		
		return true;
	}
	
	/// <summary>
	/// Freezes all six clips. BlendToAnim sees the near-zero speed of its target clip and restores
	/// speeds, so the next Animate_ call resumes playback.
	/// </summary>
	public void PauseAllAnimationSpeed () {
		animalAnimation[animalManager.m_AttackIdleAnimation].speed = 0;
		animalAnimation[animalManager.m_RunAnimation].speed = 0;
		animalAnimation[animalManager.m_JumpAnimation].speed = 0;
		animalAnimation[animalManager.m_DiveAnimation].speed = 0;
		animalAnimation[animalManager.m_StrafeLeftAnimation].speed = 0;
		animalAnimation[animalManager.m_StrafeRightAnimation].speed = 0;
	}

	/// <summary>
	/// Sets all six clips to speed 1, then applies overrides by model object name. Tiger gets run
	/// 1.5 and jump 1.9, and Fox gets 1.8 on jump and both strafes.
	/// </summary>
	public void ResetAllAnimationSpeed () {
		animalAnimation[animalManager.m_AttackIdleAnimation].speed = 1;
		animalAnimation[animalManager.m_RunAnimation].speed = 1;
		animalAnimation[animalManager.m_JumpAnimation].speed = 1;
		animalAnimation[animalManager.m_DiveAnimation].speed = 1;
		animalAnimation[animalManager.m_StrafeLeftAnimation].speed = 1;
		animalAnimation[animalManager.m_StrafeRightAnimation].speed = 1;

		if (animalManager.m_Model.gameObject.name == "Tiger") {
			animalAnimation[animalManager.m_RunAnimation].speed = 1.5f;
			animalAnimation[animalManager.m_JumpAnimation].speed = 1.9f;
		}
		
		if (animalManager.m_Model.gameObject.name == "Fox") {
			animalAnimation[animalManager.m_JumpAnimation].speed = 1.8f;
			animalAnimation[animalManager.m_StrafeLeftAnimation].speed = 1.8f;
			animalAnimation[animalManager.m_StrafeRightAnimation].speed = 1.8f;
		}
	}
	
	/// <summary>
	/// Uses a 0.3 s fade, longer than the 0.2 s used by the other Animate_ methods.
	/// </summary>
	public void Animate_Run () {
		// Redundant check!
		if (m_eState == EInternalState.eRun) {
			return;
		}
		
		if (BlendToAnim(animalManager.m_RunAnimation, 0.3f) == false) {
			Debug.LogError("[" + gameObject.name + "] AnimalController.Jump() : Unable to blend anim!", gameObject);
		}
		// The state is recorded even when the blend reports failure, so a repeat call will not
		// retry it.
		m_eState = EInternalState.eRun;
	}
	
	public void Animate_Jump () {
		// Redundant check!
		if (m_eState == EInternalState.eJump) {
			return;
		}
		
		if (BlendToAnim(animalManager.m_JumpAnimation, 0.2f) == false) {
			Debug.LogError("[" + gameObject.name + "] AnimalController.Jump() : Unable to blend anim!", gameObject);
		}
		m_eState = EInternalState.eJump;
	}
	
	/// <summary>
	/// Same pattern as Animate_Jump, for the dive clip.
	/// </summary>
	public void Animate_Dive () {
		// Redundant check!
		if (m_eState == EInternalState.eDive) {
			return;
		}
		
		if (BlendToAnim(animalManager.m_DiveAnimation, 0.2f) == false) {
			Debug.LogError("[" + gameObject.name + "] AnimalController.Jump() : Unable to blend anim!", gameObject);
		}
		m_eState = EInternalState.eDive;
	}
	
	/// <summary>
	/// Same pattern, for the left strafe clip.
	/// </summary>
	public void Animate_StrafeLeft () {
		// Redundant check!
		if (m_eState == EInternalState.eStrafeLeft) {
			return;
		}
		
		if (BlendToAnim(animalManager.m_StrafeLeftAnimation, 0.2f) == false) {
			Debug.LogError("[" + gameObject.name + "] AnimalController.Jump() : Unable to blend anim!", gameObject);
		}
		m_eState = EInternalState.eStrafeLeft;
	}
	
	/// <summary>
	/// Same pattern, for the right strafe clip.
	/// </summary>
	public void Animate_StrafeRight () {
		// Redundant check!
		if (m_eState == EInternalState.eStrafeRight) {
			return;
		}
		
		if (BlendToAnim(animalManager.m_StrafeRightAnimation, 0.2f) == false) {
			Debug.LogError("[" + gameObject.name + "] AnimalController.Jump() : Unable to blend anim!", gameObject);
		}
		m_eState = EInternalState.eStrafeRight;
	}
	
	/// <summary>
	/// Returns false only for a null or empty name. With no current clip it plays the new clip
	/// outright. Otherwise it fades the current clip's weight to 0 and the new clip's to 1 over
	/// a_fFadeLength seconds.
	/// </summary>
	private bool BlendToAnim (string a_strNewAnim, float a_fFadeLength = 0.5f) {
		if (String.IsNullOrEmpty(a_strNewAnim)) {
			return false;
		}
		
		// The 0.001 threshold catches the speed of 0 set by PauseAllAnimationSpeed. The reset then
		// restores all six clips, not just this one.
		if (Mathf.Abs(animalAnimation[a_strNewAnim].speed) < 0.001f) {
			ResetAllAnimationSpeed();
		}
		
		if (String.IsNullOrEmpty(m_strCurrentAnim)) {
			animalAnimation.Play(a_strNewAnim);
		}
		else {
		
			animalAnimation.Blend(m_strCurrentAnim, 0, a_fFadeLength);
			animalAnimation.Blend(a_strNewAnim, 1, a_fFadeLength);
		}
		// Updated after the blend so the next switch fades this clip out.
		m_strCurrentAnim = a_strNewAnim;
		
		return true;
	}


	/// <summary>
	/// Takes effect at once. The renderer and collider are turned off, and the rigidbody is made
	/// kinematic so physics no longer moves it.
	/// </summary>
	public void Hide () {

		if(m_SkinnedMeshRenderer != null) {
			m_SkinnedMeshRenderer.enabled = false;
		}
		if(m_Collider != null) {
			m_Collider.enabled = false;
		}
		if(m_Rigidbody != null) {
			m_Rigidbody.isKinematic = true;
		}
		this.disappearEffect.Play();
	}

	public void Show () {

		// The appear effect starts immediately, while the model returns 0.5 s later through the
		// coroutine.
		this.appearEffect.Play();
		StartCoroutine(EnableAfterSeconds(0.5f));
	}

	/// <summary>
	/// Waits duration seconds, then undoes each change Hide made.
	/// </summary>
	public IEnumerator EnableAfterSeconds(float duration)
	{

		yield return new WaitForSeconds(duration);

		if(m_SkinnedMeshRenderer != null) {
			m_SkinnedMeshRenderer.enabled = true;
		}
		if(m_Collider != null) {
			m_Collider.enabled = true;
		}
		if(m_Rigidbody != null) {
			m_Rigidbody.isKinematic = false;
		}
		// Always returns to idle and records the idle state, so a later Animate_ call blends again.
		m_strCurrentAnim = animalManager.m_AttackIdleAnimation;
		animalAnimation.Play(m_strCurrentAnim);
		m_eState = EInternalState.eIdle;
	}

}
