/*
 * Sets the orthographic camera size once at Awake from the aspect ratio, using the screen or, when
 * resOverride is set, the override width and height. It then multiplies each listed object's local
 * scale by the chosen size.
 */
using UnityEngine;

public class scrAspectRatioOrtho : MonoBehaviour {

	public Camera orthoCamera;
	public int widthOverride;
	public int heightOverride;
	public bool resOverride;
	
	public GameObject[] objectsToScale;
	
	public float ar169size = 100f;
	public float ar1610size = 100f;
	public float ar32size = 100f;
	public float ar43size = 112f;
	public float ar54size = 112f;
	
	public float ar169scale = 1f;
	public float ar1610scale = 1f;
	public float ar32scale = 1f;
	public float ar43scale = 1f;
	public float ar54scale = 1f;

	void Awake () {
		float wantedAspect = (float)Screen.width / (float)Screen.height;
		if(resOverride){
			wantedAspect = (float)widthOverride / (float)heightOverride;
		}
		// The bands are half-open. At 1024x768 the ratio is 1.333, which fails < 1.30 and passes <
		// 1.40, so ar43size applies. At 1920x1080 the ratio is 1.778, which falls through to
		// ar169size.
		if(wantedAspect < 1.30f){
			orthoCamera.orthographicSize = ar54size;
		} else if(wantedAspect < 1.40f){
			orthoCamera.orthographicSize = ar43size;
		} else if(wantedAspect < 1.55f){
			orthoCamera.orthographicSize = ar32size;
		} else if(wantedAspect < 1.65f){
			orthoCamera.orthographicSize = ar1610size;
		} else {
			orthoCamera.orthographicSize = ar169size;
		}
		
		if(objectsToScale.Length > 0){
			foreach(GameObject g in objectsToScale){
				if(g != null){
					// Scale is multiplied by the size itself, so a size of 100 makes a unit-scale
					// object 100 times larger.
					g.transform.localScale *= orthoCamera.orthographicSize;
				}
			}
		}
	}
}
