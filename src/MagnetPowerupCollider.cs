/*
 * Pulls coins toward the player while active and switches itself off after a timed duration, then
 * plays an expiry sound.
 */
using System.Collections;
using UnityEngine;

public class MagnetPowerupCollider : MonoBehaviour {
	bool magnetIsActive = false;
	float time;

	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer("Coin")) {
			Coin coin = other.gameObject.GetComponent<Coin> ();
			coin.MoveToPlayer ();
		}
	}

	public IEnumerator EnableForSeconds (float duration)
	{
		while (duration > 0) {
			while (PlayerController.instance.GamePaused) yield return new WaitForFixedUpdate ();
			duration -= Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate ();
		}
		this.gameObject.SetActive (false);
		RunnerSoundManager.instance.Play ("Player_Powerup_Expired", SoundType.SFX, null);
	}
}
