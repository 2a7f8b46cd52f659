/*
 * Drives code redemption through four mutually exclusive screens: code entry, word entry, success
 * and loading. A submitted code goes to RedeemCode. A response with a signature carries two
 * chapter-and-word requests that open word entry, a response with granted_giveaways opens the
 * success screen, and anything else shows an error on the screen the request came from. Word entry
 * sends the code, both combination ids and positions, the typed words and the latest signature
 * back, and its reply is handled the same way, while m_DoingServerCall keeps requests from
 * overlapping.
 */
using UnityEngine;
using System.Collections.Generic;

public class MMCodeEntryPanel : MonoBehaviour
{
    #region Public Members

    [Header("Cone Parents")]
    public GameObject m_CodeEntryParent;
    public GameObject m_MultiWordEntryParent;
    public GameObject m_SuccessParent;
    public GameObject m_LoadingParent;

    [Header("First Screen")]
    public UIInput m_CodeEntry;
    public UILabel m_CodeEntryErrorLabel;

    [Header("Multiword Entry")]
    public UIInput m_Word1Input;
    public UIInput m_Word2Input;
    public UILabel m_Word1Label;
    public UILabel m_Word2Label;
    public UILabel m_DescriptionLabel;
    public UILabel m_ErrorLabel;

    [Header("Success")]
    public UILabel m_RewardHeadingLabel;
    public MMCodeEntryReward[] m_CodeEntryRewardGUIs;
    #endregion
    #region Code entry rewards
    /// <summary>
    /// Rebuilt on each success screen, with one entry per granted giveaway.
    /// </summary>
    public List<CodeEntryReward> m_CodeEntryRewards;
    #endregion

    [Header("Loading")]
    public UILabel m_LoadingTitle;
    public UILabel m_LoadingBody;

    #region Private Members

    private string m_CodeEntered;
    /// <summary>
    /// The signature from the latest response; it is sent back with the next word submission.
    /// </summary>
    private string m_Signature;

    #region Word Combo Request
    WordCombinationRequest m_WordCombinationRequest1;
    WordCombinationRequest m_WordCombinationRequest2;
    #endregion
    private bool m_DoingServerCall;
    private bool m_Initialized;
    #endregion

    private void OnEnable()
    {
        AppMeasurementBinding.SpiritAnimals_Mobile_AddBook();

        HideCodeEntryErrorLabel();

        ShowCodeEntryScreen();

        // Cleared on each enable, so the first word-entry setup after opening resets the word
        // error label.
        m_Initialized = false;
    }

    private void Close()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each Show method turns on exactly one of the four parents, so screens never overlap.
    /// </summary>
    private void ShowCodeEntryScreen()
    {
        this.m_CodeEntryParent.SetActive(true);
        this.m_MultiWordEntryParent.SetActive(false);
        this.m_SuccessParent.SetActive(false);
        this.m_LoadingParent.SetActive(false);
    }

    private void ShowMultiWordEntryScreen()
    {
        this.m_CodeEntryParent.SetActive(false);
        this.m_MultiWordEntryParent.SetActive(true);
        this.m_SuccessParent.SetActive(false);
        this.m_LoadingParent.SetActive(false);
    }

    private void ShowSucessScreen()
    {
        this.m_CodeEntryParent.SetActive(false);
        this.m_MultiWordEntryParent.SetActive(false);
        this.m_SuccessParent.SetActive(true);
        this.m_LoadingParent.SetActive(false);
    }

    private void ShowLoadingScreen(string a_Title, string a_Body)
    {
        this.m_CodeEntryParent.SetActive(false);
        this.m_MultiWordEntryParent.SetActive(false);
        this.m_SuccessParent.SetActive(false);
        this.m_LoadingParent.SetActive(true);

        this.m_LoadingTitle.text = a_Title;
        this.m_LoadingBody.text = a_Body;
    }

    private void HideCodeEntryErrorLabel()
    {
        this.m_CodeEntryErrorLabel.gameObject.SetActive(false);
    }

    private void ShowCodeEntryErrorLabel(string a_Error)
    {
        this.m_CodeEntryErrorLabel.text = a_Error;
        this.m_CodeEntryErrorLabel.gameObject.SetActive(true);
    }

    #region CodeEntryScreen
    private void CodeEntryEnterPressed()
    {
        // An empty code fails locally. While a request is in flight, further presses do nothing,
        // and the loading screen covers the entry field until the reply arrives.
        this.m_CodeEntered = this.m_CodeEntry.text;

        if (string.IsNullOrEmpty(this.m_CodeEntered) == false)
        {
            if (this.m_DoingServerCall == false)
            {
                this.m_DoingServerCall = true;
                this.ShowLoadingScreen("Contacting Server", "Checking code...");
                AppMeasurementBinding.SpiritAnimals_Mobile_BookCodeEntered(m_CodeEntered);

                JALVIBEXServerManager.RedeemCode(this.m_CodeEntered, this.OnCodeEnteredResponse);
            }
        }
        else
        {
            this.ShowCodeEntryErrorLabel("The code is invalid.");
        }
    }

