using UnityEngine;

/// <summary>
/// UITex2DCursor
/// </summary>
[AddComponentMenu( "NGUI/Examples/UI Tex2D Cursor" )]
public class UITex2DCursor : MonoBehaviour
{
    /// <summary>
    /// Single live instance; the static methods throw if called while it is null, except Set, which
    /// checks it.
    /// </summary>
    private static UITex2DCursor mInstance;

    public Camera uiCamera;
	
	public bool mMakePixelPerfect = true;

    private Transform mTrans;
    public UITexture mSprite;
    public UITexture mBG;
    private static bool mStaticMakePixelPerfect;
    private static Texture mTexToDraw;

    void Awake()
    {
        mInstance = this;
        mStaticMakePixelPerfect = mMakePixelPerfect;
    }

    void OnDestroy()
    {
        mInstance = null;
    }

    void Start()
    {
        mTrans = transform;

        // Replaces any inspector-assigned texture with the first UITexture found in the children.
        mSprite = this.GetComponentInChildren<UITexture>();

        // The starting texture is kept so Revert can restore it later.
        mTexToDraw = mSprite.mainTexture;
        mSprite.depth = 100;

        // If no UI camera is specified, try to find one on the object's layer
        if (uiCamera == null)
        {
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }

        Clear();
    }

    void Update()
    {
        if( mSprite.mainTexture != null )
        {
            Vector3 mousePos = Input.mousePosition;

            if( uiCamera != null )
            {
                // Since the screen can be of different than expected size, we want to convert
                // mouse coordinates to viewport space.
                mousePos.x = Mathf.Clamp01( mousePos.x / Screen.width );
                mousePos.y = Mathf.Clamp01( mousePos.y / Screen.height );
                mTrans.position = uiCamera.ViewportToWorldPoint( mousePos );

                // For pixel-perfect rendering
                if( uiCamera.orthographic ) mTrans.localPosition = NGUIMath.ApplyHalfPixelOffset( mTrans.localPosition, mTrans.localScale );
            } else {
                // Simple calculation that assumes that the camera is of fixed size
                mousePos.x -= Screen.width * 0.5f;
                mousePos.y -= Screen.height * 0.5f;
                mTrans.localPosition = NGUIMath.ApplyHalfPixelOffset( mousePos, mTrans.localScale );
            }
        }
    }

    /// <summary>
    /// Clear the custom cursor, reverting back to the default one.
    /// </summary>
    public static void Clear()
    {
        mInstance.mSprite.gameObject.SetActive( false );
        if( mInstance.mBG != null )
            mInstance.mBG.gameObject.SetActive( false );
    }

    public static void Revert()
    {
        mInstance.mSprite.mainTexture = mTexToDraw;
    }

    /// <summary>
    /// Simple and easy way to change the system cursor.
    /// </summary>
    public static void Set( Texture a_NewTex, Texture a_BackgroundTex )
    {
        if( mInstance != null )
        {
            mInstance.mSprite.gameObject.SetActive( true );
            mInstance.mSprite.mainTexture = a_NewTex;

            if( mInstance.mBG != null )
            {
                mInstance.mBG.gameObject.SetActive( true );
                mInstance.mBG.mainTexture = a_BackgroundTex;
            }

            if( mStaticMakePixelPerfect )
            {
                mInstance.mSprite.MakePixelPerfect();

                if( mInstance.mBG != null )
                    mInstance.mBG.MakePixelPerfect();
            }

            // Calls Update at once so the new cursor appears at the mouse without waiting a frame.
            mInstance.Update();
        }
    }
}
