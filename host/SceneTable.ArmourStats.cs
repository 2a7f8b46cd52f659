// Scene-table data: an armour panel of the item tooltip (ArmourGUIStats).
using System.Linq;

public static partial class SceneTable
{
	// An armour panel: the item's name, icon and figures under the parent it hides when nothing is worn
	// in the slot compared, and beside that parent the label it shows then.
	static SceneObject[] ArmourStats(string a)
	{
		string valid = a + "/Valid", none = a + "/NoneEquipped";
		var fields = new[] { ("m_NameLabel", "UILabel"), ("m_Icon", "UITexture"), ("m_IconColour", "UITexture"), ("m_RarityText", "UILabel"),
			("m_LevelText", "UILabel"), ("m_Cost", "UILabel"), ("m_ItemType", "UILabel"), ("m_Armour", "UILabel"), ("m_SpeedModifier", "UILabel"),
			("m_Slot", "UILabel"), ("m_Bonuses", "UILabel"), ("m_CoinSprite", "UISprite"), ("m_ComparisonIcon", "UISprite"), ("m_WeightIcon", "UISprite"),
			("m_BuffIcon", "UISprite"), ("m_PerkIcon", "UISprite") };
		return new[]
		{
			O(a, "ArmourGUIStats").S(fields.Select(f => "ArmourGUIStats." + f.Item1 + "=@" + valid + "/" + f.Item1)
				.Concat(new[] { "ArmourGUIStats.m_ValidParent=@" + valid, "ArmourGUIStats.m_NoneEquippedLabel=@" + none }).ToArray()),
			O(valid), O(none, "UILabel").S("UILabel.text=None equipped"),
		}.Concat(fields.Select(f => O(valid + "/" + f.Item1, f.Item2))).ToArray();
	}
}
