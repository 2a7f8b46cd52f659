/*
 * Relays Unity's per-frame, quit, level-loaded, pause and focus callbacks from one persistent
 * singleton object as C# events, so code that is not a component can subscribe through Instance.
 * Each event is raised only when it has subscribers.
 */
using System;
using UnityEngine;

public class StaticMonoBehaviourEvents : MonoBehaviourSingletonPersistent<StaticMonoBehaviourEvents>
{
    public static bool m_IsApplicationQuitting = false;

    public event Action MonoUpdate;
    public event Action MonoOnApplicationQuit;
    public event Action<int> MonoOnLevelWasLoaded;
    public event Action<bool> MonoOnApplicationPause;
    public event Action<bool> MonoOnApplicationFocus;

    private void Update()
    {
        UpdateEvent();
    }

    private void OnApplicationQuit()
    {
        // Set before the quit event is raised, so handlers that reach Instance during shutdown do
        // not make a new auto-created object.
        m_IsApplicationQuitting = true;
        OnApplicationQuitEvent();
    }

    private void OnLevelWasLoaded(int a_Level)
    {
        OnLevelWasLoadedEvent(a_Level);
    }

    private void OnApplicationPause(bool a_Paused)
    {
        OnApplicationPauseEvent(a_Paused);
    }

    private void OnApplicationFocus(bool a_Focused)
    {
        OnApplicationFocusEvent(a_Focused);
    }


    private void UpdateEvent()
    {
        if(MonoUpdate != null) MonoUpdate();
    }

    private void OnApplicationQuitEvent()
    {
        if(MonoOnApplicationQuit != null) MonoOnApplicationQuit();
    }

    private void OnLevelWasLoadedEvent(int a_Level)
    {
        if(MonoOnLevelWasLoaded != null) MonoOnLevelWasLoaded(a_Level);
    }

    private void OnApplicationPauseEvent(bool a_Paused)
    {
        if(MonoOnApplicationPause != null) MonoOnApplicationPause(a_Paused);
    }

    private void OnApplicationFocusEvent(bool a_Focused)
    {
        if(MonoOnApplicationFocus != null) MonoOnApplicationFocus(a_Focused);
    }
}
