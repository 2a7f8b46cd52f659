using UnityEngine;
using System.Collections;

/// <summary>
/// Timed effect driven by sign-encoded schedules: each delay/length array holds positive seconds
/// while pending and the negated value once handled. Parallel arrays must have matching lengths per
/// group, or the loops index past the shorter array.
/// </summary>
public class scrParticleEffect : MonoBehaviour {

	public ParticleEmitter[]	emittersOneShot;       
	public float[] 				emittersOneShotDelay;  
	public ParticleEmitter[]	emittersTimed;         
	public float[] 				emittersTimedDelay;    
	public float[] 				emittersTimedLength;   

	public ParticleSystem[]		particlesOneShot;      
	public float[] 				particlesOneShotDelay; 
	public ParticleSystem[]		particlesTimed;        
	public float[] 				particlesTimedDelay;   
	public float[] 				particlesTimedLength;  

	public scrGroundSplatter[]	groundSplatters;       
	public float[] 				groundSplattersDelay;  
	public bool[] 				groundSplattersPersist;

	public GameObject[] 		propObjects;           
	public float[] 				propObjectsDelay;      
	public float[] 				propObjectsLength;

	public scrAudioMute			sfx;					// audio player to trigger SFX from
	public int[] 				sfxIndex;				// SFX index to trigger
	public float[] 				sfxDelay;				// Delay to trigger SFX 
	
	public bool 				activateOnEnable;
	public bool 				cameraShake;
	
	public bool 				useWorldPosition;
	
	public bool 				destroyAfterSomeTime;

	protected GameObject 		callingObject;			

	// These are "required" for Instantiation to work properly. (no args)
	protected bool 				initialised;      		// whether the following vars have been cached?
	protected Transform 		_target;      			
	protected Vector3 			_targetPos; 			
	// /end Required vars

	protected scrTimeKeeper 	sTK;   
	protected float 			ticker;
	protected float 			lifeTime;
	protected int 				progress;              

	// These vars are used to restore the parent state when spawned from the pool
	protected Vector3 			offset;                
	protected Vector3 			startScale;            
	protected Vector3 			startEuler;        
	// /end restore parent state 
	
	public bool m_DestroyOnDisable = false;

	/// <summary>
	/// Setting a target clears the fixed position and the reverse, so only one of them drives
	/// placement.
	/// </summary>
	public Transform target 
		{set { _target = value; _targetPos = Vector3.zero; } }
		
	public Vector3 targetPos
		{set { _targetPos = value; _target = null; } }
	
	public void OffsetOffset( Vector3 a_AddOffset )
	{
		offset += a_AddOffset;
	}

	public void SetOffset( Vector3 a_NewOffset )
	{
		offset = a_NewOffset;
	}
	
	public void TriggerEffectDelayed(GameObject go, float delay) {
		StartCoroutine( _TriggerEffectDelayed( go, delay ) );
	}
	
	IEnumerator _TriggerEffectDelayed(GameObject go, float delay) {
		yield return new WaitForSeconds(delay);
		TriggerEffect(go);
	}
	
	public void TriggerEffect(GameObject go) {
		// Get a reference to the time keeper
		if (sTK == null)
			sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		
		// start the ticker
		if (ticker == 0) {
			// A ticker of 0 means idle; Update only runs the schedule while it is positive, so a
			// zero delta is bumped to a tiny positive value to start the run.
			ticker = sTK.f_realDeltaTime;
			
			if (ticker == 0)
				ticker = 0.0001f;
		}
		// Reset so the idle self-destruct countdown starts over on each trigger.
		lifeTime = 0;

		// set position from target
		if (!useWorldPosition) {
			if (_target == null) {
				transform.position = _targetPos + offset;
			} else {
				// Collider bounds centre is preferred so the effect sits at the middle of the body
				// rather than its pivot.
				if (_target.GetComponent<Collider>() != null) {
					transform.position = _target.GetComponent<Collider>().bounds.center + offset;
				} else {
					transform.position = _target.position + offset;
				}
				transform.eulerAngles = _target.eulerAngles;
			}
		}
		
		callingObject = go;
		
		if (cameraShake) {
			scrOrbitCameraController eCCC = FindObjectOfType(typeof(scrOrbitCameraController)) as scrOrbitCameraController;
			if (eCCC != null)
				eCCC.Shake();
			else
				Debug.LogWarning("scrParticleEffect:TriggerEffect() - cannot shake camera: cannot find scrOrbitCameraController object");
		}
	}
	
