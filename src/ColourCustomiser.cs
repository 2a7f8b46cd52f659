/*
 * Applies per-gender textures to one material shared by several renderers. MaterialInstance lazily
 * takes the material in the first renderer's slot and writes it into every listed slot.
 * UpdateMaterial loads the path picked by a single index and sets it as that material's main
 * texture. NextTexture, PrevTexture and Randomise move the index against the male or female list
 * the caller names, then reapply the texture. UpdateRenderer drops the cached material so the next
 * access rebuilds the sharing.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

[Serializable]
public class ColourCustomiser
{
    /// <summary>
    /// Pairs a renderer with the slot in its materials array that this customiser drives.
    /// </summary>
    [Serializable]
    public class RendererAndMaterialIndex
    {
        public Renderer m_Renderer;
        public int      m_MaterialIndex;
    }

    /// <summary>
    /// Paths passed to bfsResources.Load; both lists are read with the same index, so one position
    /// is one choice for each gender.
    /// </summary>
    [Serializable]
    public class GenderTextures
    {
        public string[] m_MaleTextures;
        public string[] m_FemaleTextures;
    }

    public RendererAndMaterialIndex[] m_Renderers;
    private Material m_Material;

    private Texture2D lastTexture;

    public Material MaterialInstance
    {
        get
        {
            // Built once and reused until UpdateRenderer clears it; needs at least one entry in
            // m_Renderers.
            if (m_Material == null)
            {
                m_Material = m_Renderers[0].m_Renderer.materials[m_Renderers[0].m_MaterialIndex];

                for (var i = 0; i < m_Renderers.Length; i++)
                {
                    // Renderer.materials hands back a copy of the array, so the slot is changed on
                    // the copy and the whole array is assigned back; writing into the getter's
                    // result alone would leave the renderer unchanged.
                    var array = m_Renderers[i].m_Renderer.materials; // [ sic ] replaced materials[] with a hard getter then setter
                    array[m_Renderers[i].m_MaterialIndex] = m_Material;
                    m_Renderers[i].m_Renderer.materials = array;
                }
            }

            return m_Material;
        }
    }

    public GenderTextures m_GenderTextures;

    private int m_CurrentTextureIndex;

    public string CurrentMaleTexture
    {
        get
        {
            // An out-of-range index, such as -1 after PrevTexture on an empty list, yields null
            // rather than throwing.
            if (m_CurrentTextureIndex >= 0 && m_CurrentTextureIndex < m_GenderTextures.m_MaleTextures.Length)
                return m_GenderTextures.m_MaleTextures[m_CurrentTextureIndex];
            else
                return null;
        }
    }

    public string CurrentFemaleTexture
    {
        get
        {
            if (m_CurrentTextureIndex >= 0 && m_CurrentTextureIndex < m_GenderTextures.m_FemaleTextures.Length)
                return m_GenderTextures.m_FemaleTextures[m_CurrentTextureIndex];
            else
                return null;
        }
    }

    public void NextTexture(bool isMale)
    {
        // Nasty array bounds check hack.
        m_CurrentTextureIndex++;
        // Wraps against the chosen gender's list only: with three male paths, index 2 becomes 3
        // and resets to 0.
        if (isMale)
        {
            if (m_CurrentTextureIndex >= m_GenderTextures.m_MaleTextures.Length)
            {
                m_CurrentTextureIndex = 0;
            }
        }
        else
        {
            if (m_CurrentTextureIndex >= m_GenderTextures.m_FemaleTextures.Length)
            {
                m_CurrentTextureIndex = 0;
            }
        }

        UpdateMaterial(isMale);
    }

    public void PrevTexture(bool isMale)
    {
        // Nasty array bounds check hack.
        m_CurrentTextureIndex--;
        if (isMale)
        {
            // Stepping back from 0 lands on the last entry, e.g. index 2 for a list of three.
            if (m_CurrentTextureIndex < 0)
            {
                m_CurrentTextureIndex = m_GenderTextures.m_MaleTextures.Length - 1;
            }
        }
        else
        {
            if (m_CurrentTextureIndex < 0)
            {
                m_CurrentTextureIndex = m_GenderTextures.m_FemaleTextures.Length - 1;
            }
        }

        UpdateMaterial(isMale);
    }

    public void UpdateRenderer(int index, Renderer newRenderer)
    {
        // The next MaterialInstance access then re-shares a material across the updated renderers.
        m_Material = null;
        m_Renderers[index].m_Renderer = newRenderer;
    }

    public void UpdateMaterial(bool isMale)
    {
        if (isMale)
        {
            lastTexture = (Texture2D)bfsResources.Load(CurrentMaleTexture, typeof(Texture2D));
        }
        else
        {
            lastTexture = (Texture2D)bfsResources.Load(CurrentFemaleTexture, typeof(Texture2D));
        }

        MaterialInstance.mainTexture = lastTexture;
    }

    public void Initialise(bool isMale)
    {
        UpdateMaterial(isMale);
    }

    public void Randomise(bool isMale)
    {
        if (isMale)
        {
            // Random.Range with int bounds excludes the maximum, so the index stays within the
            // list.
            m_CurrentTextureIndex = UnityEngine.Random.Range(0, m_GenderTextures.m_MaleTextures.Length);
        }
        else
        {
            m_CurrentTextureIndex = UnityEngine.Random.Range(0, m_GenderTextures.m_FemaleTextures.Length);
        }
        UpdateMaterial(isMale);
    }
}
