using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

[RequireComponent( typeof(Transform) )]
public abstract class BaseBehaviour : MonoBehaviour
{	
	// Public
	public string m_BehaviourName;
	public bool m_IsEnabled = false;
	
	// Protected
	protected AIManager m_AIManager;

    #region public const
    /// <summary>
    /// The skill level tag. This is for specifying the skill level for a specific skill in override dictionary
    /// </summary>
    public const string SKILL_LEVEL_TAG = "skillLevel";
    #endregion

	protected Material m_ColourMat;
    protected bool m_ShouldBlink = false;	
	protected Color m_BlinkCol = Color.red;
	
	protected Color m_NormalCol;
	protected float m_NormalRimPower;
	protected float m_BlinkRimPower = 0.5f;
	
	protected List<Material> m_ExtraBlinkMaterials = new List<Material>();
	protected List<Color> m_ExtraNormalCol = new List<Color>();
	protected List<float> m_ExtraNormalRimPower = new List<float>();
	protected List<float> m_ExtraBlinkRimPower = new List<float>();
		
	public float m_TransitionTime = 0.3f;
	public int m_BlinkMax = 3;
	
	/// <summary>
	/// Must run before any blink, since it records the normal colours that TurnOffBlinking
	/// restores. Materials named with "Outline" are skipped so outlines never flash.
	/// </summary>
	public virtual void Initialise( AIManager a_AIManager )
	{
		m_AIManager = a_AIManager;
		
	   	if (m_AIManager.m_BodyMesh != null)
        {
            // Each non-outline material overwrites m_ColourMat, so only the last one found on the
            // body mesh blinks; earlier ones keep their colour.
            for (int i = 0; i < m_AIManager.m_BodyMesh.materials.Length; ++i)
            {
                if (!m_AIManager.m_BodyMesh.materials[i].name.Contains("Outline"))
                {
                    m_ColourMat = m_AIManager.m_BodyMesh.materials[i];

                    // Rim shaders flash through _RimColor and _RimPower; other shaders fall back
                    // to _Color. If neither exists, the normal colour stays at its default.
                    if (m_ColourMat.HasProperty("_RimColor"))
                    {
                        m_NormalCol = m_ColourMat.GetColor("_RimColor");
						m_NormalRimPower = m_ColourMat.GetFloat("_RimPower");
                    }
                    else if (m_ColourMat.HasProperty("_Color"))
                    {
                        m_NormalCol = m_ColourMat.GetColor("_Color");
                    }
                }
            }

            // If the body mesh has other parts which need blinking too, that mesh and the materials are stored with this
            // script and blinking will take place based on rim colours and rim powers
            foreach (SkinnedMeshRenderer currSKMR in m_AIManager.m_OtherMeshes)
            {
                // Okay as there can be more than one material used for a separated mesh, need to cycle through them all too
                if (currSKMR != null)
                {
                    for (int i = 0; i < currSKMR.materials.Length; ++i)
                    {
                        if (!currSKMR.materials[i].name.Contains("Outline"))
                        {
	                        // Add the material so we can do this, but also set the normal colour and normal rim power
	                        m_ExtraBlinkMaterials.Add(currSKMR.materials[i]);
	                        // Defaults for extra materials: white and rim power 0 are kept when
	                        // the material has no rim property.
	                        Color normalCol = Color.white;
	                        float colRimPower = 0.0f;
	                        float blinkRimPower = 0.5f;
	                        if (currSKMR.materials[i].HasProperty("_RimColor"))
	                        {
	                            normalCol = currSKMR.materials[i].GetColor("_RimColor");
								colRimPower = currSKMR.materials[i].GetFloat("_RimPower");
	                        }
	                        else if (currSKMR.materials[i].HasProperty("_Color"))
	                        {
	                            normalCol = currSKMR.materials[i].GetColor("_Color");
	                        }
	                        // These three lists stay index-aligned with m_ExtraBlinkMaterials,
	                        // which TurnOffBlinking relies on when it restores entry i.
	                        m_ExtraNormalCol.Add(normalCol);
	                        m_ExtraNormalRimPower.Add( colRimPower );
	                        m_ExtraBlinkRimPower.Add( blinkRimPower );
                        }
                    }						
                }
            }
        }			
	}	
	
	public virtual void Reset()
	{}
	
    /// <summary>
    /// Each call starts a new BlinkProcess without stopping any running one, so two calls close
    /// together run two loops against the same materials.
    /// </summary>
    public void TurnOnBlinking()
    {
        m_ShouldBlink = true;
        StartCoroutine(BlinkProcess());
    }
	
	public void TurnOnBlinking( Color a_BlinkColour )
	{
		m_BlinkCol = a_BlinkColour;
		TurnOnBlinking();
	}

    /// <summary>
    /// One blink is a half-transition to the blink colour then a half back, so with 0.3 transition
    /// time and 3 blinks the flash lasts about 0.9 seconds. Ends early when m_ShouldBlink is
    /// cleared, and always restores normal colours on exit.
    /// </summary>
    protected IEnumerator BlinkProcess()
    {
       // Store the current times blinked and return out if max already reached
        int _TimesBlinked = 0;

		
		while (m_ShouldBlink)
        {
	        if (_TimesBlinked >= m_BlinkMax)
	        {
	            TurnOffBlinking();
				yield break;
	        }
	        _TimesBlinked++;
			
	        yield return StartCoroutine(Blink(true));
	        yield return StartCoroutine(Blink(false));
        }

        TurnOffBlinking();
    }
	
