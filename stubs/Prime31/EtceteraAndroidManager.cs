// Stand-in for the Prime31 Etcetera plug-in for Android (EtceteraAndroidManager: the events raised by the native
// dialogs). The events fire only when a button of the open alert is pressed: alertButtonClicked / alertCancelled are the
// entries a device would call (here the host, for a player's press); nothing fires on its own.
using System;
using UnityEngine;

public class EtceteraAndroidManager : MonoBehaviour
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;

	/// <summary>
	/// Presses the button with this label on the open alert. Returns false (and raises nothing) when no alert is open
	/// or it has no such button.
	/// </summary>
	public static bool alertButtonClicked(string buttonText)
	{
		if (!EtceteraAndroid.s_AlertShowing || string.IsNullOrEmpty(buttonText)
			|| (buttonText != EtceteraAndroid.s_AlertPositiveButton && buttonText != EtceteraAndroid.s_AlertNegativeButton))
		{
			return false;
		}
		EtceteraAndroid.s_AlertShowing = false;
		Debug.Log("[EtceteraAndroid] alert button pressed: " + buttonText);
		if (alertButtonClickedEvent != null)
		{
			alertButtonClickedEvent(buttonText);
		}
		return true;
	}

	/// <summary>
	/// Dismisses the open alert without a button (the device's back key). Returns false when no alert is open.
	/// </summary>
	public static bool alertCancelled()
	{
		if (!EtceteraAndroid.s_AlertShowing)
		{
			return false;
		}
		EtceteraAndroid.s_AlertShowing = false;
		Debug.Log("[EtceteraAndroid] alert cancelled");
		if (alertCancelledEvent != null)
		{
			alertCancelledEvent();
		}
		return true;
	}
}
