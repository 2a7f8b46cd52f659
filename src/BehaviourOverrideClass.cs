using System.Collections.Generic;

/// <summary>
/// Holds override information for a behaviour class to be instantiated on a combatant
/// </summary>
public class BehaviourOverrideClass {
    // Member Variables
    /// <summary>
    /// The behaviour class name/type we are overriding
    /// </summary>
    public DatabaseBehaviour.BehaviourClassNames m_ClassName;

    /// <summary>
    /// Dictionary of values to override with
    /// </summary>
    public Dictionary<string, object> m_OverrideValues;

    /// <summary>
    /// Is editor collapsed
    /// </summary>
    public bool m_IsCollapsed;

    /// <summary>
    /// Initializes a new instance of the <see cref="BehaviourOverrideClass"/> class.
    /// </summary>
    public BehaviourOverrideClass() {
        // A new override starts with no class and an empty set of values.
        m_ClassName = DatabaseBehaviour.BehaviourClassNames.NONE;
        m_OverrideValues = new Dictionary<string, object>();
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="BehaviourOverrideClass"/> class.
    /// </summary>
    /// <param name="other">Other.</param>
    public BehaviourOverrideClass(BehaviourOverrideClass other) {
        m_ClassName = other.m_ClassName;
        // Shallow copy: the dictionary is new, but its values are shared with the source.
        m_OverrideValues = new Dictionary<string, object>(other.m_OverrideValues);
    }

    /// <summary>
    /// Determines whether this instance is same as the specified other.
    /// </summary>
    /// <returns><c>true</c> if this instance is same as the specified other; otherwise, <c>false</c>.</returns>
    /// <param name="other">Other.</param>
    public bool IsSameAs(BehaviourOverrideClass other) {
        if (other == null) {
            return false;
        }
        if (m_ClassName != other.m_ClassName) {
            return false;
        }
        // Equal counts plus every key found means the key sets match. Array values still compare
        // by reference.
        if (m_OverrideValues.Count != other.m_OverrideValues.Count) {
            return false;
        }
        foreach (var kvp in m_OverrideValues) {
            object otherVal;
            if (other.m_OverrideValues.TryGetValue(kvp.Key, out otherVal) == false) {
                return false;
            }
            if (object.Equals(kvp.Value, otherVal) == false) {
                return false;
            }
        }

        // m_IsCollapsed is not compared, not copied and not saved, so collapse state never counts
        // as a difference.
        return true;
    }

    /// <summary>
    /// Saves to dictionary.
    /// </summary>
    /// <returns>The to dictionary.</returns>
    public Dictionary<string, object> SaveToDictionary() {
        Dictionary<string, object> jsonDict = new Dictionary<string, object>();

        // Save everything!
        jsonDict["className"] = (int)m_ClassName;
        // Stored by reference, not copied.
        jsonDict["behaviourValues"] = m_OverrideValues;

        return jsonDict;
    }

    /// <summary>
    /// Loads the from dictionary.
    /// </summary>
    /// <param name="jsonDict">Json dict.</param>
    public void LoadFromDictionary(Dictionary<string, object> jsonDict) {
        try {
            // Convert dictionary data to object data
            int componentNameAsInt = DatabaseBaseObject.GetValueFromDict<int>(jsonDict, "className", (int)DatabaseBehaviour.BehaviourClassNames.NONE, true);
            // The int is cast without a range check.
            m_ClassName = (DatabaseBehaviour.BehaviourClassNames)componentNameAsInt;

            Dictionary<string, object> behaviourvalues = DatabaseBaseObject.GetValueFromDict<Dictionary<string, object>>(jsonDict, "behaviourValues", null, false);
            if (behaviourvalues != null) {
                // The loaded dictionary is adopted as is. A missing or null entry keeps the
                // previous overrides.
                m_OverrideValues = behaviourvalues;
            }

        } catch (System.Exception ex) {
            UnityEngine.Debug.LogWarning("Error parsing data from json dict for class [" + this.ToString() + "] with error:\n" + ex);
        }
    }

    /// <summary>
    /// Returns a list containing all sound tags in use by this behaviour override.
    /// </summary>
    /// <returns>The all sound tags in use.</returns>
    public List<string> GetAllSoundTagsInUse() {
        // Any string-array value counts as a list of sound tags. Empty and duplicate entries are
        // left out and first-seen order is kept, so ["a","","a","b"] gives ["a","b"].
        List<string> returnList = new List<string>();
        if (m_OverrideValues != null) {
            foreach (var kvp in m_OverrideValues) {
                string[] tags = kvp.Value as string[];
                if (tags != null) {
                    for (int i = 0; i < tags.Length; i++) {
                        if (string.IsNullOrEmpty(tags[i]) == false && returnList.Contains(tags[i]) == false) {
                            returnList.Add(tags[i]);
                        }
                    }
                }
            }
        }

        return returnList;
    }
};
