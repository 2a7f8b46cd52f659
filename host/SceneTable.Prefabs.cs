// The prefab table: prefabs, like scenes, are engine assets that are not shipped. Each Resources path
// that the code loads and whose prefab must carry the game's components maps to its objects ("" is
// the prefab's root, "Child" or "Child/Grandchild" a part under it), in the scene table's format.
// Any other path stays a blank placeholder.
using System.Collections.Generic;
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>Resources path -> the prefab's objects.</summary>
	public static readonly Dictionary<string, SceneObject[]> Prefabs = new Dictionary<string, SceneObject[]>
	{
		// The customiser's hair styles: a mesh playing the avatar's clips (CharacterCustomiser
		// colours its renderer and keeps its animation in step with the body).
		{ "AvatarCreator/HairStyle/M_hair1_prefab", Hair() }, { "AvatarCreator/HairStyle/M_hair2_prefab", Hair() },
		{ "AvatarCreator/HairStyle/F_hair1_prefab", Hair() }, { "AvatarCreator/HairStyle/F_hair2_prefab", Hair() },
	};

	static SceneObject[] Hair()
	{
		return new[] { O("", "SkinnedMeshRenderer", "Animation").S("Animation.clips=idle") };
	}

	/// <summary>Fills the placeholder prefab at a Resources path, as the asset would hold it.</summary>
	public static void BuildPrefab(string path, GameObject prefab)
	{
		if (!Prefabs.TryGetValue(path, out SceneObject[] objects))
			return;
		var byPath = new Dictionary<string, GameObject> { { "", prefab } };
		var listed = new List<Component>();
		foreach (SceneObject o in objects)
		{
			GameObject go = PrefabPart(o.Name, byPath);
			if (o.Tag != null)
				go.tag = o.Tag;
			if (o.Layer != null)
				go.layer = LayerMask.NameToLayer(o.Layer);
			foreach (string typeName in o.Components)
				listed.Add(go.AddComponent(TypeOf(typeName)));
		}
		foreach (SceneObject o in objects)
			foreach (string setting in o.Settings)
				Set(byPath[o.Name], setting, byPath);
		foreach (Component c in listed)
			Wire(c, 2, listed);
		foreach (SceneObject o in objects)
			if (o.Inactive)
				byPath[o.Name].SetActive(false);
	}

	// A part of the prefab at a path under its root, made with its parents if new.
	static GameObject PrefabPart(string path, Dictionary<string, GameObject> byPath)
	{
		if (byPath.TryGetValue(path, out GameObject go))
			return go;
		int slash = path.LastIndexOf('/');
		go = new GameObject(path.Substring(slash + 1));
		go.transform.parent = PrefabPart(slash < 0 ? "" : path.Substring(0, slash), byPath).transform;
		byPath[path] = go;
		return go;
	}
}
