/*
 * Keeps the sliced and tiled sprites under this object scaled to the parent UIPanel's clip width
 * and height, in the editor as well as in play. Update looks up the panel and children lazily and
 * rescales only when the clip size changes.
 */
using UnityEngine;

/// <summary>
/// Updates the visible size of the back of the messages to show properly on all dimensions.
/// </summary>
[ExecuteInEditMode()]
public class MessageManagerBack : MonoBehaviour 
{ 
    private UIPanel parentPanel;
    private UISlicedSprite childSlicedSprite;
    private UITiledSprite childTiledSprite;
    
    /// <summary>
    /// GetParent and GetChildren clear this when their lookup fails and set it again when it
    /// succeeds.
    /// </summary>
    private bool update = true;
    private Vector3 prevSize = Vector3.one;   

    private void Update()
    {
        if(parentPanel == null)
        {
            GetParent();
        }

        if(childSlicedSprite == null || childTiledSprite == null)
        {
            GetChildren();
        }

        if(update)
        {
            Vector3 newSizeVable = Vector3.one;
            newSizeVable.x = parentPanel.clipRange.z;
            newSizeVable.y = parentPanel.clipRange.w;

            // The size is compared with the last one applied, so the transforms are written only
            // when the clip size changes.
            if(prevSize != newSizeVable)
            {
                // The clip range's z and w (width and height) are used directly as local scale.
                childSlicedSprite.transform.localScale = newSizeVable;
                childTiledSprite.transform.localScale = newSizeVable;

                prevSize = newSizeVable;
            }
        }
    }

    private void GetChildren()
    {
        if(childSlicedSprite == null || childTiledSprite == null)
        {
            childSlicedSprite = GetComponentInChildren<UISlicedSprite>();
            childTiledSprite = GetComponentInChildren<UITiledSprite>();
        }

        if((childSlicedSprite == null || childTiledSprite == null) && update)
        {
            Debug.Log("Can't find UISliceSprite or UITiledSprite on children.");
            update = false;
        }
        else
        {
            update = true;
        }
    }

    private void GetParent()
    {
        if(parentPanel == null)
        {
            parentPanel = transform.parent.GetComponent<UIPanel>();
        }

        if(parentPanel == null && update)
        {
            Debug.Log("Can't find UIPanel on parent: " + transform.parent.name);
            update = false;
        }
        else
        {
            update = true;
        }
    }
}
