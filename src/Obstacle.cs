using UnityEngine;

/// <summary>
/// Type and isCentered are plain data on the obstacle.
/// </summary>
public class Obstacle : MonoBehaviour {
	public ObstacleType Type;	//The type of obstacle
	public bool isCentered;
}
