/*
 * ScrollCameraUp and ScrollCameraDown set scrollTimer from scrollTimes[0] or scrollTimes[1], so
 * scrollTimes needs at least two entries.
 */
using UnityEngine;

public class scrMenuCameraControl : MonoBehaviour {
	public Vector3[] scrollVectors;
	public float[] scrollTimes;
	public Camera scrollCamera;
	
	protected float scrollOffset;
	protected float scrollTimer;

	void Start () {
	}
	
	void Update () {
	}
	
	public void ScrollCameraUp()
	{
		scrollTimer = scrollTimes[0];
	}
	
	public void ScrollCameraDown()
	{
		scrollTimer = scrollTimes[1];
	}

}
