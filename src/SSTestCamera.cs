/*
 * Keeps one persistent object whose renderer material shows the texture passed to SetSSTexture,
 * which does nothing until an instance with a renderer exists.
 */
using System;
using UnityEngine;

public class SSTestCamera : MonoBehaviour
{
    public Renderer m_SSRenderer;

    static SSTestCamera m_Instance;

    void Awake()
    {
        m_Instance = this;
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
    }

    public static void SetSSTexture(Texture2D a_Texture)
    {
        if (m_Instance != null && m_Instance.m_SSRenderer != null)
        {
            m_Instance.m_SSRenderer.material.mainTexture = a_Texture;
        }
    }
}
