/*
 * Logs chosen lifecycle callbacks of its GameObject as errors, with one flag for each callback.
 */
using UnityEngine;

public class DebugGameObject : MonoBehaviour
{
    public bool m_Awake;
    public bool m_Start;

    public bool m_OnEnable;
    public bool m_OnDisable;

    public bool m_OnDestroy;

    void DoDebug(bool a_DoIt, string a_Function)
    {
        // Passing this as the context lets the console entry select the object.
        if (a_DoIt)
            Debug.LogError("GameObject [" + gameObject + "] just called function [" + a_Function + "].", this);
    }

    private void Awake()
    {
        DoDebug(m_Awake, "Awake");
    }

    private void Start()
    {
        DoDebug(m_Start, "Start");
    }

    private void OnEnable()
    {
        DoDebug(m_OnEnable, "OnEnable");
    }

    private void OnDisable()
    {
        DoDebug(m_OnDisable, "OnDisable");
    }

    private void OnDestroy()
    {
        DoDebug(m_OnDestroy, "OnDestroy");
    }
}
