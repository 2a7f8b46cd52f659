using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds one texture per dye colour for an item and applies the chosen one to the main texture of
/// every child part's material, falling back to the default texture, then to black.
/// </summary>
public class EquipmentTextureGroup : MonoBehaviour
{
  public Texture2D m_DefaultTexture;//Base texture, typically Red, is used as a default for any undefined tokens that have come about for any reason at all
  public Texture2D m_Texture_Red;
  public Texture2D m_Texture_Blue;
  public Texture2D m_Texture_Green;
  public Texture2D m_Texture_Yellow;
  public Texture2D m_Texture_Cyan;
  public Texture2D m_Texture_Pink;
  public Texture2D m_Texture_White;
  public Texture2D m_Texture_Black;
  public Texture2D m_Texture_Brown;
  public Texture2D m_Texture_Purple;

  protected Dictionary<DyeColours, Texture2D> m_mapTextures;

  protected void Awake()
  {
    // The map is created before the default check, so it is never null after Awake, even when the
    // default is missing.
    m_mapTextures = new Dictionary<DyeColours, Texture2D>();
    if (m_DefaultTexture == null)
    {
      Debug.LogError("[" + gameObject.name + "] EquipmentTextureGroup.Start() : No default texture has been assigned! Reverting to plain black texture for drawing purposes...");
      m_DefaultTexture = Texture2D.blackTexture;//<-- This is not ideal, but I can't think of a better alternative
      // Returning here leaves the map empty, so every colour falls back to the black texture, not
      // to the assigned colour textures.
      return;
    }
    else
    {
      // COUNT is used as the key for the fallback texture, since no real dye colour maps to it.
      if (m_DefaultTexture != null) { m_mapTextures.Add(DyeColours.COUNT, m_DefaultTexture); }
    }

    if (m_Texture_Blue != null) { m_mapTextures.Add(DyeColours.BLUE, m_Texture_Blue); }
    if (m_Texture_Black != null) { m_mapTextures.Add(DyeColours.BLACK, m_Texture_Black); }
    if (m_Texture_Cyan != null) { m_mapTextures.Add(DyeColours.CYAN, m_Texture_Cyan); }
    if (m_Texture_Green != null) { m_mapTextures.Add(DyeColours.GREEN, m_Texture_Green); }
    if (m_Texture_Brown != null) { m_mapTextures.Add(DyeColours.BROWN, m_Texture_Brown); }
    if (m_Texture_Pink != null) { m_mapTextures.Add(DyeColours.PINK, m_Texture_Pink); }
    if (m_Texture_Purple != null) { m_mapTextures.Add(DyeColours.PURPLE, m_Texture_Purple); }
    if (m_Texture_Red != null) { m_mapTextures.Add(DyeColours.RED, m_Texture_Red); }
    if (m_Texture_White != null) { m_mapTextures.Add(DyeColours.WHITE, m_Texture_White); }
    if (m_Texture_Yellow != null) { m_mapTextures.Add(DyeColours.YELLOW, m_Texture_Yellow); }
  }

  private Texture2D GetTexture(DyeColours a_Color)
  {
    if (m_mapTextures == null)
    {
      Debug.LogError("[" + gameObject.name + "] EquipmentTextureGroup.GetTexture(" + a_Color + ") : m_mapTextures is null for some reason! Reverting to plain black texture for drawing purposes...");
      return (Texture2D.blackTexture);
    }
    else
    {
      // Fallback order: the requested colour, then the default under COUNT, then black.
      if (!m_mapTextures.ContainsKey(a_Color))
      {
        Debug.LogError("[" + gameObject.name + "] EquipmentTextureGroup.GetTexture(" + a_Color + ") : m_mapTextures does not contain the requested key! Reverting to default texture for drawing purposes...");
        if (!m_mapTextures.ContainsKey(DyeColours.COUNT))
        {
          Debug.LogError("[" + gameObject.name + "] EquipmentTextureGroup.GetTexture(" + a_Color + ") : m_mapTextures does not contain the default key! Reverting to black texture for drawing purposes...");
          return (Texture2D.blackTexture);
        }
        else
        {
          return (m_mapTextures[DyeColours.COUNT]);
        }
      }
      else
      {
        return (m_mapTextures[a_Color]);
      }
    }
  }

  public virtual bool SetColor(DyeColours a_Color)
  {
    // LUMINANCE is never applied as a main texture; false tells the caller nothing was changed.
    if (a_Color == DyeColours.LUMINANCE) { return (false); }

    Texture2D color_texture = Texture2D.whiteTexture;
    //Based on the render color, apply appropriate texture
    color_texture = GetTexture(a_Color);

    //If you want to update this function to also handle "Pulsing" semitransparent textures (eg for the portalformation) then you can do
    //it here, by adding a check here to test for this transparent texture

    //Apply selected texture to all renderers for this object
    foreach (Transform item in gameObject.transform)
    {
      // Only the first renderer found under each direct child is updated, so a child holding
      // several renderers keeps the old texture on the rest.
      Renderer child_renderer = item.GetComponentInChildren<Renderer>();
      if (child_renderer == null) { continue; }
      // Reading .material gives each renderer its own material instance, so shared materials on
      // other objects are left unchanged.
      child_renderer.material.mainTexture = color_texture;
    }

    return (true);
  }
}
