/*
 * Answers build-configuration queries by exact, case-sensitive lookup in jalvibexBuildInfo's
 * string arrays; null or blank input always returns false.
 */
using UnityEngine;

public static class jalvibexBuildHelper
{
    public static bool HasDefine(string define)
    {
        // Blank or null names return false without any lookup.
        if (define == null || define.Trim().Length == 0)
        {
            return false;
        }

        for (int _TempCur = 0; _TempCur < jalvibexBuildInfo.OTHER_DEFINES.Length; _TempCur++)
        {
            if (define == jalvibexBuildInfo.OTHER_DEFINES[_TempCur])
            {
                return true;
            }
        }

        return false;
    }



    public static bool HasSceneInBuild(string sceneName)
    {
        if (sceneName == null || sceneName.Trim().Length == 0)
        {
            return false;
        }

        for (int _TempCur = 0; _TempCur < jalvibexBuildInfo.SCENES_IN_BUILD.Length; _TempCur++)
        {
            if (sceneName == jalvibexBuildInfo.SCENES_IN_BUILD[_TempCur])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Static flag shared by every caller, false until some code sets it.
    /// </summary>
    public static bool m_IsCreatingAssetBundle = false;
}
