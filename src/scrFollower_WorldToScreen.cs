/*
 * Moves this object each frame to the target's screen-space pixel position as seen by cam,
 * dropping the depth.
 */
using UnityEngine;

public class scrFollower_WorldToScreen : MonoBehaviour
{
    public Camera cam;
    public Transform target;

    private void Update()
    {
        Vector2 hpScreenPos = (Vector2) cam.WorldToScreenPoint(target.position);
        transform.position = new Vector3(hpScreenPos.x, hpScreenPos.y);
    }
}
