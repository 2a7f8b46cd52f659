/*
 * Describes a 2D image asset by its tag, project path and asset-bundle tag. It writes those three
 * strings into a dictionary and reads them back, on top of DatabaseBaseObject's own entries, and
 * loads the texture on demand. Asset2DTexture passes the private AssetPathToLoad to
 * bfsResources.Load; that property trims the project path to a Resources-relative name with no
 * extension. The trimmed path is worked out on first read and kept in m_AssetPathToLoad. Nothing
 * in this class resets it, so once it has been computed, later path changes through Set2DAssetPath
 * or LoadFromDictionary do not alter it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// path is relative to the Resources directory - so be sure to specify it when that is the case

[System.Serializable]
public class Database2DAsset : DatabaseBaseObject
{
	/// <summary>
	/// Cached load path; null means it has not been worked out yet. The copy constructor leaves it
	/// null, so a copy derives its own.
	/// </summary>
	private string m_AssetPathToLoad;
	private string m_2DAssetTag = string.Empty;
	private string m_2DAssetPath = string.Empty;
	private string m_BelongsToAssetBundleTag = string.Empty;
	
#region Setup
	public Database2DAsset() : base() 
	{
		
	}
	public Database2DAsset(Database2DAsset other) : base(other) 
	{
		this.m_2DAssetTag = other.m_2DAssetTag;
		this.m_2DAssetPath = other.m_2DAssetPath;
		this.m_BelongsToAssetBundleTag = other.m_BelongsToAssetBundleTag;
	}
	/// <summary>
	/// Loads on every read. The as cast gives null when the loaded object is not a Texture2D.
	/// </summary>
	public Texture2D Asset2DTexture { get { return bfsResources.Load(AssetPathToLoad, typeof (Texture2D)) as Texture2D; } }
	public string NiceAssetName
	{
		get
		{
			if (m_2DAssetPath != null)
			{
				// Returns the text after the last '/': "Assets/Resources/Icons/sword.png" gives
				// "sword.png". A path with no '/' comes back whole, and an empty path gives an
				// empty string.
				System.String[] pathSplits = m_2DAssetPath.Split(new char[] {'/'});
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
		return "2D Asset - {Tag = " + m_2DAssetTag + ", Path = " + m_2DAssetPath + ", Asset Bundle Tag = " + m_BelongsToAssetBundleTag + "}";
	}
	
	private string AssetPathToLoad
	{
		get
		{
			if (m_AssetPathToLoad == null)
			{				
				// Strip out the path bit before the standard reference to the Resources folder 
				// as the Resources.Load command doesn't need/want it
				m_AssetPathToLoad = m_2DAssetPath.Replace("Assets/Resources/", string.Empty);
				m_AssetPathToLoad = m_AssetPathToLoad.Replace("Assets/ResourcesNotUsedInBuild/", string.Empty);
				
				// Also remove the file extension - again Resources doesn't want that either
				string[] splitter = m_AssetPathToLoad.Split(new char[] {'.'});
				
				// Rebuilds the path from every dot-separated piece except the last, rejoining them
				// with dots. "Assets/Resources/Icons/sword.png" becomes "Icons/sword.png" and then
				// "Icons/sword", while "a.b.png" keeps "a.b". A path with no dot leaves an empty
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
		// These keys must match the ones read back in LoadFromDictionary.
		retVal["asset2DTag"] = m_2DAssetTag;
		retVal["asset2DPath"] = m_2DAssetPath;
		retVal["assetBundleTag"] = m_BelongsToAssetBundleTag;
		return retVal;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		// Fields read before an exception keep their new values, the rest keep their old ones, and
		// the error is only logged.
		try
		{
			base.LoadFromDictionary(jsonDict, mainThread);
			m_2DAssetTag = GetValueFromDict<string>(jsonDict, "asset2DTag", string.Empty);		
			m_2DAssetPath = GetValueFromDict<string>(jsonDict, "asset2DPath", string.Empty);		
			m_BelongsToAssetBundleTag = GetValueFromDict<string>(jsonDict, "assetBundleTag", string.Empty);		
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e.ToString());
		}
	}
#endregion
#region Getters and Setters
	public string Get2DAssetTag()
	{
		return m_2DAssetTag;
	}
	public string Get2DAssetPath()
	{
		return m_2DAssetPath;
	}
	public string GetBelongsToAssetBundleTag()
	{
		return m_BelongsToAssetBundleTag;
	}
	public void Set2DAssetTag(string a_Tag)
	{
		m_2DAssetTag = a_Tag;
	}
	public void Set2DAssetPath(string a_Path)
	{
		m_2DAssetPath = a_Path;
	}
	public void SetBelongsToAssetBundleTag(string a_AssetBundleTag)
	{
		m_BelongsToAssetBundleTag = a_AssetBundleTag;
	}
#endregion
#region Comparators
	public override int CompareTo (object a_Other)
	{
		Database2DAsset other = a_Other as Database2DAsset;
		if(other == null)
		{
			return 1;
		}
		
		// Any other type, and null, got 1 above. Otherwise this orders by tag using a
		// culture-sensitive string comparison.
		return string.Compare (m_2DAssetTag, other.m_2DAssetTag);
	}
#endregion
}
