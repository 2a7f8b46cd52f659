/*
 * Plays a barrel sound attached to the obstacle, then slides it toward negative z on each unpaused
 * frame.
 */
using UnityEngine;

public class MovingObstacle : Obstacle {

	public float speed = 0.5f;
	protected Transform m_Transform;
	private bool gameIsPaused = false;

	void Start () {
		RunnerSoundManager.instance.Play ("barrel", SoundType.Ambient, this.transform);
		m_Transform = transform;
	}
	
	void Update () {
		if (!PlayerController.instance.GamePaused) {
			Move ();
		}
	}

	void Move()
	{
		Vector3 pos = m_Transform.position;
		// Speed is applied per frame and not scaled by deltaTime, so the pace follows the frame
		// rate.
		pos.z -= speed;
		m_Transform.position = pos;
	}
}
