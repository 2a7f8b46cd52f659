/*
 * A yieldable wait timed by realtimeSinceStartup, so Time.timeScale does not stretch it; MoveNext
 * stays true until the target fixed at construction passes.
 */
using UnityEngine;
using System.Collections;

public class WaitForSecondsIgnoreTimeScale : IEnumerator {
    private float _targetTime;
	
	
	public WaitForSecondsIgnoreTimeScale(float time){
		_targetTime = Time.realtimeSinceStartup + time;
	}
	
	public void Reset () {
        _targetTime = 0;
    }

	public bool MoveNext () {
        return Time.realtimeSinceStartup < _targetTime;
    }
	
	public object Current {
        get { return null; }
    }
}
