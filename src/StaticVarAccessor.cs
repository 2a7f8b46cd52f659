/*
 * Process-wide object store keyed by string, held in a static dictionary so values outlive any
 * instance. GetVariable returns null both for a missing key and for a key stored as null.
 */
using System.Collections.Generic;
using UnityEngine;

public class StaticVarAccessor : MonoBehaviour
{
    static Dictionary<string, object> m_StaticDictionary = new Dictionary<string, object>();

    public static void SetVariable(string a_Key, object a_Value)
    {
        if (!m_StaticDictionary.ContainsKey(a_Key))
        {
            m_StaticDictionary.Add(a_Key, null);
        }
        m_StaticDictionary[a_Key] = a_Value;
    }

    public static object GetVariable(string a_Key)
    {
        if (!m_StaticDictionary.ContainsKey(a_Key))
        {
            return null;
        }
        return m_StaticDictionary[a_Key];
    }

}
