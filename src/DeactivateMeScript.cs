/*
 * Switches this object on or off, or only the listed behaviours, depending on the chosen mode.
 * ActivateMe undoes DeactivateMe for the same mode.
 */
using UnityEngine;

public class DeactivateMeScript : MonoBehaviour {

    public enum DeactivateThis{ Scripts, Recursive, Single };

    public DeactivateThis m_ToDeactivate;

    public MonoBehaviour[] m_Scripts;

    public void DeactivateMe()
    {
        switch(m_ToDeactivate)
        {
            case DeactivateThis.Recursive:
                    // Recursive mode affects this object and every child, while Single mode sets
                    // only this object's own active flag.
                    gameObject.SetActiveRecursively(false);
            break;
            case DeactivateThis.Scripts:

                // Scripts mode leaves the GameObject active and only toggles enabled on each
                // listed behaviour.
                foreach(MonoBehaviour behaviour in m_Scripts)
                {
                    behaviour.enabled = false;
                }
                
            break;
            case DeactivateThis.Single:
                gameObject.active = false;
            break;
        }   
    }

    public void ActivateMe()
    {
        switch(m_ToDeactivate)
        {
            case DeactivateThis.Recursive:
                    gameObject.SetActiveRecursively(true);
            break;
            case DeactivateThis.Scripts:

                foreach(MonoBehaviour behaviour in m_Scripts)
                {
                    behaviour.enabled = true;
                }
                
            break;
            case DeactivateThis.Single:
                gameObject.active = true;
            break;
        } 
    }
}
