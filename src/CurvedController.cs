/*
 * Bends the world through a shader offset. While the game runs, each frame writes Offset into
 * every listed material's _QOffset. At random it starts a coroutine that sweeps Offset.x out to an
 * angle and back to zero. The sweep is cut short if the player dies.
 */
using System.Collections;
using UnityEngine;

public class CurvedController : MonoBehaviour {
	public Material[] materials;
	public Transform camera;
	Vector2 Offset = Vector2.zero;
	bool isRotating = false;
	public PlayerController player;

	public float rotationSpeed = 3f;
	public float rotationChance = 0.005f;

	void Update () {
		if (!PlayerController.instance.GameStarted) {
			return;
		}

		foreach (Material mat in materials) {
			mat.SetVector ("_QOffset", Offset);
		}

		if (!isRotating && !player.isDead) {
			float rand = Random.value;
			if (rand < rotationChance) {
				// Random.Range with ints excludes the upper bound, so the angle is 30 to 89 before
				// its sign may flip.
				int angle = Random.Range (30, 90);
				if (Random.value < 0.5f) {
					angle *= -1;
				}
				StartCoroutine (Rotate (angle));
			}
		}

		if (isRotating && player.isDead) {
			// Stopping mid-sweep leaves Offset.x wherever it had reached rather than returning it
			// to zero.
			StopAllCoroutines ();
			isRotating = false;
		}
	}

	IEnumerator Rotate(float amount) {
		isRotating = true;
		if (amount > 0) {
			while (Offset.x < amount) {
				// Moves rotationSpeed units per second. With the default of 3, a sweep to 60 takes
				// about 20 seconds out and 20 back, and the last step can overshoot the target
				// slightly.
				Offset.x += rotationSpeed * Time.deltaTime;
				while (PlayerController.instance.GamePaused) {
					yield return new WaitForFixedUpdate ();
				}
				yield return null;
			}

			while (Offset.x > 0) {
				Offset.x -= rotationSpeed * Time.deltaTime;
				while (PlayerController.instance.GamePaused) {
					yield return new WaitForFixedUpdate ();
				}
				yield return null;
			}
		}
		else {
			while (Offset.x > amount) {
				Offset.x -= rotationSpeed * Time.deltaTime;
				while (PlayerController.instance.GamePaused) {
					yield return new WaitForFixedUpdate ();
				}
				yield return null;
			}

			while (Offset.x < 0) {
				Offset.x += rotationSpeed * Time.deltaTime;
				while (PlayerController.instance.GamePaused) {
					yield return new WaitForFixedUpdate ();
				}
				yield return null;
			}
		}
		isRotating = false;
	}
}
