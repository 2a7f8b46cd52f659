/*
 * When DoSplatter is called, shows up to two ground splat decals, each with a random texture and
 * rotation. If fadeDelay is positive, the splats fade out over the last second of that delay and
 * are then hidden. DoSplatter runs the setup itself if Start hasn't yet, so it can be called right
 * after instantiation.
 */
using UnityEngine;

public class scrGroundSplatter : MonoBehaviour {
	public float fadeDelay = -1;
	
	public GameObject splat1;
	public GameObject splat2;
	
	public Texture2D[] tex1;
	public Texture2D[] tex2;
	
	protected Color color1;
	protected Color color2;
	
	protected Material mat1;
	protected Material mat2;
	
	protected float fadeTicker;
	protected scrTimeKeeper sTK;
	
	protected bool ready = false;
	
	void Start(){
		// The ready guard makes setup run once, whether Unity or DoSplatter calls it first.
		if(!ready){
			sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
			// The starting colours are saved so each splatter restores full alpha after a fade.
			color1 = splat1.GetComponent<Renderer>().material.color;
			color2 = splat2.GetComponent<Renderer>().material.color;
			mat1 = splat1.GetComponent<Renderer>().material;
			mat2 = splat2.GetComponent<Renderer>().material;
			splat1.active = false;
			splat2.active = false;
			fadeTicker = 0f;
			ready = true;
		}
	}
	
	void Update(){
		// Zero means no fade is pending; the default fadeDelay of -1 never starts one.
		if(fadeTicker != 0f){
			fadeTicker -= sTK.f_deltaTime;
			if(fadeTicker < 0f){
				fadeTicker = 0f;
				Init();
			} else if(fadeTicker < 1f){
				Color c = color1;
				// Alpha scales with the time left, so 0.5 seconds left gives half the saved alpha.
				c.a *= fadeTicker;
				mat1.color = c;
				c = color2;
				c.a *= fadeTicker;
				mat2.color = c;
			}
		}
	}
	
	public void Init(){
		splat1.active = false;
		splat2.active = false;
		fadeTicker = 0;
	}
	
	public void DoSplatter(){
		if(!ready){
			Start();
		}
		mat1.color = color1;
		mat2.color = color2;
		if(tex1.Length > 0){
			splat1.active = true;
			// Subtracting 0.0001 keeps the index below Length when Random.value is 1; with 3
			// textures, 1.0 gives floor(2.9999), which is 2.
			mat1.mainTexture = tex1[Mathf.FloorToInt(Random.value*(tex1.Length-0.0001f))];
			// Rotations accumulate across calls, each adding a random turn.
			splat1.transform.Rotate(0,Random.value*360,0);
		}
		
		if(tex2.Length > 0){
			splat2.active = true;
			mat2.mainTexture = tex2[Mathf.FloorToInt(Random.value*(tex2.Length-0.0001f))];
			splat2.transform.Rotate(0,Random.value*360,0);
		}
		if(fadeDelay > 0){
			fadeTicker = fadeDelay;
		}
	}
}
