/*
 * Raises OnPause when the application loses focus, or when a press on this collider is released
 * without being dragged past half its box size. A pause from a press also disables this component
 * and its collider, so whatever handles the pause must turn them back on before the button can be
 * used again. Pressing does nothing while OnPause has no subscriber.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PauseButtonClick : MonoBehaviour 
{    
    private Vector2 deltaPos = Vector2.zero;
    private bool threshold = false;

    public event System.Action OnPause;

    void OnApplicationFocus( bool focusStatus )
    {
      if (focusStatus == false)
      {
        if( OnPause != null )
        {
          OnPause();
        }
      }
    }
              
    void OnPress( bool pressed )
    {
        if (!pressed)
        {
            if( !threshold && OnPause != null)
            {
              enabled = false;
              GetComponent<Collider>().enabled = false;
              OnPause();
            }

            threshold = false;
            deltaPos = Vector2.zero;
        }
    }

    void OnDrag(Vector2 delta)
    {
        Vector3 size = gameObject.GetComponent<BoxCollider>().size;
        deltaPos += delta;
        // Drag deltas add up across events; e.g. on a box 100 units wide, the press stops counting
        // as a tap once total horizontal movement passes 50.
        if ( Mathf.Abs ( deltaPos.x ) > size.x/2 || Mathf.Abs ( deltaPos.y ) > size.y/2 )
        {
            threshold = true;
        }            
    }
}
