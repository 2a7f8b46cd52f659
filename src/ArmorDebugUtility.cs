/*
 * Debug tool that recolours and spins every EquipmentTextureGroup under this object. Start
 * collects the groups once, keeping luminescent ones in a separate list. Each Update first applies
 * any colour change to every group through SetColor; the change comes from an inspector edit of
 * m_eColor or from arrow-key stepping. It then rotates all groups about the world up axis. If no
 * groups were found, both lists stay null and neither step touches anything.
 */
using UnityEngine;
using System.Collections.Generic;



public class ArmorDebugUtility : MonoBehaviour
{
	public DyeColours	m_eColor;
	public float		m_fArmorRotationSpeed	= 0.0f;

	List<EquipmentTextureGroup>				m_mapETGs;
	List<EquipmentTextureGroup_Luminescent> m_mapETGLs;
	DyeColours								m_eLastColor;

	float m_fRotationAngle;

	void Start()
	{
		EquipmentTextureGroup[] arrayETGs = gameObject.GetComponentsInChildren<EquipmentTextureGroup>();
		if( arrayETGs == null )
		{
			return;
		}

		if( arrayETGs.Length < 1 )
		{
			return;
		}

		// Both start equal, so no colour is pushed on the first frame, and any colour set in the
		// inspector before play is overwritten here.
		this.m_eColor		= DyeColours._COUNT;
		this.m_eLastColor	= DyeColours._COUNT;

		this.m_fRotationAngle = 0.0f;
		
		this.m_mapETGs	= new System.Collections.Generic.List<EquipmentTextureGroup>();
		this.m_mapETGLs	= new System.Collections.Generic.List<EquipmentTextureGroup_Luminescent>();
		for( int i=0; i<arrayETGs.Length; ++i )
		{
			EquipmentTextureGroup etg = arrayETGs[i];
			if( etg == null )
			{
				continue;
			}

			if( etg is EquipmentTextureGroup_Luminescent )
			{
				this.m_mapETGLs.Add( etg as EquipmentTextureGroup_Luminescent );
			}
			else
			{
				this.m_mapETGs.Add( etg );
			}
		}
	}

	void Update()
	{
		DetectColourChange();
		RotateArmors();
	}

	void DetectColourChange()
	{
		// A mismatch means m_eColor was changed from outside, such as in the inspector; keyboard
		// input is read only when there is none.
		bool bUpdate = ( m_eColor != m_eLastColor );
		if( bUpdate == false )
		{
			int iIndexShift = GetIndexShiftInput();
			if( iIndexShift == 0 )
				return;

			bUpdate = ShiftIndex( iIndexShift );
		}

		if( bUpdate == false ) 
			return;

		this.m_eLastColor = m_eColor;

		Debug.Log( "ArmorDebugUtility.DetectColourChange() : Changing armors to colour [" + m_eColor.ToString() + "]" );
		
		if( m_mapETGs == null )
		{
			return;
		}

		if( m_mapETGLs == null )
		{
			return;
		}


		for( int i=0; i<m_mapETGs.Count; ++i )
		{
			if( m_mapETGs[i] == null )
			{
				continue;
			}

			m_mapETGs[i].SetColor( m_eColor );
		}

		for( int i=0; i<m_mapETGLs.Count; ++i )
		{
			if( m_mapETGLs[i] == null )
			{
				continue;
			}

			m_mapETGLs[i].SetColor( m_eColor );
		}
		
	}



	/// <summary>
	/// Returns -1 for Left or Up, +1 for Right or Down, and 0 when neither direction, or both, was
	/// pressed this frame.
	/// </summary>
	int GetIndexShiftInput()
	{
		int iAmount = 0;

		if( Input.GetKeyDown( KeyCode.LeftArrow ) || Input.GetKeyDown( KeyCode.UpArrow ) )
		{
			iAmount--;
		}

		if( Input.GetKeyDown( KeyCode.RightArrow ) || Input.GetKeyDown( KeyCode.DownArrow ) )
		{
			iAmount++;
		}

		iAmount = Mathf.Clamp( iAmount, -1, 1 );
		return iAmount;
	}



	/// <summary>
	/// Steps m_eColor by a_iAmount and wraps results by adding or subtracting the colour count; it
	/// always reports a change.
	/// </summary>
	bool ShiftIndex( int a_iAmount )
	{
		int iCurrent		= (int) m_eColor;
		int iDyeColourCount	= (int) DyeColours._COUNT;
		
		iCurrent += a_iAmount;
		for( ; iCurrent > iDyeColourCount; iCurrent -= iDyeColourCount );
		for( ; iCurrent < 0; iCurrent += iDyeColourCount );

		// REPRODUCTION is skipped by one more step in the same direction: stepping +1 onto it
		// lands on the value after it.
		if( iCurrent == (int) DyeColours.REPRODUCTION )
		{
			iCurrent += Mathf.Clamp( a_iAmount, -1, 1 );
		}

		for( ; iCurrent > iDyeColourCount; iCurrent -= iDyeColourCount );
		for( ; iCurrent < 0; iCurrent += iDyeColourCount );

		DyeColours eNextColour = (DyeColours) iCurrent;
		m_eColor = eNextColour;
		return true;
	}

	void RotateArmors()
	{
		if( Mathf.Abs( m_fArmorRotationSpeed ) < 0.000001f )
		{
			return;
		}

		if( m_mapETGs == null || m_mapETGLs == null )
		{
			return;
		}

		// The angle changes by speed times pi each frame, so speed 1 turns about 3.14 degrees per
		// frame; every group gets this same world rotation, replacing its own.
		m_fRotationAngle -= ( m_fArmorRotationSpeed * Mathf.PI );
		Quaternion rotation = Quaternion.AngleAxis( -m_fRotationAngle, Vector3.up );

		for( int i=0; i<m_mapETGs.Count; ++i )
		{
			if( m_mapETGs[i] == null )
			{
				continue;
			}

			m_mapETGs[i].gameObject.transform.rotation = rotation;
		}
		
		for( int i=0; i<m_mapETGLs.Count; ++i )
		{
			if( m_mapETGLs[i] == null )
			{
				continue;
			}
			
			m_mapETGLs[i].gameObject.transform.rotation = rotation;
		}
	}
}