    private void OnCodeEnteredResponse(bool a_Success, ServerResponse a_Response)
    {
        // The flag is cleared before any parsing, so the user can retry after a failure on any
        // branch.
        this.m_DoingServerCall = false;

        // A failed request can leave no response dictionary; it falls through to the else branch,
        // which reports the error.
        if (a_Response.m_ResponseDict != null && a_Response.m_ResponseDict.ContainsKey("signature") == true)
        {
            try
            {
                this.m_Signature = a_Response.m_ResponseDict["signature"] as string;

                // If "combinations" is missing or not a dictionary array, the as-cast gives null
                // and indexing throws; an array with fewer than two entries throws too. The catch
                // turns these, and a bad entry rejected by WordCombinationRequest, into the
                // message on the code screen.
                Dictionary<string, object>[] combinations = a_Response.m_ResponseDict["combinations"] as Dictionary<string, object>[];

                this.m_WordCombinationRequest1 = new WordCombinationRequest(combinations[0]);
                this.m_WordCombinationRequest2 = new WordCombinationRequest(combinations[1]);

                this.SetupWordEntryScreen();
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception [" + e + "] trying to parse dict response!");
                ShowCodeEntryScreen();
                ShowCodeEntryErrorLabel("An exception occured. Please try again later.");
            }
        }
        else if (a_Response.m_ResponseDict != null && a_Response.m_ResponseDict.ContainsKey("granted_giveaways") == true)
        {
            this.SetupSuccessScreen(a_Response.m_ResponseDict);
            AppMeasurementBinding.SpiritAnimals_Mobile_MarketingCodeSuccess(m_CodeEntered);
        }
        else
        {
            // The error text is chosen in order: the server's own error first, then a generic
            // message when there is no status, then the status wrapped in a message.
            if (a_Response != null && string.IsNullOrEmpty(a_Response.m_Error) == false)
            {
                ShowCodeEntryErrorLabel(a_Response.m_Error);
            }
            else if (a_Response == null || string.IsNullOrEmpty(a_Response.m_Status) == true)
            {
                ShowCodeEntryErrorLabel("An unknown error occured. Please try again later.");
            }
            else
            {
                ShowCodeEntryErrorLabel("An error occured [" + a_Response.m_Status + "]. Please try again later.");
            }

            // ShowCodeEntryScreen leaves the error label alone, so the message set above stays
            // visible.
            ShowCodeEntryScreen();
        }
    }
    #endregion

    private void HideWordEntryErrorLabel()
    {
        // Word entry shows either the description or the error, never both.
        this.m_DescriptionLabel.gameObject.SetActive(true);
        this.m_ErrorLabel.gameObject.SetActive(false);
    }

    private void ShowWordEntryErrorLabel(string a_Error)
    {
        this.m_DescriptionLabel.gameObject.SetActive(false);
        this.m_ErrorLabel.text = a_Error;
        this.m_ErrorLabel.gameObject.SetActive(true);
    }

    #region MultiWordScreen
    private void MultiWordSubmitPressed()
    {
        // Both words must be filled before anything is sent.
        string word1 = this.m_Word1Input.text;
        string word2 = this.m_Word2Input.text;

        if (string.IsNullOrEmpty(word1) == false &&
            string.IsNullOrEmpty(word2) == false)
        {
            if (this.m_DoingServerCall == false)
            {
                this.m_DoingServerCall = true;
                this.ShowLoadingScreen("Contacting Server", "Adding book to your account...");

                // Uses the code, combination ids, positions and signature stored by the last
                // signature response, so this depends on one having arrived.
                JALVIBEXServerManager.RedeemCode(this.m_CodeEntered, this.m_WordCombinationRequest1.m_ID, this.m_WordCombinationRequest1.m_Position, this.m_WordCombinationRequest2.m_ID, this.m_WordCombinationRequest2.m_Position, word1, word2, this.m_Signature, this.OnMultiWordResponse);
            }
        }
        else
        {
            ShowWordEntryErrorLabel("Please enter the two words above.");
        }
    }

