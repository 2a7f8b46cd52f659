/*
 * A wait node pauses dialogue for a set time and then resumes it. Process starts a coroutine on
 * the dialogue manager that waits in scaled or unscaled time and then calls Continue. ToXML writes
 * the fields back in the layout ReadWaitNode reads.
 */
using System;
using System.Collections;
using UnityEngine;

public class adv_DialogueWait : adv_DialogueNode 
{
	//The time in seconds to wait before continuing to the next node.
	private float m_TimeToWait;
	/// <summary>
	/// When true, the wait is measured in real time, so it still ends while the time scale is zero.
	/// </summary>
	private bool m_Realtime;
	
	
	public override void Process ()
	{
		// Returns at once; the manager advances only when the coroutine later calls Continue.
		adv_DialogueManager.m_DialogueManager.StartCoroutine(WaitBeforeContinuing(m_TimeToWait, m_Realtime));
	}
	
	private IEnumerator WaitBeforeContinuing(float a_TimeToWait, bool a_WaitRealtime)
	{
		// The realtime branch measures unscaled time; the other branch waits in scaled time.
		if(a_WaitRealtime)
		{
			// Example: at realtimeSinceStartup 10.0 with a 2-second wait, frames are yielded until
			// the clock reaches 12.0.
			float endTime = Time.realtimeSinceStartup + a_TimeToWait;
			while(Time.realtimeSinceStartup < endTime)
			{
				yield return null;
			}
		}
		else
		{
			yield return new WaitForSeconds(a_TimeToWait);
		}
		
		adv_DialogueManager.m_DialogueManager.Continue();
	}
	
	public void Initialise(float a_TimeToWait, bool a_Realtime, adv_DialogueTree a_Tree)
	{
		m_Tree = a_Tree;
		m_TimeToWait = a_TimeToWait;
		m_Realtime = a_Realtime;
	}
	
	public override String ToXML()
	{
		String s = String.Empty;
		s+= "\t<node type = \"wait\">\n";
		// Invariant culture keeps a dot as the decimal separator, so the value parses back the
		// same in any locale.
		s+= "\t\t<timeToWait>" + m_TimeToWait.ToString(System.Globalization.CultureInfo.InvariantCulture) + "</timeToWait>\n";
		s+= "\t\t<realtime>" + (m_Realtime.ToString().ToLower()) + "</realtime>\n";
		s+= "\t\t<next>" + m_Sibling.ToString() + "</next>\n";
		s+= "\t</node>\n";
		return s;	
	}
	
	public float GetTimeToWait()
	{
		return m_TimeToWait;
	}
	
	public void SetTimeToWait(float a_TimeToWait)
	{
		m_TimeToWait = a_TimeToWait;
	}
	
	public bool GetRealtime()
	{
		return m_Realtime;
	}
	
	public void SetRealtime(bool a_Realtime)
	{
		m_Realtime = a_Realtime;
	}
}
