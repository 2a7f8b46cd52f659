/*
 * Loads assets by path, searching registered asset bundles first and then falling back to Unity's
 * Resources folder. Both Load overloads share one static list of bundles, and the order of
 * registration sets search priority. Bundles must therefore be added before the loads that should
 * find them.
 */
using UnityEngine;
using System.Collections.Generic;

public class bfsResources {

	public class AssetBundleWrapper {
		public AssetBundle m_AssetBundle;
		public jalvibexAssetBundle m_BFSAssetBundleDetails;
	}

	private static List<AssetBundleWrapper> m_ResourceAssetBundles = new List<AssetBundleWrapper>();
	
	public static void AddResourceAssetBundle( AssetBundle assetBundle, jalvibexAssetBundle assetBundleDetails ) {
		
		AssetBundleWrapper wrapper = new AssetBundleWrapper();
		wrapper.m_AssetBundle = assetBundle;
		wrapper.m_BFSAssetBundleDetails = assetBundleDetails;
			
		AddResourceAssetBundle( wrapper );
	}
	
	
	public static void AddResourceAssetBundle( AssetBundleWrapper assetBundleWrapper ) {
		
		m_ResourceAssetBundles.Add( assetBundleWrapper );
	}

    public static Object Load( string path ) {
		
		if ( string.IsNullOrEmpty( path ) ) {
			return null;	
		}
		
		// With no bundles registered, the full path goes straight to Resources without its folders
		// being stripped.
		if ( m_ResourceAssetBundles == null || m_ResourceAssetBundles.Count == 0 ) {
	        return Resources.Load( path );
		}
		
		string[] pathSplit;
		
		// Bundles are searched by bare file name only, so 'UI/Icons\\star' becomes 'star'.
		// Same-named assets in different folders therefore resolve to the same bundle entry.
		pathSplit = path.Split( new char[] {'/'} );
		string fileName = pathSplit[ pathSplit.Length - 1 ];
		pathSplit = fileName.Split( new char[] {'\\'} );
		fileName = pathSplit[ pathSplit.Length - 1 ];
		
		for ( int i = 0; i < m_ResourceAssetBundles.Count; i++ ) {
			AssetBundleWrapper wrapper = m_ResourceAssetBundles[i];
			if ( wrapper.m_AssetBundle != null && wrapper.m_AssetBundle.Contains( fileName ) ) {
				Object assetBundleResource = wrapper.m_AssetBundle.LoadAsset( fileName );
				// A null load moves on to the next bundle instead of stopping. If no bundle yields
				// the asset, the original full path is tried in Resources.
				if ( assetBundleResource != null ) {
					
					return assetBundleResource;
				}
			}
		}
		
		Object resource = Resources.Load( path );

		return resource;
    }

    public static Object Load( string path, System.Type type ) {
		
		if ( string.IsNullOrEmpty( path ) ) {
			return null;	
		}
		
		if ( m_ResourceAssetBundles == null || m_ResourceAssetBundles.Count == 0 ) {
	        return Resources.Load( path, type );
		}
		
		string[] pathSplit;
		
		pathSplit = path.Split( new char[] {'/'} );
		string fileName = pathSplit[ pathSplit.Length - 1 ];
		pathSplit = fileName.Split( new char[] {'\\'} );
		fileName = pathSplit[ pathSplit.Length - 1 ];
		
		for ( int i = 0; i < m_ResourceAssetBundles.Count; i++ ) {
			AssetBundleWrapper wrapper = m_ResourceAssetBundles[i];
			if ( wrapper.m_AssetBundle != null && wrapper.m_AssetBundle.Contains( fileName ) ) {
				// This is the same lookup as the untyped overload, but the type filter is applied
				// both to the bundle load and to the Resources fallback.
				Object assetBundleResource = wrapper.m_AssetBundle.LoadAsset( fileName, type );
				if ( assetBundleResource != null ) {
					
					return assetBundleResource;
				}
			}
		}
		
		Object resource = Resources.Load( path, type );

		return resource;
    }

}
