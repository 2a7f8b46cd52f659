using UnityEngine;

public class WebGLHelper : MonoBehaviour
{
    [Header("WebGLHelper")]
    [SerializeField]
    private CorePersistent m_CorePersistent;

    private void Start ()
    {
        //Set these only if they are not set
        if (this.m_CorePersistent == null)
        {
            this.m_CorePersistent = FindObjectOfType<CorePersistent>();
        }

        //Destroy if core persistent is null
        if (this.m_CorePersistent == null)
        {
            // Destroying the object removes the target for the page's login callbacks, so the
            // calls below never arrive.
            Destroy(this.gameObject);
        }
    }

    //The Following Functions will be the "callback" functions for the data in the login screen to
    //send data values to this object from JQuery

    private void SetUsername(string a_UserName)
    {
        if (this.m_CorePersistent == null)
        {
            return;
        }
        // Each callback counts toward CorePersistent's three details; all three must arrive before
        // LoggedIn is raised.
        this.m_CorePersistent.SetUsername(a_UserName);
    }

    private void SetUserID(string a_UserID)
    {
        if (this.m_CorePersistent == null)
        {
            return;
        }
        // The method names are the target names the page calls by, so renaming any of these breaks
        // the callbacks.
        this.m_CorePersistent.SetUserID(a_UserID);
    }

    private void SetToken(string a_Token)
    {
        if (this.m_CorePersistent == null)
        {
            return;
        }
        this.m_CorePersistent.SetToken(a_Token);
    }
}
