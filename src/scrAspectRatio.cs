/*
 * At start, pushes listed objects and cameras outward in proportion to how far the screen's aspect
 * ratio lies past 4:3 toward 16:9, optionally from a fixed override resolution.
 */
using UnityEngine;

public class scrAspectRatio : MonoBehaviour
{
	public GameObject[] objectsToOffset;
	public GameObject[] objectsToScale;

	public int widthOverride;
	public int heightOverride;
	public bool resOverride;

	public Vector3 scaleFactor;

	public Camera[] camPosOffset;
	public Camera[] camFovOffset;

	public float ar169offset = 2.75f;
	public float ar169offsetCam = 5.2f;

	void Start()
	{
		//get aspect ratio of screen
		float ar5to4 = 5.0f/4.0f;
		float ar4to3 = 4.0f/3.0f;
		float ar3to2 = 3.0f/2.0f;
		float ar16to10 = 16.0f/10.0f;
		float ar16to9 = 16.0f/9.0f;

		float aRation = (float)Screen.width / Screen.height;

		if(resOverride)
			aRation = (float)widthOverride / (float)heightOverride;

		// The result is 0 at 4:3 and 1 at 16:9. For 16:10, (1.6-1.333)/(1.778-1.333) ≈ 0.6.
		float xRatio = (aRation-ar4to3)/(ar16to9-ar4to3);
		
		Debug.Log(""+aRation);

		//OFFSET OBJECTS
		for(int i = 0; i < objectsToOffset.Length; i++)
		{
			GameObject go = objectsToOffset[i];
			// Objects left of x=0 move further left, right ones further right, and those at zero
			// stay put.
			if(go.transform.position.x < 0.0f)
			{
				go.transform.position += new Vector3(-xRatio*ar169offset, 0.0f,0.0f);
			}
			else if(go.transform.position.x > 0.0f)
			{
				go.transform.position += new Vector3(xRatio*ar169offset, 0.0f,0.0f);
			}
		}

		//OFFSET CAMERAS
		if(camPosOffset.Length > 0)
		{
			for(int i = 0; i < camPosOffset.Length; i++)
			{
				Camera c = camPosOffset[i];
				Ray r = c.ViewportPointToRay(new Vector3(0.5f,0.5f,0));
				// Moves the camera backward along its centre view ray by xRatio times
				// ar169offsetCam.
				c.transform.position = c.transform.position+ r.direction * -xRatio*ar169offsetCam;
			}
		}
	}
}
