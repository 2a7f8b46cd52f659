/*
 * Static iPad, iPod and iPhone generation numbers, all starting at zero.
 */
using UnityEngine;

public class IOSGenerationUtil : MonoBehaviour {
	
	public static int m_iPadGeneration = 0;
	public static int m_iPodGeneration;
	public static int m_iPhoneGeneration;

}
