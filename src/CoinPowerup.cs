/*
 * A Powerup carrying an integer value that defaults to 20.
 */
using UnityEngine;

public class CoinPowerup : Powerup
{
	public int value = 20;
}
