/*
 * Leaves fading afterimages of a set of targets. This object is moved to each target in turn while
 * m_MyCamera renders one frame into that target's texture for the current image slot. A cloned
 * quad showing that texture is then placed at the target, and its ConquerorAuraParticle fade
 * restarts. Initialise and AddPlayer build one row of quads and textures per target, and
 * DisplayImages walks these parallel arrays. The single running loop is held in
 * DisplayImagesCoroutine.
 */
using System.Collections;
using UnityEngine;

public class ConquerorAuraEffect : MonoBehaviour 
{
	public int m_ImagesPerTarget = 3;
	public float m_IntervalBetweenImages = .2f;
	/// <summary>
	/// Scale a quad receives when its image is captured; ConquerorAuraParticle takes reaching
	/// exactly this scale as the signal to restart its fade.
	/// </summary>
	public Vector3 m_ImageInitialScale = new Vector3(1.5f, 1.5f, 1f);
    public Vector3 m_ImageOffset = new Vector3(0f, 1f, 0f);
	public Vector3 m_ImageMaxScale = new Vector3(2f, 1f, 2f);

    protected Transform m_Transform;
	public GameObject m_RenderQuad;
	public Camera m_MyCamera;

	/// <summary>
	/// Indexed [target, image slot]: row i belongs to m_TargetList[i], and each slot's texture sits
	/// at the same index in m_TargetTextures.
	/// </summary>
	protected Transform[,] m_TargetQuads;
	protected RenderTexture[,] m_TargetTextures;
	public Transform[] m_TargetList;

    /// <summary>
    /// Fade duration handed to every particle, equal to ImagesPerTarget times the interval: with
    /// the defaults, 3 × 0.2 = 0.6 seconds, roughly the time before the loop returns to the same
    /// slot.
    /// </summary>
    protected float m_ImageScaleTime;

	public Shader m_Shader;
	public Color m_TintColour;

    private Transform quadsParent;

    public static ConquerorAuraEffect m_Instance;

	private Coroutine m_DisplayImagesCoroutine;
	/// <summary>
	/// Assigning a different coroutine first stops the stored one, so loops started through this
	/// property never overlap; assigning null, as OnDestroy does, just stops it.
	/// </summary>
	private Coroutine DisplayImagesCoroutine {
		get{
			return m_DisplayImagesCoroutine;
		}
		set{
			if(DisplayImagesCoroutine != value){
				if(DisplayImagesCoroutine != null)
					StopCoroutine(DisplayImagesCoroutine);
				m_DisplayImagesCoroutine = value;
			}
		}
	}

    protected bool m_isInitialised = false;

	protected void Awake(){
        m_Instance = this;

		m_Transform = transform;

		m_MyCamera.enabled = false;

		m_ImageScaleTime = m_ImagesPerTarget * m_IntervalBetweenImages;

        quadsParent = new GameObject("ConquerorAuras").transform;

		// This coroutine is stored in the property, so Initialise replaces it rather than starting
		// a second loop alongside it.
		DisplayImagesCoroutine = StartCoroutine(DisplayImages());
		if(m_TargetList.Length > 0)
		{
		}
	}

	private void OnDestroy(){
		DisplayImagesCoroutine = null;
	}