	protected IEnumerator Blink( bool a_ToBlinkCol )
	{
        // If blinking was turned off between the two halves, this half is skipped entirely.
        if (m_ShouldBlink)
        {
	        float _CurrentTimer = 0.0f;
	        // Each half runs for m_TransitionTime * 0.5, timed with the game's own delta time
	        // rather than Unity's.
	        while (_CurrentTimer < m_TransitionTime * 0.5f)
	        {
	            _CurrentTimer += scrTimeKeeper.Instance.f_deltaTime;
	            // This bit just lerps the two colours over the duration
	            Color _newCol = new Color();
	            // The blend runs from 0 to 1 over the half, so the colour fully becomes
	            // m_BlinkCol at the end of the first half and the normal colour at the end of the second.
	            float _CurrPerc = Mathf.Clamp01(_CurrentTimer / (m_TransitionTime * 0.5f));
	            float _OneMinusCurrPerc = 1.0f - _CurrPerc;
				float _RimPow = 0.5f;
				
	            if (a_ToBlinkCol)
	            {
	                _newCol.r = m_BlinkCol.r * _CurrPerc + m_NormalCol.r * _OneMinusCurrPerc;
	                _newCol.g = m_BlinkCol.g * _CurrPerc + m_NormalCol.g * _OneMinusCurrPerc;
	                _newCol.b = m_BlinkCol.b * _CurrPerc + m_NormalCol.b * _OneMinusCurrPerc;
					_RimPow = m_BlinkRimPower * _CurrPerc + _OneMinusCurrPerc * m_NormalRimPower;
	            }
	            else
	            {
	                _newCol.r = m_BlinkCol.r * _OneMinusCurrPerc + m_NormalCol.r * _CurrPerc;
	                _newCol.g = m_BlinkCol.g * _OneMinusCurrPerc + m_NormalCol.g * _CurrPerc;
	                _newCol.b = m_BlinkCol.b * _OneMinusCurrPerc + m_NormalCol.b * _CurrPerc;
					_RimPow = m_BlinkRimPower * _OneMinusCurrPerc + _CurrPerc * m_NormalRimPower;
	            }
				
				if (m_ColourMat != null)
				{
                    if (m_ColourMat.HasProperty("_RimColor"))
                    {
                        m_ColourMat.SetColor("_RimColor", _newCol);
						m_ColourMat.SetFloat("_RimPower", _RimPow);
                    }
                    else if (m_ColourMat.HasProperty("_Color"))
                    {
                        m_ColourMat.SetColor("_Color", _newCol);
                    }
				}
				
				// Extra materials receive the same blended colour, which comes from the main
				// material's normal colour, not their own.
				for (int i = 0; i < m_ExtraBlinkMaterials.Count; ++i)
				{
					Material currMat = m_ExtraBlinkMaterials[i];
					if (currMat != null)
					{
	                    if (currMat.HasProperty("_RimColor"))
	                    {			
	                        currMat.SetColor("_RimColor", _newCol);
		            		currMat.SetFloat("_RimPower", _RimPow);													
	                    }
	                    else if (currMat.HasProperty("_Color"))
	                    {
	                        currMat.SetColor("_Color", _newCol);
	                    }
					}
				}
	
	            // Yielding any non-null value waits one frame, the same as yielding null.
	            yield return false;
	        }
        }
	}

    /// <summary>
    /// Safe to call repeatedly; it writes the stored normal values back to every tracked material.
    /// </summary>
    public void TurnOffBlinking()
    {
        m_ShouldBlink = false;
		
		if (m_ColourMat != null)
		{
            if (m_ColourMat.HasProperty("_RimColor"))
            {
                m_ColourMat.SetColor("_RimColor", m_NormalCol);
				m_ColourMat.SetFloat("_RimPower", m_NormalRimPower);
            }
            else if (m_ColourMat.HasProperty("_Color"))
            {
                m_ColourMat.SetColor("_Color", m_NormalCol);
            }
		}
				
		for (int i = 0; i < m_ExtraBlinkMaterials.Count; ++i)
		{
			Material currMat = m_ExtraBlinkMaterials[i];
			if (currMat != null)
			{
	            if (currMat.HasProperty("_RimColor"))
	            {
	                currMat.SetColor("_RimColor", m_ExtraNormalCol[i]);
					currMat.SetFloat("_RimPower", m_ExtraNormalRimPower[i]);					
	            }
	            else if (currMat.HasProperty("_Color"))
	            {
	                currMat.SetColor("_Color", m_ExtraNormalCol[i]);
	            }
			}
		}
    }
	
	public abstract float ChanceForBehaviour( Combatant a_Combatant, AIDetection a_AIDetection );
	
	public abstract void UpdateAI();
	public abstract void StopAI();
	
	protected static float GetFloatValueFromDict( Dictionary<string, object> a_Dict, string a_Key, float a_DefaultValue, bool a_DoDebug = true )
	{
		return DatabaseBaseObject.GetFloatValueFromDict( a_Dict, a_Key, a_DefaultValue, a_DoDebug );
	}

	/// <summary>
	/// Receives the override dictionary from an entity definition.
	/// </summary>
	/// <param name="a_Overrides">The dictionary that contains all the override values, the keys should be all variable names.</param>
    /// <param name="a_SkillTags">An array of skill tags that are supposed to be associated with this behaviour. Can be null if no skill tags explicitly</param>
    public abstract void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null);

    /// <summary>
    /// Receive some skill inputs in string format, parse them into the necessary skill overrides. As well as which skill tags this Behaviour is for
    /// </summary>
    /// <param name="a_SkillTags">List of skill tags which this behaviour is for</param>
    public abstract void ReceiveSkills(string[] a_SkillTags);

    /// <summary>
    /// Returns all the override strings defined by this behaviour.
    /// e.g. <![CDATA[m_BlinkMax=3&m_TranstionTime=0.2]]>
    /// </summary>
    /// <returns></returns>
	public abstract string[] GetOverrideStrings();
}
