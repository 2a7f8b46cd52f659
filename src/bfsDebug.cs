/*
 * Filters console messages, formats them and times code sections, all through static state. Each
 * Log, LogWarning and LogError overload runs the same three-part gate, builds a timestamped line
 * and passes it to Unity's matching Debug call. StartLogTime hands out an index into a shared list
 * of start times, and EndLogTime reads that index back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Static logger: a message reaches the Unity console only if its level is at most 10 and its group
/// is listed in jalvibexBuildInfo.DEBUG_GROUPS.
/// </summary>
public static class bfsDebug {
	
	/// <summary>
	/// Grows by one entry per StartLogTime call and is never trimmed, so a returned index stays
	/// valid for the life of the process and EndLogTime can read it any number of times.
	/// </summary>
	private static List<float> m_LogStartingTimesList = new List<float>();
	
	private static bool ShowDebug {
        get {
            return true;
        }
    }

    private static bool IsInDebugLevel( int debugLevel ) {
        return debugLevel <= 10;
    }

    private static bool HasDebugGroup( string debugGroup ) {
        // Exact, case-sensitive match by linear scan. An empty DEBUG_GROUPS array rejects every
        // group, and the default UNGROUPED passes only if it is listed too.
        for ( int i = 0; i < jalvibexBuildInfo.DEBUG_GROUPS.Length; i++ ) {
            if ( debugGroup == jalvibexBuildInfo.DEBUG_GROUPS[ i ] ) {
                return true;
            }
        }
        return false;
    }

    private static string FullLogMessage( object message, int debugLevel, string debugGroup ) {
        // Builds lines such as '<time> - 3 [UNGROUPED] - hello', with the time text in the current
        // culture's long time format.
        return DateTime.Now.ToLongTimeString() + " - " + debugLevel + " [" + debugGroup + "] - " + message;
    }

    public static void Log( object message, int debugLevel = 3, string debugGroup = "UNGROUPED" ) {
        if ( ShowDebug && IsInDebugLevel( debugLevel ) && HasDebugGroup( debugGroup ) ) {
            Debug.Log( FullLogMessage( message, debugLevel, debugGroup ) );
        }
    }

    /// <summary>
    /// The context object is handed to Unity, so selecting the console entry highlights that
    /// object.
    /// </summary>
    public static void Log( object message, UnityEngine.Object context, int debugLevel = 3, string debugGroup = "UNGROUPED" ) {
        if ( ShowDebug && IsInDebugLevel( debugLevel ) && HasDebugGroup( debugGroup ) ) {
            Debug.Log( FullLogMessage( message, debugLevel, debugGroup ), context );
        }
    }

    public static void LogWarning( object message, int debugLevel = 3, string debugGroup = "UNGROUPED" ) {
        if ( ShowDebug && IsInDebugLevel( debugLevel ) && HasDebugGroup( debugGroup ) ) {
            Debug.LogWarning( FullLogMessage( message, debugLevel, debugGroup ) );
        }
    }

    public static void LogWarning( object message, UnityEngine.Object context, int debugLevel = 3, string debugGroup = "UNGROUPED" ) {
        if ( ShowDebug && IsInDebugLevel( debugLevel ) && HasDebugGroup( debugGroup ) ) {
            Debug.LogWarning( FullLogMessage( message, debugLevel, debugGroup ), context );
        }
    }

    public static void LogError( object message, int debugLevel = 3, string debugGroup = "UNGROUPED" ) {
        if ( ShowDebug && IsInDebugLevel( debugLevel ) && HasDebugGroup( debugGroup ) ) {
            Debug.LogError( FullLogMessage( message, debugLevel, debugGroup ) );
        }
    }

    public static void LogError( object message, UnityEngine.Object context, int debugLevel = 3, string debugGroup = "UNGROUPED" ) {
        if ( ShowDebug && IsInDebugLevel( debugLevel ) && HasDebugGroup( debugGroup ) ) {
            Debug.LogError( FullLogMessage( message, debugLevel, debugGroup ), context );
        }
    }

    public static int StartLogTime() {
        m_LogStartingTimesList.Add( Time.realtimeSinceStartup );
        return m_LogStartingTimesList.Count - 1;
    }

    /// <summary>
    /// Returns the real time elapsed since the indexed start: a start at 2.5 s read at 4.0 s gives
    /// 1.5. Any index outside the list gives -1.
    /// </summary>
    public static float EndLogTime( int index ) {
        if ( index >= 0 && index < m_LogStartingTimesList.Count ) {
            return Time.realtimeSinceStartup - m_LogStartingTimesList[ index ];
        }
        return -1f;
    }
}
