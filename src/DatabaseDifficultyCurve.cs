using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A named list of keyframes. Records sort by m_IDTag.
/// </summary>
public class DatabaseDifficultyCurve : DatabaseBaseObject
{
	//-----------
	// Variables
    private List<Keyframe> m_KeyFrames = new List<Keyframe>();
    public string m_IDTag = string.Empty;

    /// <summary>
    /// Constructor
    /// </summary>
    public DatabaseDifficultyCurve()
	{
	}
	
	/// <summary>
	/// Copy constructor
	/// </summary>
	/// <param name="other">other instance</param>
	public DatabaseDifficultyCurve(DatabaseDifficultyCurve other) : base(other)
	{
        // The keyframe list is copied, so adding a frame to the copy leaves the source as it is.
        m_KeyFrames = new List<Keyframe>(other.m_KeyFrames);
        m_IDTag = other.m_IDTag;
	}

    /// <summary>
    /// Returns the key frames
    /// </summary>
    public List<Keyframe> GetKeyFrames()
    {
        return m_KeyFrames;
    }

    /// <summary>
    /// Add a key frame to the list
    /// </summary>
    /// <param name="a_Time">Time.</param>
    /// <param name="a_Value">Value.</param>
    /// <param name="a_TangentIn">Tangent in.</param>
    /// <param name="a_TangentOut">Tangent out.</param>
    public void AddKeyFrame(float a_Time, float a_Value, float a_TangentIn, float a_TangentOut)
    {
        // Frames are kept in the order they are added and are not sorted by time.
        m_KeyFrames.Add(new Keyframe(a_Time, a_Value, a_TangentIn, a_TangentOut));
    }

	/// <summary>
	/// To the string.
	/// </summary>
	/// <returns>The string.</returns>
	public override string ToString ()
	{
        return "Tag: " + m_IDTag + " Key Frames: " + m_KeyFrames.Count;
    }

    /// <summary>
	/// Saves to dictionary.
	/// </summary>
	/// <returns>The to dictionary.</returns>
	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> jsonDict = base.SaveToDictionary();

        // Each frame is saved as a dictionary of four floats, in the same order as the list.
        Dictionary<string, object>[] keyframeArray = new Dictionary<string, object>[m_KeyFrames.Count];
        for (int i = 0; i < keyframeArray.Length; i++)
        {
            Dictionary<string, object> curveDict = new Dictionary<string, object>();
            curveDict["time"] = m_KeyFrames[i].time;
            curveDict["value"] = m_KeyFrames[i].value;
            curveDict["tangentIn"] = m_KeyFrames[i].inTangent;
            curveDict["tangentOut"] = m_KeyFrames[i].outTangent;
            keyframeArray[i] = curveDict;
        }

        jsonDict["keyFrames"] = keyframeArray;
        jsonDict["idTag"] = m_IDTag;

        return jsonDict;
	}

	/// <summary>
	/// Loads the from dictionary.
	/// </summary>
	/// <param name="jsonDict">Json dict.</param>
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		try
		{
			// Do base init
			base.LoadFromDictionary(jsonDict, mainThread);

            if (jsonDict.ContainsKey("keyFrames"))
            {
                // The existing frames are cleared before the cast is checked. If the stored value
                // is not an array of dictionaries, the loop throws and the curve is left empty.
                m_KeyFrames.Clear();
                Dictionary<string, object>[] keyframeArray = jsonDict["keyFrames"] as Dictionary<string, object>[];
                foreach (var frameDict in keyframeArray)
                {
                    Keyframe frame = new Keyframe();
                    frame.time = GetFloatValueFromDict(frameDict, "time", 0, true);
                    frame.value = GetFloatValueFromDict(frameDict, "value", 0, true);
                    frame.inTangent = GetFloatValueFromDict(frameDict, "tangentIn", 0, true);
                    frame.outTangent = GetFloatValueFromDict(frameDict, "tangentOut", 0, true);
                    m_KeyFrames.Add(frame);
                }
            }

            // A missing tag loads as an empty string, which sorts before any non-empty tag.
            m_IDTag = GetValueFromDict<string>(jsonDict, "idTag", string.Empty, false);
        }
		catch (System.Exception ex)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + this.ToString() + "] with error:\n" + ex);
		}
	}

    /// <summary>
    /// Compare to the specified a_Other.
    /// </summary>
    /// <param name="a_Other">A other.</param>
    public override int CompareTo (object a_Other)
    {
        DatabaseDifficultyCurve other = a_Other as DatabaseDifficultyCurve;
        if (other == null) {
            return 1;
        }
        return string.Compare(m_IDTag, other.m_IDTag);
    }
}
