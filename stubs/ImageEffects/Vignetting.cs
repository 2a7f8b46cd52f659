// Stand-in for the Unity standard-assets image effect Vignetting: a plain camera component that keeps the chromatic
// aberration src/ sets; nothing is drawn.
using UnityEngine;

public class Vignetting : MonoBehaviour
{
	public float chromaticAberration;
}
