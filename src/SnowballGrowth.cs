using UnityEngine;

public class SnowballGrowth : MonoBehaviour
{
	public float m_GrowthVelocity = 0.2f;
    public float m_GrowthLimit = 0.9f;

	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{
        // Growth is uniform, so checking z alone is enough; the last step can pass the limit
        // slightly.
        if( this.transform.localScale.z < m_GrowthLimit )
		    this.transform.localScale += new Vector3(1.0f, 1.0f, 1.0f ) * m_GrowthVelocity * Time.deltaTime;
	}
}
