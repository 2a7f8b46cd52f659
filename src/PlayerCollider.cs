using UnityEngine;

public class PlayerCollider : MonoBehaviour {
	public static System.Action OnObstacleCollide;
	public static System.Action OnCoinCollide;
	public static System.Action<Powerup> OnPowerupCollide;

	void OnTriggerEnter (Collider other)
	{
		GameObject go = other.gameObject;

		//Obstacle collided
		if (go.layer == LayerMask.NameToLayer ("Obstacle")) {
			// These static events throw if nothing has subscribed.
			OnObstacleCollide ();
		}

		//Coin collided
		if (go.layer == LayerMask.NameToLayer ("Coin")) {
			OnCoinCollide ();
			// A coin-layer object without a Coin component throws here.
			Coin coin = go.GetComponent<Coin>();
			coin.Hide(); //hide the coin that was collected by the player
		}

		//Powerup collided
		if (go.layer == LayerMask.NameToLayer ("PowerUp")) {
			//handle powerup logic - Power
			OnPowerupCollide(go.GetComponent<Powerup>());	//send reference to the script itself so we can read it's values
			// The same Powerup is fetched again after the event has been sent, so listeners see it
			// before it is hidden.
			Powerup power = go.GetComponent<Powerup> ();
			power.Hide(); //hide the powerup that was collected by the player
		}
	}
}
