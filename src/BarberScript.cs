/*
 * Runs the barber screen, where the player previews and buys hairstyle and hair colour changes
 * paid in greenheart tokens. OnEnable records the current appearance as the baseline and finds its
 * position in the path arrays. The next and previous buttons step those indices, write the chosen
 * path straight into the persistent player appearance, refresh the paper doll and recompute the
 * price against the baseline. Buying deducts tokens, logs an analytics tag, saves, may upload a
 * screenshot and closes the screen; cancelling writes the baseline back. On each change the barber
 * camera is switched off, and DelayedShowPlayer switches it on again one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class BarberScript : MonoBehaviour
{
    public ScreenshotTaker m_ScreenshotTaker;
    public GameObject m_MerchantParent;
    public GameObject m_PlayerPetParent;
    public Camera m_BarberCamera;
    public PaperDollMaker m_PaperDollRef;
    public UILabel m_CostLabel;

    /// <summary>
    /// Prices in tokens. RecalculateCost charges each one at most once against the baseline, so
    /// stepping back to the original style removes its charge.
    /// </summary>
    public const int HAIRSTYLE_COST = 2;
    public const int HAIRCOLOUR_COST = 1;

    /// <summary>
    /// Appearance captured in OnEnable. The live values are edited in place while previewing, so
    /// these fields are the only record used for pricing, tagging and cancelling.
    /// </summary>
    protected string m_OriginalHairStyle;
    protected string m_OriginalHairColour;

    public string[] m_MaleHairStylePaths;
    public string[] m_FemaleHairStylePaths;
    public string[] m_HairColourPaths;
    /// <summary>
    /// Index into the hairstyle array for the player's gender. It keeps its earlier value if
    /// OnEnable finds no matching path.
    /// </summary>
    protected int m_CurrentStyleIndex;
    protected int m_CurrentColourIndex;

    /// <summary>
    /// Price of the pending changes, mirrored in m_CostLabel. BuyHairChanges deducts it and then
    /// resets it to zero.
    /// </summary>
    protected int m_TotalCost;

    public AudioClip m_BuySound;

    public GameObject m_NotEnoughTokensPopup;

    public GameObject m_PlayerParent;
    public GameObject m_PetParent;

    void TakeScreenshot()
    {
        //If we just started playing here, don't take screenshot...
        if (Time.timeSinceLevelLoad > 2.0f) //Need to wait a delay for the environment to render
        {
            UploadScreenShot();
        }
    }

    /// <summary>
    /// Writes the screenshot to the persistent data folder. Registered accounts send the bytes to
    /// the server with RetryCount set to 3; guest accounts pass them to the local save manager.
    /// Each path reports back through its own UploadAvatarImageResponse overload.
    /// </summary>
    void UploadScreenShot()
    {
        if (m_ScreenshotTaker != null)
        {
            byte[] bytes = m_ScreenshotTaker.SaveScreenshot(Application.persistentDataPath + "/ScreenshotArmory.png");

            //Save a local screenshot for all characters, even registered characters.
            //If this is a guest account, save a copy of the image locally (so they can retrieve it after they think they will have lost it)
            if (!CorePersistent.Instance.IsGuestAccount)
            {
                ServerRequest request = JALVIBEXServerManager.UploadAvatarImage(bytes, PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId, UploadAvatarImageResponse);
                request.RetryCount = 3;
            }
            else
            {
                JALVIBEXLocalSaveManager.UploadAvatarImage(bytes, PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId, UploadAvatarImageResponse);
            }
        }
    }

    /// <summary>
    /// Callback for the server upload. It only logs the outcome.
    /// </summary>
    void UploadAvatarImageResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            Debug.Log("Image upload succeeded!");
        }
        else
        {
            Debug.LogError("Image upload failed. Error: " + a_Response.m_Error);
        }
    }

    /// <summary>
    /// Overload for the local save manager, whose callback carries no response, so the error text
    /// is fixed.
    /// </summary>
    void UploadAvatarImageResponse(bool a_Success)
    {
        if (a_Success)
        {
            Debug.Log("Image upload succeeded!");
        }
        else
        {
            Debug.LogError("Image upload failed. Error: " + "Unknown");
        }
    }
 
    /// <summary>
    /// The baseline must be captured before RecalculateCost runs. Because the live and original
    /// values are equal at that point, the price starts at zero.
    /// </summary>
    void OnEnable()
    {
        m_PlayerPetParent.gameObject.SetActive(true);
        StartCoroutine(DelayedShowPlayer());

        m_OriginalHairStyle = PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairstyle;
        m_OriginalHairColour = PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairColour;

        RecalculateCost();

        // Searches only the list for the player's gender. If no entry equals the current path,
        // m_CurrentStyleIndex keeps its earlier value.
        if (PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerIsMale == true)
        {
            for (int i = 0; i < m_MaleHairStylePaths.Length; i++)
            {
                if (m_MaleHairStylePaths[i] == m_OriginalHairStyle)
                {
                    m_CurrentStyleIndex = i;
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < m_FemaleHairStylePaths.Length; i++)
            {
                if (m_FemaleHairStylePaths[i] == m_OriginalHairStyle)
                {
                    m_CurrentStyleIndex = i;
                    break;
                }
            }
        }

        for (int i = 0; i < m_HairColourPaths.Length; i++)
        {
            if (m_HairColourPaths[i] == m_OriginalHairColour)
            {
                m_CurrentColourIndex = i;
                break;
            }
        }
        MakePlayerPetFaceCamera();

        QuickNavDialogueManager.instance.PlayBarberArriveVO();
    }

    public void ChangeHairStyle() // Button Function
    {
        // Wraps forward. With 5 styles, index 4 becomes (4 + 1) % 5 = 0.
        m_CurrentStyleIndex = (m_CurrentStyleIndex + 1) % m_MaleHairStylePaths.Length;
        UpdateHairStyle();
    }

    public void PrevHairStyle() // Button Function
    {
        // The C# remainder keeps the sign, so from index 0 this gives -1 % 5 = -1. The check below
        // turns that into the last index, 4.
        m_CurrentStyleIndex = (m_CurrentStyleIndex - 1) % m_MaleHairStylePaths.Length;
        if (m_CurrentStyleIndex < 0)
        {
            m_CurrentStyleIndex = m_MaleHairStylePaths.Length - 1;
        }

        UpdateHairStyle();
    }

    /// <summary>
    /// Applies the selected path to the persistent appearance immediately, so the preview, the
    /// price and any later save all read the same value.
    /// </summary>
    protected void UpdateHairStyle()
    {
        if (PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerIsMale)
            PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairstyle = m_MaleHairStylePaths[m_CurrentStyleIndex];
        else
            PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairstyle = m_FemaleHairStylePaths[m_CurrentStyleIndex];

        StartCoroutine(m_PaperDollRef.DoRefresh());

        // Hidden here, then shown again one frame later by DelayedShowPlayer, after the paper doll
        // refresh has started.
        m_BarberCamera.gameObject.SetActive(false);

        RecalculateCost();

        StartCoroutine(DelayedShowPlayer());
    }

    public void ChangeHairColour() // Button Function
    {
        m_CurrentColourIndex = (m_CurrentColourIndex + 1) % m_HairColourPaths.Length;
        UpdateHairColour();
    }

    public void PrevHairColour() // Button Function
    {
        m_CurrentColourIndex = (m_CurrentColourIndex - 1) % m_HairColourPaths.Length;
        if (m_CurrentColourIndex < 0)
        {
            m_CurrentColourIndex = m_HairColourPaths.Length - 1;
        }

        UpdateHairColour();
    }

    protected void UpdateHairColour()
    {
        PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairColour = m_HairColourPaths[m_CurrentColourIndex];

        StartCoroutine(m_PaperDollRef.DoRefresh());

        m_BarberCamera.gameObject.SetActive(false);

        RecalculateCost();

        StartCoroutine(DelayedShowPlayer());
    }

    /// <summary>
    /// Waits one frame before re-enabling the barber camera and restarting the idle animation.
    /// </summary>
    IEnumerator DelayedShowPlayer()
    {
        yield return null;
        m_BarberCamera.gameObject.SetActive(true);
        PlayPaperDollIdle();
    }

    /// <summary>
    /// Example: the style and the colour both differ from the baseline, giving 2 + 1 = 3. If the
    /// new hairstyle path contains the character '9', the colour charge is skipped and the total is
    /// 2.
    /// </summary>
    protected void RecalculateCost()
    {
        m_TotalCost = 0;
        if (PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairstyle != m_OriginalHairStyle)
        {
            m_TotalCost += HAIRSTYLE_COST;
        }
        if (PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairColour != m_OriginalHairColour)
        {
            if (PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairstyle.Contains("9") == false)
                m_TotalCost += HAIRCOLOUR_COST;
        }

        m_CostLabel.text = m_TotalCost.ToString();
    }

    /// <summary>
    /// Builds the analytics item name from what changed. For example, a new style path "a/b/Short"
    /// gives "Barber-Hairstyle(Short)"; a path that does not split into exactly three parts is used
    /// whole. The colour part follows the same '9' waiver as the price.
    /// </summary>
    protected string GetTaggingItemTag()
    {
        string retVal = "Barber";
        if (PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairstyle != m_OriginalHairStyle)
        {
            string[] tokens = PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairstyle.Split('/');

            if (tokens.Length == 3)
            {
                retVal += "-Hairstyle(" + tokens[2] + ")";
            }
            else
            {
                retVal += "-Hairstyle(" + PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairstyle + ")";
            }
        }
        if (PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairColour != m_OriginalHairColour)
        {
            if (PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairstyle.Contains("9") == false)
            {
                string[] tokens = PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairColour.Split('/');

                if (tokens.Length == 3)
                {
                    retVal += "-Color(" + tokens[2] + ")";
                }
                else
                {
                    retVal += "-Color(" + PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairColour + ")";
                }
            }
        }

        return retVal;
    }

    private void PlayPaperDollIdle()
    {
        m_PaperDollRef.PlayAnim("Idle", "idle");
    }

    /// <summary>
    /// Succeeds whenever the player holds at least the cost in tokens, including a cost of zero.
    /// Confirming with no changes therefore still saves and closes the screen.
    /// </summary>
    public void BuyHairChanges() //Button Function
    {
        if (m_TotalCost <= PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens())
        {
            // Captures the appearance before the screen's objects are switched off below.
            TakeScreenshot();

            if (m_TotalCost != 0)
            {
                NGUITools.PlaySound(m_BuySound);
                QuickNavDialogueManager.instance.PlayBarberBuyVO();
            }

            // Adding the negated cost deducts the tokens.
            PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGreenheartTokens(-m_TotalCost, true);

            // The tag must be built before m_TotalCost is reset, while the live values still
            // differ from the originals.
            AppMeasurementBinding.SpiritAnimals_Merchant_ItemPurchased(GetTaggingItemTag(), 0, m_TotalCost);
            m_TotalCost = 0;

            m_BarberCamera.gameObject.SetActive(false);

            m_PlayerPetParent.gameObject.SetActive(false);
            m_MerchantParent.gameObject.SetActive(true);

            m_PaperDollRef.m_PlayerCamera.gameObject.SetActive(false);

            gameObject.SetActive(false);

            // Persists the new appearance, which was already written into the player data during
            // the preview.
            PersistentPlayerData.m_PlayerData.SaveToFile();
            
            if (Helper.InCourtyardScene())
            {
                PlayerCombatant.m_Instance.m_MultiplayerController.RespawnPlayer();
            }
        }
        else
        {
            // Points the popup's button back at this object, so closing the popup calls
            // PopupDisabled, which re-enables the barber camera.
            m_BarberCamera.gameObject.SetActive(false);
            m_NotEnoughTokensPopup.SetActive(true);
            UIButtonMessage button = m_NotEnoughTokensPopup.GetComponentInChildren<UIButtonMessage>();
            button.target = gameObject;
            button.functionName = "PopupDisabled";
        }
    }

    /// <summary>
    /// Restores only the baseline values; the paper doll is not refreshed here.
    /// </summary>
    public void CancelHairChanges() //Button Function
    {
        PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairstyle = m_OriginalHairStyle;
        PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerHairColour = m_OriginalHairColour;

        m_BarberCamera.gameObject.SetActive(false);

        m_PlayerPetParent.gameObject.SetActive(false);
        m_MerchantParent.gameObject.SetActive(true);

        m_PaperDollRef.m_PlayerCamera.gameObject.SetActive(false);

        gameObject.SetActive(false);
    }

    private void PopupDisabled()
    {
        m_BarberCamera.gameObject.SetActive(true);
        m_NotEnoughTokensPopup.SetActive(false);
    }

    /// <summary>
    /// Turns the player and the pet toward the barber camera, then keeps only the yaw so neither
    /// tilts. Before flattening, the pet is turned a further 25 degrees about the up axis.
    /// </summary>
    private void MakePlayerPetFaceCamera()
    {
        m_PlayerParent.transform.LookAt(m_BarberCamera.transform);
        m_PlayerParent.transform.localEulerAngles = new Vector3(0, m_PlayerParent.transform.localRotation.eulerAngles.y, 0);

        m_PetParent.transform.LookAt(m_BarberCamera.transform);
        m_PetParent.transform.Rotate(Vector3.up, -25f);
        m_PetParent.transform.localEulerAngles = new Vector3(0, m_PetParent.transform.localRotation.eulerAngles.y, 0);
    }
}
