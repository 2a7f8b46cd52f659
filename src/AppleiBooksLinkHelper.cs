using UnityEngine;

/// <summary>
/// iBooks link helper class for iPhone handles showing the store link with the correct URL
/// </summary>
public class AppleiBooksLinkHelper
{
    public static void ShowiBooksPage(string a_ProductID, string a_ProductURL)
    {
        Application.OpenURL(a_ProductURL);
    }

    /// <summary>
    /// Always false, so callers treat every product as neither ready nor available.
    /// </summary>
    public static bool IsProductReady(string a_ProductID)
    {
       return false;
    }

    public static bool IsProductAvailable(string a_ProductID)
    {
        return false;
    }
}
