using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helper for List.RemoveAll: it always returns true, so every entry is removed.
/// </summary>
public static class Predicate
{
    /// <summary> This function is spicified to be used as an inline finction in a List removall function
    /// The function will first determine if the object being found is valid, it should be, but we just need to be sure as
    /// we dont want to remove reference while its being used... Then we destroy the gameobject and remove the list object from the list </summary>
	public static bool RemoveAndDestroy<T>(T a_Instance) where T : Object
	{
        // Null or already destroyed Unity objects compare equal to null, so they are removed
        // without a Destroy call.
        if (a_Instance == null)
            return true;

        Object.Destroy(a_Instance);

        return true;
	} 
}
