using UnityEngine;

/// <summary>
/// Loops walkAnim and overlays two additive head-turn clips. Their pose is set each frame through
/// normalizedTime instead of by playback.
/// </summary>
public class AnimationLayerBlend : MonoBehaviour {

// store the names of the animations we'll use later.
public string  walkAnim;
public string	turnAnimLeft;
public string 	turnAnimRight;
public Animation	anim;
AnimationState  walk;
AnimationState  turnLeft;
AnimationState  turnRight;

// Use this for initialization
void Start () {

	// get the walk animation state and cache it.
	walk = anim[walkAnim];
	
	// get the turn animations, and add them both to layer 10, which is a high
	// layer that will make sure our animations take priority.
	
	turnLeft = anim[turnAnimLeft];
	turnRight = anim[turnAnimRight];
	
	turnLeft.layer = 10;
	turnRight.layer = 10;
	
	// Since we want to control these animations manually, we'll want to disable
	// the automatic time based playback.  To do this, set the blend mode to
	// AnimationBlendMode.Additive.
	// We'll also clamp wrapping, since we are only playing a short segment
	// of our animations.
	turnLeft.blendMode    = AnimationBlendMode.Additive;
	turnLeft.wrapMode     = WrapMode.ClampForever;
	
	// enable the animation state, so that Unity won't ignore it.  We also
	// set it's initial weight to 1, to force it to full blending.
	turnLeft.enabled    = true;
	turnLeft.weight     = 1;

	
	turnRight.blendMode    = AnimationBlendMode.Additive;
	turnRight.wrapMode     = WrapMode.ClampForever;
	turnRight.enabled    = true;
	turnRight.weight     = 1;
	
	// to make sure it's running, we'll set the animation that will be handling
	// the walking to loop!
	anim[walkAnim].wrapMode = WrapMode.Loop;
	
	anim.Play(walkAnim);
	
}

/// <summary>
/// Sin sweeps turn between -1 and 1, completing one left-and-right cycle about every 6.28 seconds.
/// </summary>
void Update(){
	// now, we'll use the Sin functin to create fake turning movement.
	float turn  = Mathf.Sin(Time.time);
	
	// use our Turn Head function to have the animations sync up with
	// our turn.
	
	TurnHeadTo(turn);
}

/// <summary>
/// The sign of turn picks the clip, and its magnitude becomes that clip's normalized time. For
/// example, -0.3 sets turnRight to 0.3 and turnLeft to 0. Magnitudes above 1 hold the last frame
/// because of ClampForever.
/// </summary>
public void TurnHeadTo(float turn){
	
	if( turn > 0 ){
		// positive value means we're turning left, so set turn slider
		// to appropriate value
		
		turnLeft.normalizedTime = turn;
		// An additive clip at time 0 adds nothing, because additive blending is relative to the
		// clip's first frame.
		turnRight.normalizedTime = 0;
	}else if( turn < 0 ){
		
		// otherwise, set it to negative value, but turn on Right instead
		// of left.
		
		turnLeft.normalizedTime = 0;
		turnRight.normalizedTime = -turn;
	}else{
		// if turn was 0, turn off both.
		
		turnLeft.normalizedTime = 0;
		turnRight.normalizedTime = 0;
	}
	
	
	
}

}
