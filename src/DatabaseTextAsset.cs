/*
 * Holds one text file entry: a tag, the project path to the file and the tag of the asset bundle
 * it belongs with. Its fields round-trip through SaveToDictionary and LoadFromDictionary under
 * matching keys. IsSameAs compares them before deferring to the base. TextAssetTyped converts the
 * project path into a resources-relative path and loads the file.
 */
using UnityEngine;
using System;
using SimpleJSON;
using System.Collections.Generic;

[System.Serializable]
public class DatabaseTextAsset : DatabaseBaseObject 
{
	/// <summary>
	/// Unlike the bundle tag, this field and the path start as null until they are set or loaded.
	/// </summary>
	private string m_Tag;
	
	// The project path to the text file
	private string m_TextAssetPath;

	// The Database Tag of the Asset Bundle this asset belongs with
	private string m_BelongsToAssetBundleTag = string.Empty;
	
	public DatabaseTextAsset()
	{
		
	}
	
	public DatabaseTextAsset( DatabaseTextAsset other ) : base( other )
	{
		m_Tag = other.m_Tag;
		m_TextAssetPath = other.m_TextAssetPath;
		m_BelongsToAssetBundleTag = other.m_BelongsToAssetBundleTag;
	}

	public override bool IsSameAs( DatabaseBaseObject baseOther )
	{
		DatabaseTextAsset other = baseOther as DatabaseTextAsset;
		if ( other == null )
		{
			return false;
		}
		
		// Fields are checked in order and the first mismatch returns false; the base check runs
		// only when all three match.
		if ( m_Tag != other.m_Tag )
		{
			return false;
		}
		
		if ( m_TextAssetPath != other.m_TextAssetPath )
		{
			return false;
		}

		if ( m_BelongsToAssetBundleTag != other.m_BelongsToAssetBundleTag )
		{
			return false;
		}
		return base.IsSameAs( baseOther );
	}
	
	public override string ToString()
	{
		return "Item - {Tag = " + m_Tag + ", Name = " + m_TextAssetPath + "}";
	}

	// Getters
	
	public TextAsset TextAssetTyped
	{
		get
		{
			// Needs a non-null path. Removes the project folder prefixes and the last extension;
			// for example, "Assets/Resources/Text/intro.en.txt" becomes "Text/intro.en". A path
			// with no dot becomes an empty string.
			string path = m_TextAssetPath.Replace( "Assets/Resources/", string.Empty );
			path = path.Replace( "Assets/ResourcesNotUsedInBuild/", string.Empty );
			string[] parts = path.Split( '.' );
			path = string.Empty;
			for ( int i = 0; i < parts.Length - 1; ++i )
			{
				path += parts[ i ];
				if ( i < parts.Length - 2 )
				{
					path += ".";
				}
			}
            return bfsResources.Load(path, typeof(TextAsset)) as TextAsset;
		}
	}
	
	public string NiceAssetName
	{
		get
		{
			// Guards against the null path a fresh instance has. Otherwise it returns the segment
			// after the last slash, so "Text/intro.txt" gives "intro.txt".
			if ( m_TextAssetPath != null )
			{
				string[] parts = m_TextAssetPath.Split( '/' );
				if ( parts != null && parts.Length > 0 )
				{
					return parts[ parts.Length - 1 ];
				}
			}
			return string.Empty;
		}
	}
	
	public string GetTextAssetPath()
	{
		return m_TextAssetPath;
	}
	
	public string GetTag()
	{
		return m_Tag;
	}
	
	public string GetBelongsToAssetBundleTag()
	{
		return m_BelongsToAssetBundleTag;
	}

	
	// Setters

	public void SetTextAssetPath( string a_TextAssetPath )
	{
		m_TextAssetPath = a_TextAssetPath;
	}

	public void SetTag( string a_Tag )
	{
		m_Tag = a_Tag;
	}

	public void SetBelongsToAssetBundleTag( string a_AssetBundleTag )
	{
		m_BelongsToAssetBundleTag = a_AssetBundleTag;
	}
	
	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary< string, object > dict = base.SaveToDictionary();
		dict[ "textTag" ] = m_Tag;
		dict[ "textPath" ] = m_TextAssetPath;
		dict[ "assetBundleTag" ] = m_BelongsToAssetBundleTag;
		return dict;
	}

	public override void LoadFromDictionary( Dictionary< string, object > jsonDict, bool mainThread )
	{
		try 
		{
			// Every read sits in one try block, so a failure keeps the earlier fields updated and
			// the later ones unchanged, then logs a warning.
			base.LoadFromDictionary( jsonDict, mainThread );
			m_Tag = GetValueFromDict<string>( jsonDict, "textTag", string.Empty, true );
			m_TextAssetPath = GetValueFromDict<string>( jsonDict, "textPath", string.Empty, true );
			m_BelongsToAssetBundleTag = GetValueFromDict<string>( jsonDict, "assetBundleTag", string.Empty, true );
		}
		catch ( Exception e )
		{
			Debug.LogWarning( "Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e );
		}
	}
	
	public override void FullyPopulateData(SpiritAnimalsDatabaseData a_Database)
	{
		base.FullyPopulateData(a_Database);
	}
}
