/*
 * Describes a 3D model asset by its tag, project path and asset-bundle tag. It saves and loads
 * those strings through a dictionary on top of DatabaseBaseObject's entries, and loads the
 * GameObject on demand. Asset3DGameObject hands the private AssetPathToLoad to bfsResources.Load;
 * that property strips the Resources folder prefix and the extension from the project path. The
 * result is cached in m_AssetPathToLoad, and both Set3DAssetPath and LoadFromDictionary set it
 * back to null so the next read rebuilds it from the current path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// path is relative to the Resources directory - so be sure to specify it when that is the case

[System.Serializable]
public class Database3DAsset : DatabaseBaseObject
{
	/// <summary>
	/// Null until first read. The copy constructor leaves it null, so each copy derives its own.
	/// </summary>
	private string m_AssetPathToLoad;
	private string m_3DAssetTag = string.Empty;
	private string m_3DAssetPath = string.Empty;
	private string m_BelongsToAssetBundleTag = string.Empty;
	
#region Setup
	public Database3DAsset() : base() 
	{
		
	}
	public Database3DAsset(Database3DAsset other) : base(other) 
	{
		this.m_3DAssetTag = other.m_3DAssetTag;
		this.m_3DAssetPath = other.m_3DAssetPath;
		this.m_BelongsToAssetBundleTag = other.m_BelongsToAssetBundleTag;
	}
	/// <summary>
	/// Loads on every read. The as cast yields null if the loaded object is not a GameObject.
	/// </summary>
	public GameObject Asset3DGameObject { get { return bfsResources.Load(AssetPathToLoad, typeof (GameObject)) as GameObject; } }
	public string NiceAssetName
	{
		get
		{
			if (m_3DAssetPath != null)
			{
				// Gives the text after the last '/', so "Assets/Resources/Props/crate.fbx" yields
				// "crate.fbx". An empty path yields an empty string.
				System.String[] pathSplits = m_3DAssetPath.Split(new char[] {'/'});
				if (pathSplits != null && pathSplits.Length > 0)
				{
					return pathSplits[pathSplits.Length - 1];
				}
			}
			return string.Empty;
		}
	}
	
	public override string ToString()
	{
		return "3D Asset - {Tag = " + m_3DAssetTag + ", Path = " + m_3DAssetPath + ", Asset Bundle Tag = " + m_BelongsToAssetBundleTag + "}";
	}
	
	/// <summary>
	/// Worked out once and then cached; the cache is cleared whenever the asset path changes.
	/// </summary>
	private string AssetPathToLoad
	{
		get
		{
			if (m_AssetPathToLoad == null)
			{				
				// Strip out the path bit before the standard reference to the Resources folder 
				// as the Resources.Load command doesn't need/want it
				m_AssetPathToLoad = m_3DAssetPath.Replace("Assets/Resources/", string.Empty);
				m_AssetPathToLoad = m_AssetPathToLoad.Replace("Assets/ResourcesNotUsedInBuild/", string.Empty);
				
				// Also remove the file extension - again Resources doesn't want that either
				string[] splitter = m_AssetPathToLoad.Split(new char[] {'.'});
				
				// Joins every dot-separated piece but the last: "Props/crate.fbx" becomes
				// "Props/crate", and "a.b.fbx" keeps "a.b". A path with no dot produces an empty
				// string.
				m_AssetPathToLoad = string.Empty;
				for(int i = 0; i < splitter.Length-1; ++i)
				{
					m_AssetPathToLoad += splitter[i];
					if(i < splitter.Length-2)
					{
						m_AssetPathToLoad +=  ".";	
					}
				}
			}
			return m_AssetPathToLoad;
		}
	}
#endregion

#region Save and Load

	public override Dictionary<string, object> SaveToDictionary()
	{				
		Dictionary<string, object> retVal = base.SaveToDictionary();
		// LoadFromDictionary reads these same keys, so a rename has to be made in both places.
		retVal["asset3DTag"] = m_3DAssetTag;
		retVal["asset3DPath"] = m_3DAssetPath;
		retVal["assetBundleTag"] = m_BelongsToAssetBundleTag;
		return retVal;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		try
		{
			base.LoadFromDictionary(jsonDict, mainThread);
			// Cleared before the new path is read so the next AssetPathToLoad read uses it. If
			// base.LoadFromDictionary throws, the catch runs first and the old cache stays.
			m_AssetPathToLoad = null;
			m_3DAssetTag = GetValueFromDict<string>(jsonDict, "asset3DTag", string.Empty);		
			m_3DAssetPath = GetValueFromDict<string>(jsonDict, "asset3DPath", string.Empty);		
			m_BelongsToAssetBundleTag = GetValueFromDict<string>(jsonDict, "assetBundleTag", string.Empty);		
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e.ToString());
		}
	}
#endregion
#region Getters and Setters
	public string Get3DAssetTag()
	{
		return m_3DAssetTag;
	}
	public string Get3DAssetPath()
	{
		return m_3DAssetPath;
	}
	public string GetBelongsToAssetBundleTag()
	{
		return m_BelongsToAssetBundleTag;
	}
	public void Set3DAssetTag(string a_Tag)
	{
		m_3DAssetTag = a_Tag;
	}
	public void Set3DAssetPath(string a_Path)
	{
		m_3DAssetPath = a_Path;
		// Dropping the cache makes AssetPathToLoad rebuild from this path on its next read.
		m_AssetPathToLoad = null;
	}
	public void SetBelongsToAssetBundleTag(string a_AssetBundleTag)
	{
		m_BelongsToAssetBundleTag = a_AssetBundleTag;
	}
#endregion
#region Comparators
	public override int CompareTo (object a_Other)
	{
		Database3DAsset other = a_Other as Database3DAsset;
		if(other == null)
		{
			return 1;
		}
		
		// Other types and null got 1 above. Otherwise this is a culture-sensitive comparison of
		// tags.
		return string.Compare (m_3DAssetTag, other.m_3DAssetTag);
	}
#endregion
}
