/*
 * Keeps a registry of interactive objects. In the dungeon and room levels it tests them against
 * the player's position every frame and announces the first one in range through the static
 * InteractionFound event. The first instance becomes m_Instance and hooks cleanup to dungeon
 * destruction, room loading and quest cleanup; each of these destroys every registered object. The
 * player's transform is found after a level load by searching for a PlayerCombatant. The removal
 * methods differ: one only unregisters, one also destroys the component, and one destroys the
 * whole GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InteractiveObjectManager : MonoBehaviour
{
    public static InteractiveObjectManager m_Instance;

    private int m_CurrentID;    
    private Transform m_PlayerTransform;
    private bool m_CheckObjects;

    private List<InteractiveObject> m_Interactions = new List<InteractiveObject>();

    public static event System.Action<InteractiveObject, int> InteractionFound;

    #region Event Handling

    private static void InteractionFoundEvent(InteractiveObject a_Object, int a_Count)
    {
        if (InteractionFound != null)
        {
            InteractionFound(a_Object, a_Count);
        }
    }

    #endregion Event Handling

    public List<InteractiveObject> GetInteractiveObjectsOfType(string a_Tag)
    {
        List<InteractiveObject> _Objects = new List<InteractiveObject>();

        foreach (InteractiveObject _Object in m_Interactions)
        {
            // The tag match is an exact, case-sensitive string comparison. A new list is built on
            // each call, so the caller may change it freely.
            if (_Object.GetInteractiveObjectTag() == a_Tag)
            {
                _Objects.Add(_Object);
            }
        }

        return _Objects;
    }

    public void AddInteractiveObject(InteractiveObject a_Object)
    {
        this.m_Interactions.Add(a_Object);
        // The back-reference lets the object's own Destroy unregister it from this manager.
        a_Object.SetInteractiveObjectManager(this);
    }

    private void Awake()
    {
        // Later instances neither replace the static reference nor subscribe, so each cleanup
        // event runs once. Those instances are not destroyed, though.
        if (m_Instance == null)
        {
            m_Instance = this;

            DungeonManager.DestroyingDungeon += OnDungeonDestroyed;
            DungeonManager.AboutToLoadRoom += OnDungeonDestroyed;
            QuestManager.CleanUpQuestSystems += OnDungeonDestroyed;
        }
    }

    // called via Unity
    void OnLevelWasLoaded ( int a_Level )
    {
        // The search runs only while no transform is held. If the player object is destroyed,
        // Unity's overloaded == makes this null again, so the next level load searches anew.
        if ( m_PlayerTransform == null )
        {
            PlayerCombatant _Player = FindObjectOfType ( typeof ( PlayerCombatant ) ) as PlayerCombatant;

            if ( _Player != null )
            {
                Debug.Log ( "InteractiveObjectManager::OnLevelWasLoaded() - found PlayerCombatant: setting m_PlayerTransform" );
                m_PlayerTransform = _Player.m_Transform;
            }
            else
                Debug.Log ( "InteractiveObjectManager::OnLevelWasLoaded() - cannot find PlayerCombatant: cannot set m_PlayerTransform" );
        }

        // Proximity checks run only in these two exact scene names; elsewhere Update does nothing.
        m_CheckObjects = JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon" || JALVIBEXApplication.loadedLevelName == "scGameLevel_Room";
    }

    private void Update()
    {       
        if (m_CheckObjects)
        {
            this.CheckObjects();
        }
    }

    public void InitSystem()
    {

    }

    public void OnDungeonDestroyed()
    {
        this.CleanUpInteractiveObjects();
    }

    public void CleanUpInteractiveObjects()
    {
        Debug.Log("InteractiveObjectManager::CleanUpInteractiveObjects() - cleaning up InteractiveObjectManager");
        // Index 0 is always the entry just read, so RemoveAndDestroyInteractiveObject removes it
        // and the list shrinks by one on each pass.
        while (this.m_Interactions.Count > 0)
        {
            InteractiveObject _Object = this.m_Interactions[0];
            this.RemoveAndDestroyInteractiveObject(_Object);
        }
    }

    private void CheckObjects()
    {
        foreach (InteractiveObject _Object in this.m_Interactions)
        {            
            // Destroyed or inactive objects are skipped. A missing player transform logs a warning
            // once per active object, every frame.
            if (m_PlayerTransform != null && _Object != null && _Object.gameObject.activeInHierarchy)
            {
                if (_Object.IsObjectClose(this.m_PlayerTransform.position))
                {
                    Debug.LogWarning("InteractiveObjectManager::CheckObjects() - found item [ " + _Object.GetInteractiveObjectTag() + " ]");
                    // The count reported is always 1.
                    InteractiveObjectManager.InteractionFoundEvent(_Object, 1);
                    CurrentQuestsDisplay.UpdateQuestText();
                    // Stopping at the first match allows at most one interaction per frame, and
                    // objects registered earlier take priority.
                    break;
                }
            }
            else if (_Object != null && _Object.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("InteractiveObjectManager::CheckObjects() - cannot find m_PlayerTransform: cannot check proximity to InteractiveObjects");
            }
        }
    }

    public void RemoveInteractiveObject(InteractiveObject a_Object)
    {
        for (int i = 0; i < this.m_Interactions.Count; i++)
        {
            // Only the first occurrence is removed. AddInteractiveObject does not reject
            // duplicates, so any extra entries stay in the list.
            if (this.m_Interactions[i] == a_Object)
            {
                this.m_Interactions.RemoveAt(i);
                break;
            }
        }
    }

    public void RemoveInteractiveObjectsAndScripts(List<InteractiveObject> a_Objects)
    {
        foreach (InteractiveObject _Object in a_Objects)
        {
            this.RemoveInteractiveObject(_Object);
            // Destroys only the InteractiveObject component and leaves its GameObject in the
            // scene.
            UnityEngine.Object.Destroy(_Object);
        }
    }

    public void RemoveAndDestroyInteractiveObjects(List<InteractiveObject> a_Objects)
    {
        foreach(InteractiveObject _Object in a_Objects)
        {
            this.RemoveAndDestroyInteractiveObject(_Object);
        }
    }

    public void RemoveAndDestroyInteractiveObject(InteractiveObject a_Object)
    {
        for (int i = 0; i < this.m_Interactions.Count; i++)
        {
            if (this.m_Interactions[i] == a_Object)
            {
                this.m_Interactions.RemoveAt(i);
                // Unity objects that are already destroyed compare equal to null, so such entries
                // are only unregistered.
                if (a_Object != null && a_Object.gameObject != null)
                {
                    UnityEngine.Object.Destroy(a_Object.gameObject);
                }
                break;
            }
        }
    }
}
