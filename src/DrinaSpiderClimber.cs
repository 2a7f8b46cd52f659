/*
 * Moves a climber transform along the child nodes of one path transform, lerping between
 * consecutive children, then waits m_DelayBetweenPaths before moving to another path picked at
 * random. StartFirstPath switches climbing on, and Update drives all movement each frame using the
 * shared time keeper's delta when one exists. BeamOutSpider and BeamInSpider hide or show the
 * climber's renderer and spawn an effect at its position that is destroyed after three seconds.
 */
using UnityEngine;

public class DrinaSpiderClimber : MonoBehaviour {
	[System.NonSerialized]
	public bool		m_atEndNode;
	public bool		m_isClimbing;
	public Animation m_SpiderAnimation;
	public Transform m_SpiderClimber;
	public Renderer  m_SpiderClimberRenderer;
	public Transform[] m_Paths;

	public static DrinaSpiderClimber instance;

	protected scrTimeKeeper tk;
	protected int			m_CurrentPath;
	/// <summary>
	/// -1 means the climber must first be snapped to child 1 of the current path before it moves.
	/// </summary>
	protected int			m_CurrentNode = -1;
	protected Vector3		m_LastPosition;
	protected float			m_Lerpage;
	protected float			m_DelayTimer;
	public float			m_DelayBetweenPaths = 1;

	protected void Start() {
		instance = this;

		tk = scrTimeKeeper.Instance;
	}

	public void StartFirstPath() {
		m_isClimbing = true;
		
		m_DelayTimer = 0;
		m_CurrentPath = 0;
	}

	public void BeamOutSpider() {
		Destroy( GameObject.Instantiate( ScriptReferenceConnector.Instance.m_EvilPetDepartEffect, 
		                                 m_SpiderClimber.position, Quaternion.identity ), 3 );
		m_SpiderClimberRenderer.enabled = false;
	}
	public void BeamInSpider() {
		Destroy( GameObject.Instantiate( ScriptReferenceConnector.Instance.m_EvilPetArriveEffect, 
		                                 m_SpiderClimber.position, Quaternion.identity ), 3 );
		m_SpiderClimberRenderer.enabled = true;
	}

	protected void Update () {
		if ( m_isClimbing ) {
			if ( m_DelayTimer <= 0 ) {
				if ( m_CurrentNode == -1 ) {
					m_CurrentNode = 1;
					m_SpiderClimber.position = Node().position;
					m_SpiderClimber.rotation = Node().rotation;
					m_LastPosition = m_SpiderClimber.position;
					m_Lerpage = 0;
				}
				if ( !m_atEndNode ) {
					m_SpiderClimber.rotation = Quaternion.Lerp( m_SpiderClimber.rotation, Node().rotation, DeltaTime() );
					// Lerps from the previous child to the current one. m_Lerpage grows by delta
					// time, so each segment takes about one second.
					m_SpiderClimber.position = Vector3.Lerp( Node(0, -1).position, Node().position, m_Lerpage );
					m_Lerpage += DeltaTime();
					
					m_LastPosition = m_SpiderClimber.position;

					if ( m_Lerpage >= 1 ) {
						m_CurrentNode++;
						m_Lerpage = 0;

						// The last child is never a target: with 5 children the climber heads for
						// nodes 1, 2 and 3, and the increment to 4 ends the path.
						if ( (m_CurrentNode ) >= m_Paths[m_CurrentPath].childCount - 1 )
						{
							m_CurrentNode = -1;
							m_atEndNode = true;

							m_DelayTimer = m_DelayBetweenPaths;
						}
					}
				}
			} else {
				m_DelayTimer -= DeltaTime();
				if ( m_DelayTimer <= 0 ) {
					m_atEndNode = false;

					// Integer Random.Range excludes its max, so this adds 1 to Length and a single
					// subtraction wraps the index. With 3 paths, path 2 plus 2 gives 4, which
					// wraps to 1. Adding Length lands on the same path.
					m_CurrentPath += Random.Range(0, m_Paths.Length) + 1;
					if ( m_CurrentPath > m_Paths.Length - 1 ) {
						m_CurrentPath -= m_Paths.Length;
					}
				}
			}
		} else {
			m_DelayTimer = m_DelayBetweenPaths;
		}
	}

	protected Transform Node( int a_PathOffset = 0, int a_NodeOffset = 0) {
		return m_Paths[m_CurrentPath + a_PathOffset].GetChild (m_CurrentNode + a_NodeOffset);
	}

	/// <summary>
	/// Uses the time keeper's delta, and falls back to Unity's frame delta when no keeper was found
	/// in Start.
	/// </summary>
	protected float DeltaTime() {
		if ( tk != null )
			return tk.f_deltaTime;
		return Time.deltaTime;
	}
}
