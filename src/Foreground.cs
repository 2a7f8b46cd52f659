/*
 * Tags a scene object with its ForegroundType for other code.
 */
using UnityEngine;

public class Foreground : MonoBehaviour {

	public ForegroundType type;
}
