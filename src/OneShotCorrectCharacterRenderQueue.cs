/*
 * Corrects the render queue of this object's materials once at start, then destroys this
 * component.
 */
using UnityEngine;

public class OneShotCorrectCharacterRenderQueue : MonoBehaviour
{
	public bool m_isSkinnedMeshRenderer = true;

	protected void Start()
	{
		if (m_isSkinnedMeshRenderer)
		{
			Combatant.CorrectSMRMaterialsRenderQueue(gameObject, false, null);
		}
		else
		{
			GetComponent<Renderer>().material.renderQueue = 2506;
		}

		Destroy(this);
	}
}
