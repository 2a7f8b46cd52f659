/*
 * Base for GUI panels: two hooks that subclasses override, plus helpers that show or hide the
 * whole object hierarchy.
 */
using UnityEngine;

public abstract class Generic_GUI : MonoBehaviour 
{
	public virtual void Initialise()
	{
	}
	
	public virtual void DefaultClose()
	{
	}
	
	protected void Enable()
	{
		gameObject.SetActiveRecursively(true);
	}
	
	protected void Disable()
	{
		gameObject.SetActiveRecursively(false);
	}
}
