/*
 * Holds one sound entry of the database: its tag, project path, category, volume, looping flag and
 * the tag of the asset bundle it belongs with. SaveToDictionary and LoadFromDictionary write and
 * read the same keys on top of the base class's entries, so the two must be changed together.
 * SoundAssetAudioClip turns the stored project path into a resources-relative path and loads the
 * clip. ToSoundClip packs the fields and that clip into a SoundClip, and CompareTo orders
 * instances by sound tag.
 */
using UnityEngine;
using System;
using SimpleJSON;
using System.Collections.Generic;

public class DatabaseSoundAsset : DatabaseBaseObject 
{
    public enum SoundCategory
    {
        SFX,
        Music,
        Dialogue,
        Ambient,
        /// <summary>
        /// COUNT sits last, so its integer value, 4, equals the number of categories listed before
        /// it.
        /// </summary>
        COUNT
    }

    private string m_SoundAssetPath = string.Empty;

    // The Database Tag of the Asset Bundle this asset belongs with
    private string m_BelongsToAssetBundleTag = string.Empty;

    private string m_SoundAssetTag = string.Empty;

    private SoundCategory m_SoundCategory;

    private float m_SoundVolume = 1.0f;

    private bool m_Looping = false;

    public DatabaseSoundAsset()
    {
        
    }

    /// <summary>
    /// Copies every field after the base copy; all of them are strings or value types, so the copy
    /// shares no mutable state with the source.
    /// </summary>
    public DatabaseSoundAsset( DatabaseSoundAsset other ) : base( other )
    {
        m_SoundAssetTag = other.m_SoundAssetTag;
        m_SoundAssetPath = other.m_SoundAssetPath;
        m_SoundCategory = other.m_SoundCategory;
        m_BelongsToAssetBundleTag = other.m_BelongsToAssetBundleTag;
        m_SoundVolume = other.m_SoundVolume;
        m_Looping = other.m_Looping;
    }

    // Getters
    public AudioClip SoundAssetAudioClip
    {
        get
        {
            // Strips the project folder prefixes and the file extension to get a path relative to
            // a resources folder. For example, "Assets/Resources/Audio/hit.v2.wav" becomes
            // "Audio/hit.v2.wav" here and "Audio/hit.v2" after the loop. Replace drops every
            // occurrence of the prefix, not only a leading one.
            string path = m_SoundAssetPath.Replace( "Assets/Resources/", string.Empty );
            path = path.Replace( "Assets/ResourcesNotUsedInBuild/", string.Empty );
            string[] parts = path.Split( '.' );
            path = string.Empty;
            // Rejoins all but the last dot-separated part and restores the inner dots. A path with
            // no dot splits into a single part, so the result is an empty string.
            for ( int i = 0; i < parts.Length - 1; ++i )
            {
                path += parts[ i ];
                if ( i < parts.Length - 2 )
                {
                    path += ".";
                }
            }
            return bfsResources.Load(path, typeof(AudioClip)) as AudioClip;
        }
    }

    public string NiceAssetName
    {
        get
        {
            if ( m_SoundAssetPath != null )
            {
                // Split always returns at least one element, so this yields the text after the
                // last slash. For example, "Assets/Resources/Audio/hit.wav" gives "hit.wav", and a
                // path ending in a slash gives an empty string.
                string[] parts = m_SoundAssetPath.Split( '/' );

                if ( parts != null && parts.Length > 0 )
                {
                    return parts[ parts.Length - 1 ];
                }
            }
            return string.Empty;
        }
    }

    public override string ToString()
    {
        return "Sound Asset - {Tag = " + m_SoundAssetTag + ", Path = " + m_SoundAssetPath + ", Category = " + m_SoundCategory + ", Volume = " + m_SoundVolume + ", Asset Bundle Tag = " + m_BelongsToAssetBundleTag + ", Looping = " + m_Looping + "}";
    }

