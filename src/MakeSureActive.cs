/*
 * On Awake, sets this object's active state to SetThisActive. If SetParentsActive is set, it also
 * walks up the hierarchy and activates every ancestor up to the root.
 */
using UnityEngine;

public class MakeSureActive : MonoBehaviour
{
    public bool SetParentsActive;
    public bool SetThisActive = true;

    void Awake()
    {
        gameObject.SetActive(SetThisActive);
        // A parent must exist when SetParentsActive is true, because the first step reads
        // transform.parent directly.
        if (SetParentsActive)
            SetParentActive(transform.parent.gameObject);
    }

    void SetParentActive(GameObject _goParent)
    {
        Debug.Log("MSA - Setting " + _goParent.name + " to active.");
        _goParent.SetActive(true);

        if (_goParent.transform.parent != null)
            SetParentActive(_goParent.transform.parent.gameObject);

    }
}
