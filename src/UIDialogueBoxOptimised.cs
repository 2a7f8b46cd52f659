/*
 * Lays out a framed box from m_DialogueBoxScale: four tiled borders, four corner sprites and a
 * stretched background. Awake lays it out once. In edit mode, Update folds any transform scale
 * into m_DialogueBoxScale and resets the scale to one, so resizing the object in the editor
 * resizes the box. Every sprite reference must be assigned, and the bottom border's main texture
 * must be a Texture2D.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIDialogueBoxOptimised : MonoBehaviour
{
	public UIAtlas m_Atlas;
    public UITiledSprite m_LeftBorder;
    public UITiledSprite m_RightBorder;
    public UITiledSprite m_TopBorder;
    public UITiledSprite m_BottomBorder;
    public UISprite m_TopLeftCorner;
    public UISprite m_TopRightCorner;
    public UISprite m_BottomRightCorner;
    public UISprite m_BottomLeftCorner;
    public UISprite m_BoxBackground;

    public string m_BorderSpriteName = "box-border";
    public string m_CornerSpriteName = "box-topLeft";
    public string m_BackgroundSpriteName = "box-middle";

    public Vector2 m_DialogueBoxScale = new Vector2( 50, 50 );
    public float m_CornerOffset = 10;
    public float m_BorderOffset = 10;

    void Awake()
    {
        UpdateDialogueBoxLayout();
    }

    void Update()
    {
        // check if the layout needs to update every frame when the game is not playing
        if ( !Application.isPlaying )
        {
            // A 50x50 box scaled by 2 becomes 100x100; resetting the scale stops the next frame
            // from multiplying again.
            m_DialogueBoxScale.x *= transform.localScale.x;
            m_DialogueBoxScale.y *= transform.localScale.y;

            transform.localScale = Vector3.one;

            UpdateDialogueBoxLayout();
        }
    }

    void UpdateDialogueBoxLayout()
    {
        // update sprite names
        m_LeftBorder.atlas = m_Atlas;
        // All four borders share the border sprite name.
        m_LeftBorder.spriteName = m_BorderSpriteName;

        m_RightBorder.atlas = m_Atlas;
        m_RightBorder.spriteName = m_BorderSpriteName;

        m_TopBorder.atlas = m_Atlas;
        m_TopBorder.spriteName = m_BorderSpriteName;

        m_BottomBorder.atlas = m_Atlas;
        m_BottomBorder.spriteName = m_BorderSpriteName;
        
        // scale borders
        Texture2D border = m_BottomBorder.mainTexture as Texture2D;
        // The border's width in texels is its UV width times the texture width, so 0.0625 of a 256
        // texture gives 16. Abs keeps it positive when the UVs are flipped.
        float borderScale = Mathf.Abs( m_BottomBorder.outerUV.width * border.width );

        // Border lengths are the box size less m_BorderOffset.
        float heightLength = m_DialogueBoxScale.y - m_BorderOffset;
        float widthLength = m_DialogueBoxScale.x - m_BorderOffset;

        m_LeftBorder.transform.localScale = new Vector3(
                borderScale,
                heightLength, 
                1 );

        // A negative X scale mirrors the right border, and the bottom border below is mirrored the
        // same way.
        m_RightBorder.transform.localScale = new Vector3(
                -borderScale,
                heightLength,
                1 );

        // Top and bottom put the box width on their local Y scale.
        m_TopBorder.transform.localScale = new Vector3(
                borderScale,
                widthLength,
                1 );

        m_BottomBorder.transform.localScale = new Vector3(
                -borderScale,
                widthLength,
                1 );

        // position borders
        float halfBoxWidth = m_DialogueBoxScale.x / 2.0f;
        float halfBoxHeight = m_DialogueBoxScale.y / 2.0f;

        // Borders sit on the box edges, so a 100-wide box puts them at x -50 and +50.
        m_LeftBorder.transform.localPosition = new Vector3(
                -halfBoxWidth, 0, 0 );

        m_RightBorder.transform.localPosition = new Vector3(
                halfBoxWidth, 0, 0 );

        m_TopBorder.transform.localPosition = new Vector3(
                0, -halfBoxHeight, 0 );

        m_BottomBorder.transform.localPosition = new Vector3(
                0, halfBoxHeight, 0 );

        // position corners
        float halfCornerWidth = m_DialogueBoxScale.x / 2.0f + m_CornerOffset;
        // Corners sit m_CornerOffset beyond the edges: a 100x60 box with offset 10 puts them at
        // (±60, ±40).
        float halfCornerHeight = m_DialogueBoxScale.y / 2.0f + m_CornerOffset;

        m_TopLeftCorner.transform.localPosition = new Vector3(
                -halfCornerWidth,
                halfCornerHeight,
                0 );

        m_TopRightCorner.transform.localPosition = new Vector3(
                halfCornerWidth,
                halfCornerHeight,
                0 );

        m_BottomRightCorner.transform.localPosition = new Vector3(
                halfCornerWidth,
                -halfCornerHeight,
                0 );

        m_BottomLeftCorner.transform.localPosition = new Vector3(
                -halfCornerWidth,
                -halfCornerHeight,
                0 );

        // scale box background
        m_BoxBackground.transform.localScale = new Vector3(
                m_DialogueBoxScale.x, 
                m_DialogueBoxScale.y,
                1 );

        // The background is centred and scaled to the full box size.
        m_BoxBackground.transform.localPosition = Vector3.zero;
    }
}
