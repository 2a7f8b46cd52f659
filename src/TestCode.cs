/*
 * Starts a coroutine that submits a message in the given colour to MessageManager every second,
 * appending one more copy of m_Message each time. With "a" it sends "a", then "aa", then "aaa",
 * and so on.
 */
using UnityEngine;
using System.Collections;

public class TestCode : MonoBehaviour
{
    public string m_Message;

    private string m_FinalMessage;

    private bool m_FirstFrame;

    private int count;

    public Color color;

	// Use this for initialization
	void Start()
    {
        m_FinalMessage = m_Message;

        StartCoroutine( "SendMessage" );
	}

    // Update is called once per frame
    void Update()
    {
	}

    IEnumerator SendMessage()
    {
        yield return new WaitForSeconds( 1.0f );

        MessageManager.Instance().Submit( m_FinalMessage, color, false );

        m_FinalMessage += m_Message;

        StartCoroutine( "SendMessage" );
    }
}