    public void AddPlayer(Transform a_Target)
    {
        // The template is switched on only so that the clones made below are created active, and
        // it is switched off again at the end.
        m_RenderQuad.SetActive(true);

        // The arrays are rebuilt one row larger and the existing rows are copied across. This
        // relies on m_TargetQuads and m_TargetTextures already holding a row for every existing
        // target.
        Transform[] newTargetList = new Transform[m_TargetList.Length + 1];
        Transform[,] newTargetQuads = new Transform[m_TargetList.Length + 1, m_ImagesPerTarget];
        RenderTexture[,] newTargetTextures = new RenderTexture[m_TargetList.Length + 1, m_ImagesPerTarget];
        for (int i = 0; i < m_TargetList.Length; ++i)
        {
            newTargetList[i] = m_TargetList[i];
            for (int j = 0; j < m_ImagesPerTarget; ++j)
            {
                newTargetQuads[i, j] = m_TargetQuads[i, j];
                newTargetTextures[i, j] = m_TargetTextures[i, j];
            }
        }

        newTargetList[m_TargetList.Length] = a_Target;
        for (int i = 0; i < m_ImagesPerTarget; ++i)
        {
            RenderTexture rt = new RenderTexture(128, 128, 16);
            rt.format = RenderTextureFormat.ARGB32;
            newTargetTextures[m_TargetList.Length, i] = rt;

            newTargetQuads[m_TargetList.Length, i] = Instantiate(m_RenderQuad).transform;
            newTargetQuads[m_TargetList.Length, i].parent = quadsParent;
            Material mat = newTargetQuads[m_TargetList.Length, i].gameObject.GetComponent<Renderer>().material;
            mat.shader = m_Shader;
            mat.SetTexture("_MainTex", rt);
            mat.SetColor("_TintColor", m_TintColour);
            newTargetQuads[m_TargetList.Length, i].localScale = Vector3.zero;
            newTargetQuads[m_TargetList.Length, i].GetComponent<ConquerorAuraParticle>().Init(m_TintColour, m_ImageMaxScale, m_ImageInitialScale, m_ImageScaleTime);
        }

        m_TargetQuads = newTargetQuads;
        m_TargetTextures = newTargetTextures;
        
        m_TargetList = newTargetList;

        m_RenderQuad.SetActive(false);
    }

    public void Initialise(Transform[] a_Targets)
    {
        // Only the first call has any effect; targets added later must come through AddPlayer.
        if (m_isInitialised) return;
        m_isInitialised = true;

        m_TargetList = a_Targets;
        m_ImageScaleTime = m_ImagesPerTarget * m_IntervalBetweenImages;
        m_TargetQuads = new Transform[m_TargetList.Length, m_ImagesPerTarget];
        m_TargetTextures = new RenderTexture[m_TargetList.Length, m_ImagesPerTarget];
        for (int i = 0; i < m_TargetList.Length; ++i)
        {
            for (int j = 0; j < m_ImagesPerTarget; ++j)
            {
                RenderTexture rt = new RenderTexture(128, 128, 16);
                m_TargetTextures[i, j] = rt;

                m_TargetQuads[i, j] = Instantiate(m_RenderQuad).transform;
                m_TargetQuads[i, j].parent = quadsParent;
                Material mat = m_TargetQuads[i, j].gameObject.GetComponent<Renderer>().material;
                mat.shader = m_Shader;
                mat.SetTexture("_MainTex", rt);
                mat.SetColor("_TintColor", m_TintColour);
                m_TargetQuads[i, j].localScale = Vector3.zero;
                m_TargetQuads[i, j].GetComponent<ConquerorAuraParticle>().Init(m_TintColour, m_ImageMaxScale, m_ImageInitialScale, m_ImageScaleTime);
            }
        }

        m_RenderQuad.SetActive(false);

        if (m_TargetList.Length > 0)
        {
            DisplayImagesCoroutine = StartCoroutine(DisplayImages());
        }
    }

	protected IEnumerator DisplayImages(){
		while(true)
		{
            for (int j = 0; j < m_ImagesPerTarget; ++j)
            {
                m_MyCamera.enabled = true;
                for (int i = 0; i < m_TargetList.Length; ++i)
                {
                    if (m_TargetList[i] != null)
                    {
                        // After the camera is aimed at the slot's texture, yielding one frame lets
                        // it render there before the texture is detached and the quad is moved
                        // over the target.
                        m_Transform.position = m_TargetList[i].position;
                        m_MyCamera.targetTexture = m_TargetTextures[i, j];
                        yield return null;
                        m_TargetQuads[i, j].position = m_TargetList[i].position + m_ImageOffset;
                        m_MyCamera.targetTexture = null;
                        // Setting exactly m_ImageInitialScale resets the particle's timer, so the
                        // fresh image restarts at full tint and fades out over m_ImageScaleTime.
                        m_TargetQuads[i, j].localScale = m_ImageInitialScale;
                    }
                }
                m_MyCamera.enabled = false;

                yield return new WaitForSeconds(m_IntervalBetweenImages);
            }
		}
	}
}
