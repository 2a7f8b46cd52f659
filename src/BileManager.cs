/*
 * Drives a bile intensity value on a material found on the child skinned meshes. Awake keeps the
 * first material whose shader name matches and then starts disabled. Activate, Deactivate, FadeIn
 * and FadeOut only set state and alpha. Update moves the alpha through the fade states by a
 * per-second rate and writes alpha times m_fBileScalar to the shader. SetColorByArchetype tints
 * the same material.
 */
using UnityEngine;
using System;



public class BileManager : MonoBehaviour
{
    //public accessors & mutators
    public float                m_fBileAlphaMin;
	public float				m_fBileAlphaMax = 1.0f;
	public float				m_fFadeLifespan = 0.75f;
	public float				m_fBileScalar = 3.0f;
    public string               m_strAlphaParam = "_BileIntensity";
	public string				m_strColorParam = "_Color";

	//private members
    private enum EBileState : int
    {
        eDisabled = 0,
		eFadingIn,
		eActive,
		eFadingOut,
        eCOUNT,
        eInvalid = eCOUNT,
    }
	/// <summary>
	/// eCOUNT equals eInvalid. Awake replaces it with eDisabled through Deactivate.
	/// </summary>
	EBileState					m_eState = EBileState.eCOUNT;
    Material                    m_Material;
    float                       m_fCurrentAlpha;
    float                       m_fFadeScale;

	public void		SetColorByArchetype( SpawnArchetype a_eArchetype = SpawnArchetype.EASY )
	{
		// This does nothing until Awake has found a material; archetypes not listed fall through
		// to white.
		if( m_Material == null )
		{
			return;
		}
		
		Color colour = Color.white;
		
		switch( a_eArchetype )
		{
			case SpawnArchetype.VERY_EASY:
			case SpawnArchetype.EASY:
			{
				//green
				colour.Set(0.5f, 1.0f, 0.5f, 1.0f );
				break;
			}
			
			case SpawnArchetype.NORMAL:
			{
				//yellow
				colour = Color.yellow;
				break;
			}
			
			case SpawnArchetype.HARD:
			{
				//orange
				colour.Set(1.0f, 0.5f, 0.0f, 1.0f );
				break;
			}
			
			case SpawnArchetype.VERY_HARD:
			{
				//red
				colour = Color.red;
				break;
			}
			
			case SpawnArchetype.MINIBOSS:
			{
				//blue
				colour.Set(0.25f, 0.5f, 1.0f, 1.0f );
				break;
			}
			
			case SpawnArchetype.BOSS:
			{
				//magenta
				colour = Color.magenta;
				break;
			}
			
			default:
			{
				break;
			}
		}
		
		m_Material.SetColor( m_strColorParam, colour );
	}
    
	public bool		Activate()
	{
		// Returns false if already active; otherwise it snaps alpha to the maximum and returns
		// true.
		if(m_eState == EBileState.eActive)
		{
			return false;
		}
		
		m_fCurrentAlpha = m_fBileAlphaMax;
		m_eState = EBileState.eActive;
	
		return true;
	}
	
	public void		FadeIn()
	{
		// Only the state changes, so the fade continues from the current alpha, for example from
		// partway through a fade out.
		m_eState = EBileState.eFadingIn;
	}
	
	public void		FadeOut()
	{
		m_eState = EBileState.eFadingOut;
	}
	
    public void		Deactivate()
	{
		m_fCurrentAlpha = m_fBileAlphaMin;
		m_eState = EBileState.eDisabled;
    }
    void	Awake()
    {
        if(m_Material != null)
        {
            return;
        }

        //one iteration now allows for numerous "fade" iterations between the min & max alpha levels
        //from either direction in both the "active" (Fade Out) and "targeting" (Fade In) states
		m_fCurrentAlpha = m_fBileAlphaMin;
		// The fade step is a rate per second, scaled by the frame time in Update. Example:
		// min 0, max 1, lifespan 0.75 gives about 1.33 per second, which reaches full alpha in
		// 0.75 seconds.
		m_fFadeScale = ( m_fBileAlphaMax - m_fBileAlphaMin ) / m_fFadeLifespan;
		// The clamp stops a negative rate when max is below min. A zero lifespan gives an infinite
		// rate, which is capped at float.MaxValue, so a fade finishes in one frame.
		m_fFadeScale = Mathf.Clamp( m_fFadeScale, 0.0f, float.MaxValue );
        
        SkinnedMeshRenderer[] meshes = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        for( int iter = 0; iter < meshes.Length; ++iter )
        {
            // Scanning stops at the first match, so only one material is ever driven.
            if( m_Material != null )
            {
                break;
            }
            
            SkinnedMeshRenderer meshRenderer = meshes[iter];
            if( meshRenderer == null )
            {
                continue;
            }
            
            if( meshRenderer.materials == null )
            {
                continue;
            }
            
            if( meshRenderer.materials.Length < 1 )
            {
                continue;
            }
            
            for( int j = 0; j < meshRenderer.materials.Length; ++j )
            {
                // Renderer.materials returns per-renderer material instances, so changes to
                // m_Material affect this renderer only.
                Material currMat = meshRenderer.materials[j];
                
                if( currMat == null )
                {
                    continue;
                }
                
                if( currMat.shader == null )
                {
                    continue;
                }
                
                // Compares 11 characters of the shader name, starting at index 7, with "Animal
                // Bile"; a zero result means a match.
                if( String.Compare( currMat.shader.name, 7, "Animal Bile", 0, 11 ) != 0 )
                {
                    continue;
                }
                
                m_Material = currMat;
                break;
            }
        }
        
        // With no match, colour calls and alpha writes are skipped, but the state machine still
        // runs.
        if( m_Material == null )
        {
            Debug.Log( "-- [" + gameObject.name + "] No bile shader found!" );
        }
        
        Deactivate();
    }
	void	Update()
	{
		// While disabled nothing is written. A direct Deactivate call therefore leaves the
		// material at its last written value.
		if( m_eState == EBileState.eDisabled )
		{
			return;
		}
		
        bool doUpdate = false;
		switch( m_eState )
		{
			case EBileState.eActive:
			{
				doUpdate = true;
				break;
			}
				
			case EBileState.eFadingIn:
			{
				// Example: a rate of 1.33 per second and a 0.02 second frame add about 0.027 per
				// frame.
				m_fCurrentAlpha += m_fFadeScale * Time.deltaTime;
				
				if( m_fCurrentAlpha >= m_fBileAlphaMax )
				{
					// Activate and Deactivate reset alpha but do not write it to the material; the
					// eActive case writes it on the next frame.
					Activate();
				}
                else
                {
                    doUpdate = true;
                }

				break;
			}
			       
			case EBileState.eFadingOut:
			{
				m_fCurrentAlpha -= m_fFadeScale * Time.deltaTime;
				
				// On reaching the minimum, Deactivate snaps alpha to min, and that value is
				// written once before updates stop.
				if( m_fCurrentAlpha <= m_fBileAlphaMin )
				{
					Deactivate();
					doUpdate = true;
				}
                else
                {
                    doUpdate = true;
                }
				
				break;
			}
		}
		
        if( m_Material == null )
        {
            return;
        }
        else if( doUpdate )
        {
            // Example: alpha 1 with scalar 3 writes 3.
            m_Material.SetFloat( m_strAlphaParam, m_fCurrentAlpha * m_fBileScalar );
        }
	}
}
