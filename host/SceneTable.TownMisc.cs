// The scene table's town odds and ends: the daily reward's message popup
// with its text and close button, and the merchant's furniture labels (shown on its lair tab), with
// the plain texts the scene holds.
public static partial class SceneTable
{
	static SceneObject[] TownMisc()
	{
		return Scene(DailyRewardPopup("UI Root/DailyReward"), MerchantFurnitureLabels("UI Root/ShadyMerchant/Merchant"));
	}

	// The message DailyRewardQuickNav shows (at most once an install) when the daily reward is due;
	// its button closes it.
	static SceneObject[] DailyRewardPopup(string path)
	{
		string p = path + "/MessagePopup";
		return new[]
		{
			O(path).S("DailyRewardQuickNav.m_MessagePopup=@" + p),
			O(p).Off(), O(p + "/Text", "UILabel").S("UILabel.text=Your daily reward is ready! Visit your pet's lair to collect it."),
			Button(p + "/CloseButton", path, "Close"), O(p + "/CloseButton/Label", "UILabel").S("UILabel.text=Close"),
		};
	}

	// The labels the merchant's lair tab shows when its furniture runs out: all of it bought, or
	// none left for sale for now.
	static SceneObject[] MerchantFurnitureLabels(string m)
	{
		return new[]
		{
			O(m).S("MerchantScript.m_AllFurnitureBought=@" + m + "/AllFurnitureBought", "MerchantScript.m_NoMoreFurniture=@" + m + "/NoMoreFurniture"),
			O(m + "/AllFurnitureBought", "UILabel").Off().S("UILabel.text=You have bought all the furniture!"),
			O(m + "/NoMoreFurniture", "UILabel").Off().S("UILabel.text=There is no more furniture for sale right now."),
		};
	}
}
