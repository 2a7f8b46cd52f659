using UnityEngine;

public class EquipmentTextureGroup_Luminescent : EquipmentTextureGroup
{
  public Texture2D m_Texture_Luminance;

  void Awake()
  {
    //Call the base class Awake(...)
    base.Awake();
    //If the base failed, break here
    if (m_mapTextures == null) { return; }
    // A missing default means the base Awake returned early, so the luminance texture is left out
    // too.
    if (!m_mapTextures.ContainsKey(DyeColours.COUNT)) { return; }

    //Add our luminance texture to the map of objects
    if (m_Texture_Luminance != null) { m_mapTextures.Add(DyeColours.LUMINANCE, m_Texture_Luminance); }
  }
}
