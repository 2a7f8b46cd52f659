// Stand-in for the SimpleAI pathfinding library (PathManagerComponent): the scene's path planner; it plans on the
// terrain of m_pathTerrainComponent, or, when that is not set, of the scene's first PathGridComponent.
using SimpleAI.Navigation;
using UnityEngine;

public class PathManagerComponent : MonoBehaviour
{
	public PathGridComponent m_pathTerrainComponent;

	internal PathTerrain PathTerrain
	{
		get
		{
			if (m_pathTerrainComponent == null)
			{
				m_pathTerrainComponent = FindObjectOfType(typeof(PathGridComponent)) as PathGridComponent;
			}
			return m_pathTerrainComponent != null ? m_pathTerrainComponent.PathGrid : null;
		}
	}
}