    public override Dictionary<string, object> SaveToDictionary()
    {
        Dictionary<string, object> dict = base.SaveToDictionary();
        dict[ "soundAssetTag" ] = m_SoundAssetTag;
        dict[ "soundAssetPath" ] = m_SoundAssetPath;
        dict[ "assetBundleTag" ] = m_BelongsToAssetBundleTag;
        // The category is stored as its integer value. LoadFromDictionary casts it back, and that
        // cast accepts any integer without a range check.
        dict[ "soundCategory" ] = (int)m_SoundCategory;
        dict[ "soundVolume" ] = m_SoundVolume;
        dict[ "looping" ] = m_Looping;
        return dict;
    }

    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            // All reads sit in one try block in this order. If one throws, the fields read before
            // it keep their new values, the rest keep their old ones, and the warning prints that
            // mixed state through ToString.
            base.LoadFromDictionary(jsonDict, mainThread);
            m_SoundAssetTag = GetValueFromDict<string>( jsonDict, "soundAssetTag", string.Empty, true );
            m_SoundAssetPath = GetValueFromDict<string>( jsonDict, "soundAssetPath", string.Empty, true );
            m_BelongsToAssetBundleTag = GetValueFromDict<string>( jsonDict, "assetBundleTag", string.Empty, true );
            m_SoundCategory = (SoundCategory)GetValueFromDict<int>( jsonDict, "soundCategory", 0, true );
            m_SoundVolume = GetFloatValueFromDict( jsonDict, "soundVolume", 0f, true );
            m_Looping = GetValueFromDict<bool>( jsonDict, "looping", false, true );
        }
        catch ( Exception e )
        {
			Debug.LogWarning( "Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e );
        }
    }

    //  Getters
    public string GetSoundAssetTag()
    {
        return m_SoundAssetTag;
    }

    public string GetSoundAssetPath()
    {
        return m_SoundAssetPath;
    }

    public string GetBelongsToAssetBundleTag()
    {
        return m_BelongsToAssetBundleTag;
    }

    public SoundCategory GetSoundCategory()
    {
        return m_SoundCategory;
    }

    public float GetSoundVolume()
    {
        return m_SoundVolume;
    }

    public bool GetLooping()
    {
        return m_Looping;
    }

    //  Setters
    public void SetSoundAssetTag( string a_Tag )
    {
        m_SoundAssetTag = a_Tag;
    }

    public void SetSoundAssetPath( string a_Path )
    {
        m_SoundAssetPath = a_Path;
    }

    public void SetBelongsToAssetBundleTag( string a_AssetBundleTag )
    {
        m_BelongsToAssetBundleTag = a_AssetBundleTag;
    }

    public void SetSoundCategory( SoundCategory a_Category )
    {
        m_SoundCategory = a_Category;
    }

    public void SetSoundVolume( float a_Volume )
    {
        m_SoundVolume = a_Volume;
    }

    public void SetLooping( bool a_Looping )
    {
        m_Looping = a_Looping;
    }

    public override bool IsSameAs( DatabaseBaseObject baseOther )
    {
        DatabaseSoundAsset other = baseOther as DatabaseSoundAsset;
        if ( other == null )
        {
            return false;
        }

        if ( m_SoundAssetTag != other.m_SoundAssetTag )
        {
            return false;
        }

        if ( m_SoundAssetPath != other.m_SoundAssetPath )
        {
            return false;
        }

        if ( m_BelongsToAssetBundleTag != other.m_BelongsToAssetBundleTag )
        {
            return false;
        }

        if ( m_SoundCategory != other.m_SoundCategory )
        {
            return false;
        }

        // Volumes are compared as exact floats, so values that differ only by rounding count as
        // different.
        if ( m_SoundVolume != other.m_SoundVolume )
        {
            return false;
        }

        if ( m_Looping != other.m_Looping )
        {
            return false;
        }

        return base.IsSameAs( baseOther );
    }

    public SoundClip ToSoundClip()
    {
        // The sound tag fills both the ID and the tag of the clip. Each call reads
        // SoundAssetAudioClip, which runs the path conversion and load again.
        return new SoundClip() { m_SoundID = m_SoundAssetTag, m_Category = m_SoundCategory, m_CustomVolume = m_SoundVolume, m_Loop = m_Looping, m_Tag = m_SoundAssetTag, m_Sound = SoundAssetAudioClip };
    }

    public override int CompareTo(object a_Other)
    {
        DatabaseSoundAsset other = a_Other as DatabaseSoundAsset;

        // A null or non-sound object gives 1, so this instance compares as greater. Otherwise the
        // order follows string.Compare on the sound tags.
        if ( other == null )
        {
            return 1;
        }

        return string.Compare( m_SoundAssetTag, other.m_SoundAssetTag );
    }
}
