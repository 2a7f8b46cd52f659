/*
 * On release, a press calls a method by name on the target behaviour, unless the press was dragged
 * more than half the box collider's size. The drag total and flag reset on every release.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class UIButtonHandler : MonoBehaviour
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke;
	
    private Vector2 deltaPos = Vector2.zero;
    private bool threshold = false;

	void OnPress( bool pressed )
	{
		if (!pressed)
		{
			if(!threshold)
            {
				// With no target, or a null or empty method name, a release does nothing.
				if (scriptWithMethodToInvoke != null && methodToInvoke != null && methodToInvoke != string.Empty) 
                {
                    // Invoke looks the method up by name with no arguments, so the target needs a
                    // parameterless method with exactly that name.
                    scriptWithMethodToInvoke.Invoke(methodToInvoke, 0.0f);
				}
			}

			threshold = false;
			deltaPos = Vector2.zero;

		}
	}

    void OnDrag(Vector2 delta)
    {
        Vector3 size = gameObject.GetComponent<BoxCollider>().size;
        deltaPos += delta;
        if ( Mathf.Abs ( deltaPos.x ) > size.x/2 || Mathf.Abs ( deltaPos.y ) > size.y/2 )
        {
            threshold = true;
        }            
    }
}