    private void OnMultiWordResponse(bool a_Success, ServerResponse a_Response)
    {
        this.m_DoingServerCall = false;

        // A signature here means the server asked for two new words. The new pair replaces the old
        // one and the word screen is set up again; since m_Initialized is already true, an error
        // label shown earlier is not reset by that setup.
        if (a_Response.m_ResponseDict != null && a_Response.m_ResponseDict.ContainsKey("signature") == true)
        {
            try
            {
                this.m_Signature = a_Response.m_ResponseDict["signature"] as string;

                Dictionary<string, object>[] combinations = a_Response.m_ResponseDict["combinations"] as Dictionary<string, object>[];

                this.m_WordCombinationRequest1 = new WordCombinationRequest(combinations[0]);
                this.m_WordCombinationRequest2 = new WordCombinationRequest(combinations[1]);

                this.SetupWordEntryScreen();
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception [" + e + "] trying to parse dict response!");
                ShowMultiWordEntryScreen();
                ShowWordEntryErrorLabel("An exception occured. Please try again later.");
            }
        }

        else if (a_Response.m_ResponseDict != null && a_Response.m_ResponseDict.ContainsKey("granted_giveaways") == true)
        {
            this.SetupSuccessScreen(a_Response.m_ResponseDict);
            // The book number for the measurement call comes from searching the lowercased message
            // for "book 1" through "book 9". The highest number found wins, so "Book 3 added"
            // gives 3; with no match, or on any exception, it stays 0.
            int book = 0;
            try
            {
                string message = (string)a_Response.m_ResponseDict["message"];
                message = message.ToLower();
                for (int i = 1; i <= 9; ++i)
                {
                    if (message.Contains("book " + i) == true)
                    {
                        book = i;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Within this panel, BookUnlocked runs only on the word-entry success path; a success
            // from the code alone skips it.
            CorePersistent.Instance.BookUnlocked();
            AppMeasurementBinding.SpiritAnimals_Mobile_BookCodeSuccess(book, this.m_CodeEntered);
        }
        else
        {
            if (a_Response != null && string.IsNullOrEmpty(a_Response.m_Error) == false)
            {
                ShowWordEntryErrorLabel(a_Response.m_Error);
            }
            else if (a_Response == null || string.IsNullOrEmpty(a_Response.m_Status) == true)
            {
                ShowWordEntryErrorLabel("An unknown error occured. Please try again later.");
            }
            else
            {
                ShowWordEntryErrorLabel("An error occured [" + a_Response.m_Status + "]. Please try again later.");
            }

            ShowMultiWordEntryScreen();
        }
    }
    #endregion

    #region SuccessScreen

    private void SuccessPlayPressed()
    {
        // Without a main menu manager instance, the panel just closes.
        if (MainMenuManager.Instance != null)
        {
            MainMenuManager.Instance.PlayPressed();
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
    #endregion

    #region CodeEntryReward
    private void SetupWordEntryScreen()
    {
        // The labels show each chapter and its 1-based word number, and both inputs are cleared
        // for the new pair.
        this.m_Word1Label.text = this.m_WordCombinationRequest1.DisplayString;
        this.m_Word2Label.text = this.m_WordCombinationRequest2.DisplayString;

        this.m_Word1Input.ClearInput();
        this.m_Word2Input.ClearInput();

        if (this.m_Initialized == false)
        {
            this.HideWordEntryErrorLabel();
            this.m_Initialized = true;
        }

        this.ShowMultiWordEntryScreen();
    }

    private void SetupSuccessScreen(Dictionary<string, object> a_ResponseDict)
    {
        this.ShowSucessScreen();

        // Iterate giveaways and display them
        CorePersistent.Instance.CheckDigitizationStatus();

        string message = (string)a_ResponseDict["message"];

        // Colour "Congratulations!" green
        if (!message.Contains("]Congratulations!["))
        {
            // Wraps the word in the NGUI colour tag unless the text already has it inside a tag,
            // which the "]Congratulations![" check detects. For example, "Congratulations! You
            // got..." becomes "[BCF5A9]Congratulations![-] You got...".
            message = message.Replace("Congratulations!", "[BCF5A9]Congratulations![-]");
        }

        this.m_RewardHeadingLabel.text = message;

        Dictionary<string, object>[] codeEntryRewardsDict = a_ResponseDict["granted_giveaways"] as Dictionary<string, object>[];
        this.m_CodeEntryRewards = new List<CodeEntryReward>();
        for (int i = 0; i < codeEntryRewardsDict.Length; ++i)
        {
            this.m_CodeEntryRewards.Add(new CodeEntryReward(codeEntryRewardsDict[i]));
        }

        // Each reward slot gets the reward at its index, or null when there are fewer rewards than
        // slots. Null slots are skipped, and rewards beyond the slot count are not shown.
        for (int i = 0; i < this.m_CodeEntryRewardGUIs.Length; ++i)
        {
            if (this.m_CodeEntryRewardGUIs[i] == null)
            {
                continue;
            }

            if (i < this.m_CodeEntryRewards.Count)
            {
                this.m_CodeEntryRewardGUIs[i].Initialise(this.m_CodeEntryRewards[i]);
            }
            else
            {
                this.m_CodeEntryRewardGUIs[i].Initialise(null);
            }
        }
    }
    #endregion
}
