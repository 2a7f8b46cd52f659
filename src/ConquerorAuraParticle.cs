/*
 * Grows and fades one afterimage quad over m_ScaleTime while drifting by m_FloatVelocity, and
 * starts over whenever its owner sets its scale back to the initial value.
 */
using UnityEngine;
using System.Collections;

public class ConquerorAuraParticle : MonoBehaviour {

	protected Transform m_Transform;

	protected Material m_Material;

	protected Color m_Colour;

	protected Vector3 m_MaxScale;
	protected Vector3 m_InitialScale;

	protected float m_ScaleTime;

	public Vector3 m_FloatVelocity;

	protected float m_Lazy;

	public void Init(Color a_Color, Vector3 a_MaxScale, Vector3 a_InitialScale, float a_ScaleTime){
		m_Transform = transform;

		m_Material = GetComponent<Renderer>().material;

		m_Colour = a_Color;
		m_MaxScale = a_MaxScale;
		m_ScaleTime = a_ScaleTime;
		m_InitialScale = a_InitialScale;

		StartCoroutine(Effect());
	}

	protected IEnumerator Effect()
	{
		while(true)
		{
			yield return null;

			if(m_Transform.localScale == m_InitialScale){
				m_Lazy = 0;
			}

			m_Lazy += Time.deltaTime;
			// With a 0.6 s scale time, 0.3 s in gives a ratio of 0.5: the default scales meet at
			// (1.75, 1.25, 1.5) and alpha halves. Lerp clamps, so past 0.6 s the quad stays at max
			// scale with zero alpha.
			float ratio = m_Lazy/m_ScaleTime;

			m_Transform.localScale = Vector3.Lerp(m_InitialScale, m_MaxScale, ratio);

			Color newColour = m_Colour;
			newColour.a = Mathf.Lerp(m_Colour.a, 0f, ratio);

			m_Material.SetColor("_TintColor", newColour);

            m_Transform.position += m_FloatVelocity * Time.deltaTime;
		}
	}
}
