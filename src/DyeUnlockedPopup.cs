/*
 * Shows a popup at scene start when saved tutorial data flags a newly unlocked dye, filling its
 * labels and icon from the database entry named by the stored dye tag. If the flag is unset, or
 * the tag matches no database entry, Close hides the popup, turns NPC outlines back on and saves
 * tutorial screens to the server.
 */
using UnityEngine;

public class DyeUnlockedPopup : MonoBehaviour
{
    public GameObject m_PopupParent;

	public UILabel m_WindowTitle;
	public UILabel m_WindowDesc;

    public UILabel m_DyeTitle;
    public UILabel m_DyeDescription;

    public UITexture m_Icon;
    public UIWidget m_IconBackground;

    // Use this for initialization
    void Start()
    {
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_NewDyeUnlocked)
        {
            m_PopupParent.SetActive(true);

            m_WindowTitle.text = "New Dye Unlocked!";

            m_WindowDesc.text = "You have just unlocked a new armor dye! Head over to the merchant shop to change the color of your armor.";

            string dyeTag = PersistentPlayerData.m_PlayerData.m_TutorialData.m_NewDyeTag;

            DatabaseItem database = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem ( dyeTag );

			if ( database != null )
			{
				// The entry is populated from the database before its 2D asset and singular name
				// are read.
				database.FullyPopulateData ( DatabaseManagerSpiritAnimals.m_DatabaseData );

				m_Icon.mainTexture = database.Get2DAsset().Asset2DTexture;

				m_DyeTitle.text = m_WindowTitle.text;
				m_DyeDescription.text = database.GetSingularName ();

                // NPC outlines stay off while the popup is up. Close is what turns them back on.
                NPCOutline.m_EnableNPCOutlines = false;

                // Clearing the flag and tag means this unlock only produces the popup once.
                PersistentPlayerData.m_PlayerData.m_TutorialData.m_NewDyeUnlocked = false;
                PersistentPlayerData.m_PlayerData.m_TutorialData.m_NewDyeTag = string.Empty;
			}
			else
			{
				Close();
			}
        }
        else
        {
            Close();
        }
    }

    void Close ()
    {
        m_PopupParent.SetActive ( false );

        NPCOutline.m_EnableNPCOutlines = true;

        PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer ( false );
    }
}
