/*
 * Fetches the character list and server time once the user is logged in, from the server for
 * normal accounts or from the local save for guests, and stores the result in static fields for
 * CharacterSelection to read. Both requests are issued together; the character callback starts a
 * coroutine that waits until the server-time callback sets CharacterSelection.m_DateTimeReady,
 * then publishes m_CharData and m_CharacterDataLoaded. A failed or unparsable character fetch
 * opens GameSaveBrokenPopup with DoServerCalls as its retry, and a later success finishes that
 * retry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreMainCharacterSelection : MonoBehaviour 
{
	/// <summary>
	/// Static, so the loaded flag and data outlive this object; the flag is set only once the
	/// server time is ready.
	/// </summary>
	public static bool m_CharacterDataLoaded = false;
    public static Dictionary<string, object>[] m_CharData; 
    private static PreMainCharacterSelection _instance;
    public static PreMainCharacterSelection instance
    {
        get
        {
            // Unity's object truth test treats a destroyed instance as missing, so the scene is
            // searched again.
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(PreMainCharacterSelection)) as PreMainCharacterSelection;
            }

            return _instance;
        }
    }

	void Start()
    {
        StartCoroutine(WaitForLogIn());

	}

    IEnumerator WaitForLogIn()
    {
        // Polled once per frame, so the requests below start only after login.
        while(CurrentUser.instance.isLoggedInOnline() == false)
        {
            yield return null;
        }

        DoServerCalls();

    }

	void DoServerCalls()
	{
        // Each method group binds to the overload matching the manager's callback type:
        // ServerResponse for the server, a raw dictionary or DateTime for the local save.
        if (!CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXServerManager.GetServerTime(OnGetServerTimeResponse);
            JALVIBEXServerManager.GetCharacters(OnGetCharactersResponse);
        }
        else
        {
            JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeResponse);
            JALVIBEXLocalSaveManager.GetCharacters(OnGetCharactersResponse);
        }

        // let's process in the case that we're trying to digitize an account
        CorePersistent.Instance.CheckDigitizationStatus();
	}

    private void OnGetCharactersResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            try
            {
                Dictionary<string, object>[] _responseDicts = JALVIBEXServerManager.GetArrayOfDictFromResponseDict(a_Response.m_ResponseDict);
                
                // A selection screen gets the result only if it waits for it (see WaitForServerTimeThenDisplay).
                OnGetCharactersSuccessHandler(_responseDicts);

                Debug.Log("Get Characters Successful!");
            }
            catch(Exception _ex)
            {
                // Parsing errors take the same path as a failed request, so both end in the retry
                // popup.
                Debug.LogError("An exception occured trying to parse Get Characters response. Exception: " + _ex.Message);
                OnCharactersGetFailed();
            }
        }
        else
        {
            Debug.LogError("Failed to get character data. Error: " + a_Response.m_Error);
            OnCharactersGetFailed();
        }
    }

    private void OnGetCharactersResponse(bool a_Success, Dictionary<string, object> a_ResponseDict)
    {
        if (a_Success)
        {
            try
            {
                Dictionary<string, object>[] _responseDicts = JALVIBEXServerManager.GetArrayOfDictFromResponseDict(a_ResponseDict);
                
                OnGetCharactersSuccessHandler(_responseDicts);

                Debug.Log("Get Characters Successful!");
            }
            catch (Exception _ex)
            {
                Debug.LogError("An exception occured trying to parse Get Characters response. Exception: " + _ex.Message);
                OnCharactersGetFailed();
            }
        }
        else
        {
            Debug.LogError("Failed to get character data. Error: Unknown");
            OnCharactersGetFailed();
        }
    }

    void OnCharactersGetFailed()
    {
        // DoServerCalls is the retry action, so a retry repeats both the server time and the
        // character requests.
        GameSaveBrokenPopup.ShowPopup(DoServerCalls);
    }

    /// <summary>
    /// Handles the processing of successful get characters response.
    /// </summary>
    /// <param name="charData">Char data.</param>
    public void OnGetCharactersSuccessHandler(Dictionary<string, object> charData)
    {

        // The argument is not read; the locally saved character is wrapped as a one-element array
        // and passed to the array overload.
        OnGetCharactersSuccessHandler(new Dictionary<string, object>[] { JALVIBEXLocalSaveManager.LocallySavedCharacterToJsonDict() });
    }
    /// <summary>
    /// Handles the processing of successful get characters response.
    /// </summary>
    /// <param name="charData">Char data.</param>
    public void OnGetCharactersSuccessHandler(Dictionary<string, object>[] charData)
    {
        StartCoroutine(WaitForServerTimeThenDisplay(charData));
        // A success after a retry finishes the broken-save popup's retry if it is still showing.
        if (GameSaveBrokenPopup.Instance.gameObject.activeInHierarchy)
            GameSaveBrokenPopup.Instance.FinishSaveRetry();
    }


    private void OnGetServerTimeResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            CharacterSelection.m_ServerTime = JALVIBEXServerManager.ParseServerTimeFromResponseDict(a_Response.m_ResponseDict);
            CharacterSelection.m_DateTimeReady = true;
        }
        else
        {
            Debug.LogError("Error getting server time. Error: " + a_Response.m_Error);
            // Ready is set even on failure so WaitForServerTimeThenDisplay does not wait forever;
            // m_ServerTime then keeps whatever value it already had.
            CharacterSelection.m_DateTimeReady = true;
        }
    }

    private void OnGetServerTimeResponse(bool a_Success, DateTime a_ResponseDateTime)
    {
        if (a_Success)
        {
            CharacterSelection.m_ServerTime = a_ResponseDateTime;
            CharacterSelection.m_DateTimeReady = true;
        }
        else
        {
            Debug.LogError("Error getting server time. Error: Unknown");
            CharacterSelection.m_DateTimeReady = true;
        }
    }

    IEnumerator WaitForServerTimeThenDisplay(Dictionary<string, object> [] charData)
	{
		// This static flag is shared with CharacterSelection; characters that arrive before the
		// server time wait here frame by frame.
		while(CharacterSelection.m_DateTimeReady == false)
		{
			yield return null;
		}

        m_CharData = charData;

		m_CharacterDataLoaded = true;
		// A selection screen whose start found no data while this waited gets it now.
		if (CharacterSelection.instance != null && CharacterSelection.instance.m_WaitingForPreMain)
			CharacterSelection.instance.OnGetCharactersSuccessHandler(charData);
	}
}
