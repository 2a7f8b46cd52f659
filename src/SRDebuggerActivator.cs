/*
 * Singleton subclass whose Awake override destroys its own GameObject.
 */
using UnityEngine;

public class SRDebuggerActivator : MonoBehaviourSingleton<SRDebuggerActivator>
{
    protected override void Awake()
    {
        Object.Destroy( gameObject );
    }
}
