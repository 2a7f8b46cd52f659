// Stand-in for the Prime31 Etcetera plug-in for Android (EtceteraAndroid: native alert and progress dialogs): no device
// here, so each dialog is written to the log and the open alert is kept until one of its buttons is pressed through
// EtceteraAndroidManager.
using UnityEngine;

public class EtceteraAndroid
{
	internal static string s_AlertPositiveButton;
	internal static string s_AlertNegativeButton;
	internal static bool s_AlertShowing;
	internal static bool s_ProgressShowing;

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		s_AlertShowing = true;
		s_AlertPositiveButton = positiveButton;
		s_AlertNegativeButton = negativeButton;
		Debug.Log("[EtceteraAndroid] alert \"" + title + "\": " + message + " [" + positiveButton + "]"
			+ (string.IsNullOrEmpty(negativeButton) ? string.Empty : " [" + negativeButton + "]"));
	}

	public static void showProgressDialog(string title, string message)
	{
		s_ProgressShowing = true;
		Debug.Log("[EtceteraAndroid] progress dialog \"" + title + "\": " + message);
	}

	public static void hideProgressDialog()
	{
		if (s_ProgressShowing)
		{
			Debug.Log("[EtceteraAndroid] progress dialog hidden");
		}
		s_ProgressShowing = false;
	}
}
