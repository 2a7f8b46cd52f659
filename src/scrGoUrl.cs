/*
 * Opens the address in wwwUrl through Application.OpenURL when DoButtonPress runs.
 */
using UnityEngine;

public class scrGoUrl : MonoBehaviour
{
    public string wwwUrl;

    public bool native;

    private void DoButtonPress()
    {
        Application.OpenURL(wwwUrl);
    }
}
