using UnityEngine;
using System;
using System.Collections;

public class scrPopupDialog : MonoBehaviour
{
	public UILabel sptTitle;
	public UILabel sptBody;
	
	public UIButton btnYes;
	public UIButton btnNo;
	public UIButton btnOkay;
	
	public GameObject dialog;
	
	/// <summary>
	/// Receives "Yes" or "No". The okay button's handler is not in this class.
	/// </summary>
	public event Action<string> ButtonPressed;
	
	public void PressYes()
	{
		// close and report
		dialog.SetActiveRecursively(false);
		
		if (ButtonPressed != null)
			ButtonPressed("Yes");
		
	}
	
	void PressNo()
	{
		// just close
		dialog.SetActiveRecursively(false);
		
		if (ButtonPressed != null)
			ButtonPressed("No");
	}
	
	public void ShowDialogDelayed(string title, string body, bool okay, float delay)
	{
		StartCoroutine(_ShowDialog(title, body, okay, delay));
	}
	
	/// <summary>
	/// ShowDialogDelayed calls this as a coroutine. If this object is deactivated before the delay
	/// ends, the coroutine stops and the dialog never appears.
	/// </summary>
	IEnumerator _ShowDialog(string title, string body, bool okay, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		ShowDialog(title, body, okay);
	}
	
	public void ShowDialog(string title, string body, bool okay)
	{
		// show dialog
		dialog.SetActiveRecursively(true);
		
		// set title, body
		sptTitle.text = title;
		sptBody.text = body;
		
		// okay = true if there is only an okay button
		if (okay)
		{
			// hide the yes/no
			btnYes.gameObject.SetActiveRecursively(false);
			btnNo.gameObject.SetActiveRecursively(false);
			// show the okay
			btnOkay.gameObject.SetActiveRecursively(true);
		}
		else
		{
			// show the yes/no
			btnYes.gameObject.SetActiveRecursively(true);
			btnNo.gameObject.SetActiveRecursively(true);
			// hide the okay
			btnOkay.gameObject.SetActiveRecursively(false);
		}
	}
	
	void Start ()
	{
		// setup
		sptTitle.text = string.Empty;
		sptBody.text = string.Empty;
		
		// turn off
		dialog.SetActiveRecursively(false);
	}
}
