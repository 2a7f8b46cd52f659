using UnityEngine;
using System.Collections.Generic;

public class ScreenshotTaker : MonoBehaviour
{
    public int m_ImageWidth = 800;
    public int m_ImageHeight = 768;
    public Texture2D m_TestTextureHolder;
    public Camera m_SSCamera;
    public RenderTextureFormat m_RenderTextureFormat = RenderTextureFormat.ARGB32;
    public SkinnedSingleMeshCombiner m_CourtyardCombiner;

    private Texture2D m_InputTexture;
    private bool m_DoTakeScreenshot;

    public void EnableCamera()
    {
        m_SSCamera.gameObject.SetActive( true );
    }

    public void DisableCamera()
    {
        m_SSCamera.gameObject.SetActive( false );
    }

    public void TestScreenshot()
    {
        TakeScreenshot( m_TestTextureHolder );
    }

    public byte[] SaveScreenshot( string path )
    {
        Texture2D _outputTexture = TakeScreenshot( null );
        if( _outputTexture != null )
        {
#if !BFSCLASSLIB
            Debug.Log( "Texture size is [" + _outputTexture.width + ", " + _outputTexture.height + "]." );
#endif
            return _outputTexture.EncodeToPNG();
        }

        return null;
    }

    public Texture2D TakeScreenshot( Texture2D input = null )
    {
        SkinnedMeshRenderer _smr = null;

        if( m_CourtyardCombiner != null )
        {
            _smr = m_CourtyardCombiner.GetComponent<SkinnedMeshRenderer>();
        }

        if( _smr != null )
        {
            _smr.updateWhenOffscreen = true;
        }

        m_InputTexture = input;
        m_DoTakeScreenshot = true;

        RenderTexture _ssRenderTexture = new RenderTexture( m_ImageWidth, m_ImageHeight, 16, m_RenderTextureFormat );

        m_SSCamera.targetTexture = _ssRenderTexture;

        int _cameraOriginalCullingMask = m_SSCamera.cullingMask;

        int _ssLayer = LayerMask.NameToLayer( "Screenshot" );
        m_SSCamera.cullingMask = 1 << _ssLayer;

        Dictionary<Renderer, int> _toRevert = null;

        Transform _root = gameObject.transform.parent ?? gameObject.transform;
        Renderer[] _rends = _root.gameObject.GetComponentsInChildren<Renderer>();

        if( _rends != null && _rends.Length > 0 )
        {
            _toRevert = new Dictionary<Renderer, int>();

            for( int i = 0; i < _rends.Length; i++ )
            {
                if( _rends[ i ] == null )
                    continue;

                if( _toRevert.ContainsKey( _rends[ i ] ) )
                    continue;

                _toRevert.Add( _rends[ i ], _rends[ i ].gameObject.layer );
                _rends[ i ].gameObject.layer = _ssLayer;
            }
        }

        m_SSCamera.Render();

        RenderTexture.active = _ssRenderTexture;

        if( m_InputTexture == null )
        {
            Texture2D _newSSTexture = new Texture2D( m_SSCamera.targetTexture.width, m_SSCamera.targetTexture.height, TextureFormat.ARGB32, false );

            Rect _newSSTextureRect = new Rect( 0, 0, m_SSCamera.targetTexture.width, m_SSCamera.targetTexture.height );
            _newSSTexture.ReadPixels( _newSSTextureRect, 0, 0 );
            _newSSTexture.Apply();

            SSTestCamera.SetSSTexture( _newSSTexture );
            m_InputTexture = _newSSTexture;
        }
        else
        {
            m_InputTexture.Resize( m_SSCamera.targetTexture.width, m_SSCamera.targetTexture.height, TextureFormat.ARGB32, false );

            m_InputTexture.ReadPixels( new Rect( 0, 0, m_SSCamera.targetTexture.width, m_SSCamera.targetTexture.height ), 0, 0 );
            m_InputTexture.Apply();

            SSTestCamera.SetSSTexture( m_InputTexture );
        }

        // Reset the original culling mask
        m_SSCamera.cullingMask = _cameraOriginalCullingMask;

        if( _toRevert != null && _toRevert.Count > 0 )
        {
            foreach( KeyValuePair<Renderer, int> kvp in _toRevert )
            {
                if( kvp.Key == null )
                    continue;

                kvp.Key.gameObject.layer = kvp.Value;
            }

            _toRevert = null;
        }

        RenderTexture.active = null;
        m_SSCamera.targetTexture = null;
        _ssRenderTexture.Release();
        Destroy( _ssRenderTexture );

        if( _smr != null )
        {
            _smr.updateWhenOffscreen = false;
        }

        return m_InputTexture;
    }
}
