/*
 * A Powerup carrying a float duration that defaults to 5.
 */
using UnityEngine;

public class MagnetPowerup : Powerup
{
	public float duration = 5f;
}
