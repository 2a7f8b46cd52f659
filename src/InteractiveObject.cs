/*
 * Base class for objects that the player triggers by walking near them. The manager registers each
 * object and calls IsObjectClose with the player's position every frame. Once spawning has
 * finished and the player is inside m_Range, the object runs the virtual Interaction, which
 * subclasses override. PlaySpawnAnimation is a coroutine that grows the object from zero to full
 * scale over one second and then sets the spawn-finished flag, so an object cannot trigger while
 * it is still growing. Destroy unregisters the object from its manager before destroying its
 * GameObject.
 */
using System;
using System.Collections;
using UnityEngine;

public class InteractiveObject : MonoBehaviour
{
    public float m_Range                                    = 1.0f;
    public SpawnLayer m_SpawnLayer                          = SpawnLayer.CollectableNatural;
    protected string m_ObjectName;
    protected string m_ObjectTag;
	protected bool   m_IsFinishedSpawning;
    /// <summary>
    /// -1 means no ID has been assigned yet; only the first SetUniqueID call can replace it.
    /// </summary>
    protected int m_ID                                      = -1;
    protected InteractionTypes m_InteractionType;
    protected InteractiveObjectManager m_InteractiveObjectManager;
    
    public string GetInteractiveObjectName()
    {
        return this.m_ObjectName;
    }

    public string GetInteractiveObjectTag()
    {
        return this.m_ObjectTag;
    }

    public bool GetIsFinishedSpawning()
    {
        return this.m_IsFinishedSpawning;
    }

    public int GetUniqueID()
    {
        return this.m_ID;
    }

    public float GetRange()
    {
        return this.m_Range;
    }
    
    public InteractionTypes GetInteractionType()
    {
        return this.m_InteractionType;
    }

    public SpawnLayer GetSpawnLayer()
    {
        return this.m_SpawnLayer;
    }
    
    public void SetInteractiveObjectName(string a_Name)
    {
        this.m_ObjectName = a_Name;
    }

    public void SetInteractiveObjectTag(string a_Tag)
    {
        this.m_ObjectTag = a_Tag;
    }

    public void SetIsFinishedSpawning(bool a_State)
    {
        this.m_IsFinishedSpawning = a_State;
    }

    public void SetUniqueID(int a_ID)
    {
        // A second assignment logs an error and keeps the original ID.
        if (this.m_ID == -1)
        {
            this.m_ID = a_ID;
        }
        else
        {
            Debug.LogError(base.name + " already has an ID assigned to it: " + this.m_ID);
        }
    }

    public void SetRange(float a_Range)
    {
        this.m_Range = a_Range;
    }

    public void SetInteractionType(InteractionTypes a_Type)
    {
        this.m_InteractionType = a_Type;
    }

    public void SetInteractiveObjectManager(InteractiveObjectManager a_Manager)
    {
        this.m_InteractiveObjectManager = a_Manager;
    }

    public void SetSpawnLayer(SpawnLayer a_SpawnLayer)
    {
        this.m_SpawnLayer = a_SpawnLayer;
    }

    public bool IsObjectClose(Vector3 a_Position)
    {
		if (this.m_IsFinishedSpawning)
		{
	        Vector3 relativePositionToPlayer = a_Position - base.transform.position;
	        // Compares squared lengths to avoid a square root. With range 1.0, a player 0.9 away
	        // gives 0.81 < 1 and triggers. A player exactly at the range does not trigger, because
	        // the test is strict.
	        if (relativePositionToPlayer.sqrMagnitude < this.m_Range * this.m_Range)
	        {
	            // Interaction runs on every check that returns true, so it repeats each frame
	            // while the player stays in range.
	            this.Interaction();
	            return true;
	        }
		}
		
        return false;
    }

    protected virtual void Interaction()
    {
    }

    public void Destroy()
    {        
        // Without a manager, nothing is destroyed and only a warning is logged, so the object must
        // first be registered through AddInteractiveObject.
        if (this.m_InteractiveObjectManager != null)
        {
            this.m_InteractiveObjectManager.RemoveInteractiveObject(this);
            UnityEngine.Object.Destroy(base.gameObject);            
        }
        else
        {
            Debug.LogWarning("InteractiveObject::Destroy() - cannot find InteractiveObjectManager: cannot remove item [ " + m_ObjectTag + " ]");
        }
    }

    public IEnumerator PlaySpawnAnimation()
    {
        this.transform.localScale = Vector3.zero;

        float _TransitionTime = 1.0f;
        float _PrevTime = 0.0f;
        // The loop exits before the elapsed time would reach the full second, and the scale is
        // then snapped to one. For example, with a delta of 0.3 the scale goes 0.3, 0.6, 0.9;
        // since 0.9 + 0.3 is not below 1, the loop ends. It uses scrTimeKeeper's f_deltaTime, not
        // Time.deltaTime.
        while (_PrevTime + scrTimeKeeper.Instance.f_deltaTime < _TransitionTime)
        {
            _PrevTime += scrTimeKeeper.Instance.f_deltaTime;

            this.transform.localScale = Vector3.one * (_PrevTime / _TransitionTime);
            // Yielding 0 resumes the coroutine on the next frame.
            yield return 0;
        }
        this.transform.localScale = Vector3.one;

        m_IsFinishedSpawning = true;
    }
}
