/*
 * Keeps a fixed pool of popup text objects created in Start and reuses them in rotation through
 * the static ShowMessage call.
 */
using UnityEngine;

public class PopupTextManager : MonoBehaviour
{
	protected PopupText[] m_PopupPool;

	public int m_PoolSize = 10;
	public GameObject m_PopupTextPrefab;

	protected static PopupTextManager m_Instance;

	protected int m_PoolIndex;
	protected bool m_Ready;


	// Use this for initialization
	protected void Start()
	{
		m_PopupPool = new PopupText[m_PoolSize];
		Transform thisT = transform;
		for(int i = 0; i < m_PoolSize; i++)
		{
			m_PopupPool[i] = Instantiate(m_PopupTextPrefab).GetComponent<PopupText>();
			m_PopupPool[i].transform.parent = thisT;
		}

		m_Instance = this;

		m_Ready = true;
	}

	public static void ShowMessage(string a_Text, Color a_Colour, PopupTextType a_Type, Vector3 a_Position, float a_Scale = 1.0f)
	{
		// Calls made before Start has built the pool, or while the camera is hidden, are dropped
		// silently.
		if(m_Instance == null || m_Instance.m_Ready == false || !HideAllGUI.CameraEnabled)
		{
			return;
		}

		// With 10 slots the eleventh message reuses slot 0 and overwrites whatever popup was
		// there.
		m_Instance.m_PopupPool[m_Instance.m_PoolIndex++].Reset(a_Text, a_Colour, a_Type, a_Position, a_Scale);
		if(m_Instance.m_PoolIndex >= m_Instance.m_PoolSize)
		{
			m_Instance.m_PoolIndex = 0;
		}
	}
}
