/*
 * Process moves this object far away to (-999, -999, -999).
 */
using UnityEngine;

public class ExploreArea : MonoBehaviour 
{
    void Process()
    {
        transform.position = new Vector3(-999.0f, -999.0f, -999.0f);
    }
}
