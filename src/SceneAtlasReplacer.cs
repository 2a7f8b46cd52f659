/*
 * Context-menu tool that puts m_NewAtlas on this object's UISprite, if it has one, then removes
 * itself.
 */
using UnityEngine;

public class SceneAtlasReplacer : MonoBehaviour
{
	public UIAtlas m_NewAtlas;

    [ContextMenu( "Replace" )]
    public void ReplaceAtlas()
    {
        // Activates the object for the swap, then restores its earlier active state.
        bool _isActive = gameObject.activeSelf;
        gameObject.SetActive( true );

        UISprite _sprite = GetComponent<UISprite>();

        if( _sprite != null )
        {
            _sprite.atlas = m_NewAtlas;
            Debug.Log( "Replaced atlas of GO: " + gameObject.name, gameObject );
        }

        gameObject.SetActive( _isActive );

        // Removes only this component; the GameObject and the sprite remain.
        Destroy( this );
    }
}
