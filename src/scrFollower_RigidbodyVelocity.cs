/*
 * Keeps this object at a fixed offset from the target's transform every Update; a zero offset is
 * replaced at Start by the starting separation.
 */
using UnityEngine;

public class scrFollower_RigidbodyVelocity : MonoBehaviour
{
    public Rigidbody target;
    public Vector3 offset;

    private void Start()
    {
        if (offset == Vector3.zero)
        {
            offset = transform.position - target.transform.position;
        }
    }

    private void Update()
    {
        transform.position = target.transform.position + offset;
    }
}
