// Stand-in for the SimpleAI pathfinding library (PathAgentComponent): an agent's link to the path manager that plans
// its paths (the scene's first one when m_pathManager is not set).
using SimpleAI.Navigation;
using UnityEngine;

public class PathAgentComponent : MonoBehaviour
{
	public PathManagerComponent m_pathManager;

	internal PathTerrain PathTerrain
	{
		get
		{
			if (m_pathManager == null)
			{
				m_pathManager = FindObjectOfType(typeof(PathManagerComponent)) as PathManagerComponent;
			}
			if (m_pathManager != null)
			{
				return m_pathManager.PathTerrain;
			}
			PathGridComponent grid = FindObjectOfType(typeof(PathGridComponent)) as PathGridComponent;
			return grid != null ? grid.PathGrid : null;
		}
	}

	/// <summary>
	/// True while this agent's navigation request is being planned or walked.
	/// </summary>
	public bool HasActiveRequest()
	{
		NavigationAgentComponent navigation = GetComponent<NavigationAgentComponent>();
		return navigation != null && navigation.HasActiveRequest;
	}
}
