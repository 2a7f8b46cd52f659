/*
 * Grid cell holding x/y coordinates and its occupying furniture; the set and remove methods keep
 * the occupied flag and reference in step.
 */
using UnityEngine;

public class LairSquare
{
	public float m_XValue;
	public float m_YValue;
	public bool m_Occupied = false;
	public SingleFurniture m_OccupiedFurniture = null;
	
	public LairSquare(float xVal, float yVal)
	{
		m_XValue = xVal;
		m_YValue = yVal;
	}
	
	public void SetOccupiedFurniture(SingleFurniture a_Furniture)
	{
		m_Occupied = true;
		m_OccupiedFurniture = a_Furniture;
	}
	
	public void RemoveOccupiedFurniture()
	{
		m_Occupied = false;
		m_OccupiedFurniture = null;
	}
}