	/// <summary>
	/// Caches the spawn-time local transform so Init can restore it when the object is reused from
	/// a pool.
	/// </summary>
	void Awake() {
		sTK = scrTimeKeeper.Instance;
		
		// Cache off spawn state "required" for Instantiation to work properly. (no args)
		offset = transform.localPosition;
		startEuler = transform.localEulerAngles;
		startScale = transform.localScale;
		
		initialised = true;
	}
	
	void OnEnable() {
		if (activateOnEnable) {
			TriggerEffect(gameObject);
		}
	}
	
	void OnDisable() {
		if (m_DestroyOnDisable) {
			Destroy(gameObject);
		}
	}
	
	// Flips a delay's sign to mark it fired; a 0 becomes the smallest negative float, since a
	// negated 0 still reads as pending.
	static void MarkFired(ref float a_Delay) {
		a_Delay = a_Delay == 0 ? -float.Epsilon : -a_Delay;
	}

	void Update() {
		if (ticker > 0) {
			bool unInitialised = true;
			
			// set position to target
			if (_target != null && !useWorldPosition) {
				if (_target.GetComponent<Collider>() != null) {
					transform.position = _target.GetComponent<Collider>().bounds.center + offset;
				} else {
					transform.position = _target.position + offset;
				}
				transform.eulerAngles = _target.eulerAngles;
			}

			for (int i = 0; i < emittersOneShotDelay.Length; i++) {
				if (emittersOneShotDelay[i] >= 0) {
					if (ticker > emittersOneShotDelay[i]) {
						// Sign flip marks this entry as fired; a negative delay is skipped until
						// the arrays are reset, so each entry fires once per run. A delay of 0
						// fires on the first tick because the ticker starts above 0 (see MarkFired).
						MarkFired(ref emittersOneShotDelay[i]);
						emittersOneShot[i].gameObject.SetActiveRecursively(true);
						emittersOneShot[i].Emit();
					}
					unInitialised = false;
				}
			}
			
			for (int i = 0; i < particlesOneShotDelay.Length; i++) {
				if (particlesOneShotDelay[i] >= 0) {
					if (ticker > particlesOneShotDelay[i]) {
						MarkFired(ref particlesOneShotDelay[i]);
						particlesOneShot[i].gameObject.SetActiveRecursively(true);
						particlesOneShot[i].Emit(1);
					}
					unInitialised = false;
				}
			}
			
			if (sfx != null) {
				for (int i = 0; i < sfxDelay.Length; i++) {
					if (sfxDelay[i] >= 0) {
						if (ticker > sfxDelay[i]) {
							MarkFired(ref sfxDelay[i]);
							sfx.PlaySFX(sfxIndex[i]);
						}
						unInitialised = false;
					}
				}
			}
			
			// Emitters are tricksy
			for (int i = 0; i < emittersTimedDelay.Length; i++) {
				if (emittersTimedDelay[i] >= 0) {
					if (ticker > emittersTimedDelay[i]) {
						MarkFired(ref emittersTimedDelay[i]);
						emittersTimed[i].gameObject.SetActiveRecursively(true);
						emittersTimed[i].emit = true;
					}
					unInitialised = false;
				} else if (emittersTimedLength[i] >= 0) {
					// Stop time is measured from the start delay: the delay is already negated
					// here, so -delay + length, e.g. delay 0.5 and length 2 stops at ticker 2.5.
					if (ticker > -emittersTimedDelay[i] + emittersTimedLength[i]) {
						emittersTimedLength[i] *= -1;
						emittersTimed[i].emit = false;
					}
					unInitialised = false;
				}
			}
			
			for (int i = 0; i < particlesTimedDelay.Length; i++) {
				// Uses > 0 rather than >= 0, so a timed particle with delay 0 never starts and its
				// length branch runs at once, which disables emission and destroys this effect
				// after 0.5 seconds.
				if (particlesTimedDelay[i] > 0) {
					if (ticker > particlesTimedDelay[i]) {
						particlesTimedDelay[i] *= -1;
						particlesTimed[i].gameObject.SetActiveRecursively(true);
						particlesTimed[i].enableEmission = true;
					}
					unInitialised = false;
				} else if (particlesTimedLength[i] > 0) {
					if (ticker > -particlesTimedDelay[i] + particlesTimedLength[i]) {
						particlesTimedLength[i] *= -1;
						particlesTimed[i].enableEmission = false;
						// Destroys the whole effect object, so a pooled instance holding a timed
						// particle is removed from play rather than reused.
						Destroy(gameObject, 0.5f); // destroy this particle effect, after the particles had a chance to die.
					}
					unInitialised = false;
				}
			}
			
			for (int i = 0; i < groundSplattersDelay.Length; i++) {
				if (groundSplattersDelay[i] >= 0) {
					if (ticker > groundSplattersDelay[i]) {
						RaycastHit gHit = new RaycastHit();

						// Casts 5 units down from 2 units above the effect, so ground up to 3
						// units below is found; the splat is placed only on a hit in the masked
						// layers.
						if (Physics.Raycast (transform.position + new Vector3(0, 2, 0), -Vector3.up, out gHit, 5, 133120))
						{				
							MarkFired(ref groundSplattersDelay[i]);

							// Persistent splats are cloned and parented to the hit object so they
							// stay after the template is reset; the template is reinitialised at
							// once.
							if (groundSplattersPersist[i]) {
								scrGroundSplatter eSI = Instantiate( groundSplatters[i] ) as scrGroundSplatter;
								
								eSI.transform.parent = gHit.transform;
								eSI.transform.position = gHit.point;
								eSI.DoSplatter();
								groundSplatters[i].Init();
							} else {
								groundSplatters[i].gameObject.SetActive(true);
								groundSplatters[i].transform.position = gHit.point;
								groundSplatters[i].DoSplatter();
							}
						} else {
							// A miss still marks the entry as handled, so a splat with no ground
							// beneath is skipped instead of retried every frame.
							MarkFired(ref groundSplattersDelay[i]);
							groundSplatters[i].Init();
						}
					}
					unInitialised = false;
				}
			}
			
			for (int i = 0; i < propObjectsDelay.Length; i++) {
				if (propObjectsDelay[i] >= 0) {
					if (ticker > propObjectsDelay[i]) {
						MarkFired(ref propObjectsDelay[i]);
						propObjects[i].gameObject.SetActiveRecursively(true);
					}
					unInitialised = false;
				} else if (propObjectsLength[i] >= 0) {
					if (ticker > -propObjectsDelay[i] + propObjectsLength[i]) {
						propObjectsLength[i] *= -1;
						propObjects[i].gameObject.SetActiveRecursively(false);
					}
					unInitialised = false;
				}
			}
			
			ticker += sTK.f_realDeltaTime;

			// All objects have run
			if (unInitialised) { 
				// Reached only on a tick where every entry was already negative, so the run ends
				// one frame after the last step fires. Flipping every sign back restores the
				// positive configured values for the next trigger (a 0 comes back as float.Epsilon,
				// which still fires on the first tick).
				ticker = 0;

				// Reset all delayed effects
				for (int i = 0; i < emittersOneShotDelay.Length; i++) {
					emittersOneShotDelay[i] *= -1;
				}
				for (int i = 0; i < emittersTimedDelay.Length; i++) {
					emittersTimedDelay[i] *= -1;
				}
				for (int i = 0; i < emittersTimedLength.Length; i++) {
					emittersTimedLength[i] *= -1;
				}
				for (int i = 0; i < particlesOneShotDelay.Length; i++) {
					particlesOneShotDelay[i] *= -1;
				}
				for (int i = 0; i < particlesTimedDelay.Length; i++) {
					particlesTimedDelay[i] *= -1;
				}
				for (int i = 0; i < particlesTimedLength.Length; i++) {
					particlesTimedLength[i] *= -1;
				}
				for (int i = 0; i < groundSplattersDelay.Length; i++) {
					groundSplattersDelay[i] *= -1;
				}
				for (int i = 0; i < propObjectsDelay.Length; i++) {
					propObjectsDelay[i] *= -1;
				}
				for (int i = 0; i < propObjectsLength.Length; i++) {
					propObjectsLength[i] *= -1;
				}
				for (int i = 0; i < sfxDelay.Length; i++) {
					sfxDelay[i] *= -1;
				}
			}
			
		} else {
			// While idle, an effect flagged for it destroys itself after 10 seconds without a
			// trigger.
			if (lifeTime > 10 && destroyAfterSomeTime) {
				Destroy(gameObject);
			}
		}
		
		if (sTK != null)
			lifeTime += sTK.f_realDeltaTime;
	}
	
