// The models of the gear a hero wears: every model that the initial database's items name (the 3D
// asset's path, as the item loads it), a weapon's for a weapon and an armour's for a piece of armour.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

public static partial class SceneTable
{
	static IEnumerable<KeyValuePair<string, SceneObject[]>> GearModels()
	{
		string split = Path.Combine(HostOptions.ProjectFolder, "Resources", "InitialDatabase", "Split");
		JsonElement.ArrayEnumerator Read(string table) =>
			JsonDocument.Parse(File.ReadAllText(Path.Combine(split, "Database_" + table + ".txt"))).RootElement.GetProperty(table).EnumerateArray();
		Dictionary<string, string> paths = Read("asset3D").ToDictionary(a => a.GetProperty("asset3DTag").GetString(),
			a => a.GetProperty("asset3DPath").GetString().Replace("Assets/Resources/", "").Replace(".prefab", ""));
		var gear = new Dictionary<string, SceneObject[]>();
		foreach (JsonElement item in Read("items"))
		{
			string model = item.GetProperty("asset3D").GetString();
			if (item.TryGetProperty("IsWeapon", out _))
				gear[paths[model]] = Weapon();
			else if (item.TryGetProperty("IsArmour", out _))
				gear[paths[model]] = Armour();
		}
		return gear;
	}
}
