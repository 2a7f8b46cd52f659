using UnityEngine;
using JsonFx.Json;

[System.Serializable]
public class DatabaseUpdateAssetBundleInfo
{
    public int m_AssetBundleVersion;
    public string m_AssetBundleTag = string.Empty;
    public string m_AssetBundleURL = string.Empty;

    [JsonIgnore]
    public bool IsResourcesAssetBundle 
    { 
        get 
        { 
            // Matching is case-insensitive, so "https" also counts as remote, and an empty URL
            // counts as a resources bundle.
            return !m_AssetBundleURL.ToLower().Contains("http") && !m_AssetBundleURL.ToLower().Contains("file://"); 
        } 
    }
}
