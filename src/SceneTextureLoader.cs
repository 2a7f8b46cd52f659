/*
 * Records, for each material, which texture properties use which texture names. SceneTextureLoader
 * can later reassign those textures by loading each name through bfsResources with its last
 * extension removed. AddMaterial wraps a material with its shader name and appends it by copying
 * the array into a new, larger one. The append is then followed by UpdatePropertyData, which here
 * only logs an error.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MatPropertyData
{
    public string m_PropertyName;
    public string m_TexName;

    /// <summary>
    /// Always records the property name, but replaces m_TexName only when a texture is found;
    /// otherwise the earlier name is kept and logged.
    /// </summary>
    public void PopulateFromMaterial( Material a_Material, string a_PropertyName )
    {
        m_PropertyName = a_PropertyName;

        Texture _tempTex = a_Material.GetTexture( a_PropertyName );

        if( _tempTex == null )
        {
            Debug.LogWarning( "No texture found for material [" + a_Material + "] with property [" + a_PropertyName + "] Leaving texture name as [" + m_TexName + "].", a_Material );
            return;
        }

        m_TexName = _tempTex.name;
    }
}

[System.Serializable]
public class MaterialInfo
{
    public string m_ShaderName;
    public Material m_Material;
    public MatPropertyData[] m_PropertyData;
}

[ExecuteInEditMode()]
public class SceneTextureLoader : MonoBehaviour
{
    public MaterialInfo[] m_Materials;
    public bool m_UpdatePropertiesTest;

    void Start()
    {
        if( !Application.isPlaying )
            return;
    }

    private void ReloadMaterials()
    {
        for( int i = 0; i < m_Materials.Length; i++ )
        {
            MaterialInfo _tempInfo = m_Materials[ i ];

            for( int j = 0; j < _tempInfo.m_PropertyData.Length; j++ )
            {
                MatPropertyData _tempData = _tempInfo.m_PropertyData[ j ];

                bool _useRetinaDisplay = false;

                string _texPath = _tempData.m_TexName;

                if( _useRetinaDisplay ) _texPath += "@2x";

                Texture _tempTexture = null;

                if( !string.IsNullOrEmpty( _texPath ) )
                {
                    // Removes only the last dot-separated part: "ui.bg.png" splits into ui, bg,
                    // png and becomes "ui.bg". A name without a dot passes through unchanged.
                    string[] _pathSplit = _texPath.Split( new char[] { '.' } );
                    string _finalPath = _texPath;

                    if( _finalPath.Contains( "." ) )
                    {
                        _finalPath = string.Empty;
                        for( int k = 0;k < _pathSplit.Length - 1;k++ )
                        {
                            _finalPath += _pathSplit[ k ];

                            if( k < _pathSplit.Length - 2 )
                            {
                                _finalPath += ".";
                            }
                        }
                    }

                    // If the load yields no Texture, the material keeps its current texture.
                    _tempTexture = bfsResources.Load( _finalPath ) as Texture;
                    if( _tempTexture != null )
                    {
                        _tempInfo.m_Material.SetTexture( _tempData.m_PropertyName, _tempTexture );
                    }
                }
            }
        }
    }

    public void PopulateFromCopy( SceneTextureLoader a_Copy )
    {
        // Copies the array reference, so both loaders share and change the same MaterialInfo
        // objects.
        m_Materials = a_Copy.m_Materials;
    }

    public void AddMaterial( Material a_Mat )
    {
        if( a_Mat != null )
        {
            MaterialInfo _temp = new MaterialInfo();
            _temp.m_Material = a_Mat;
            _temp.m_ShaderName = a_Mat.shader.name;

            AddMaterialInfo( _temp );
        }
    }

    public void AddMaterialInfo( MaterialInfo a_New )
    {
        // A null array counts as empty, and duplicates are not checked, so the same material can
        // be added twice.
        List<MaterialInfo> _tempList = new List<MaterialInfo>();

        if( m_Materials != null )
        {
            _tempList.AddRange( m_Materials );
        }

        _tempList.Add( a_New );

        m_Materials = _tempList.ToArray();

        UpdatePropertyData();
    }

    public void UpdatePropertyData()
    {
        Debug.LogError( "Cannot update property data outside of the editor!" );
    }
}