	public void Init() {
		_target = null;
		_targetPos = Vector3.zero;
		
		// On reuse the cached local transform is put back; offset may have been changed by
		// SetOffset or OffsetOffset, and that value is what gets restored.
		if (initialised) {
			//! if this component is being reused, reset the parent-object to its caching
			transform.localScale = startScale;
			transform.localPosition = offset;
			transform.localEulerAngles = startEuler;
		} else {
			// cache off the start state of the parent too...danger here if other code comes in and changes this, THEN inits...
			startScale = transform.localScale;
			offset = transform.localPosition;
			startEuler = transform.localEulerAngles;
		}
		
		initialised = true;
		// /end Required vars		
		
		ticker = 0;
		
		// Init only turns negative entries positive, so it is safe to call on a fresh or
		// half-finished schedule.
		for (int i = 0; i < emittersOneShotDelay.Length; i++) {
			if (emittersOneShotDelay[i] < 0) {
				emittersOneShotDelay[i] *= -1;
			}
		}
		for (int i = 0; i < emittersTimedDelay.Length; i++) {
			if (emittersTimedDelay[i] < 0) {
					emittersTimedDelay[i] *= -1;
					emittersTimed[i].emit = false;
			}
		}
		for (int i = 0; i < emittersTimedLength.Length; i++) {
			if (emittersTimedLength[i] < 0) {
				emittersTimedLength[i] *= -1;
			}
		}
		
		for (int i = 0; i < particlesOneShotDelay.Length; i++) {
			if (particlesOneShotDelay[i] < 0) {
				particlesOneShotDelay[i] *= -1;
			}
		}
		for (int i = 0; i < particlesTimedDelay.Length; i++) {
			if (particlesTimedDelay[i] < 0) {
					particlesTimedDelay[i] *= -1;
					particlesTimed[i].enableEmission = false;
			}
		}
		for (int i = 0; i < particlesTimedLength.Length; i++) {
			if (particlesTimedLength[i] < 0) {
				particlesTimedLength[i] *= -1;
			}
		}
		
		for (int i = 0; i < groundSplattersDelay.Length; i++) {
			if (groundSplattersDelay[i] < 0) {
				groundSplattersDelay[i] *= -1;
				groundSplatters[i].Init();
			}
		}
		
		for (int i = 0; i < propObjectsDelay.Length; i++) {
			if (propObjectsDelay[i] < 0) {
				propObjectsDelay[i] *= -1;
				propObjects[i].gameObject.SetActiveRecursively(false);
			}
		}
		for (int i = 0; i < propObjectsLength.Length; i++) {
			if (propObjectsLength[i] < 0) {
				propObjectsLength[i] *= -1;
			}
		}
		
		
		for (int i = 0; i < sfxDelay.Length; i++) {
			if (sfxDelay[i] < 0) {
				sfxDelay[i] *= -1;
			}
		}
	}

}
