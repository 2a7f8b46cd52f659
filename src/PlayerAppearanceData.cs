//---------------------------------------------
//  Data class containing all the things we need to know about a
//  player's appearance (head, eyes, etc)
//
//  PlayerAppearanceData.cs
//---------------------------------------------
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using JsonFx.Json.Resolvers;
using StringUtilExtensions;

//need a data class so that I can use the JSONReader and the JSON writer, as we
//can't use method names as keys when using that tool, otherwise we
//can live without it and use PlayerPrefs

public class PlayerAppearanceData
{

    /// <summary>
    /// Written and read under the key "m_PlayerIsMale"; the constructor defaults it to true.
    /// </summary>
    public bool m_PlayerIsMale;

    /// <summary>
    /// Holds a path-like string; the constructor default is under "AvatarCreator/SkinColour/".
    /// GetFromJSON keeps that default when the key is missing.
    /// </summary>
    public string m_PlayerSkinColour;

    public string m_PlayerEyeColour;

    public string m_PlayerHairstyle;

    public string m_PlayerHairColour;

    public string m_PlayerEyeMesh;

    public string m_PlayerHeadMesh;

    /// <summary>
    /// Serialized as a plain int, not as the enum name. Its default of 0, cast to
    /// CharacterModelOverride, is None.
    /// </summary>
    public int m_PlayerModelOverride;

	/// <summary>
	/// This initializer and the constructor both give 0.5, so every new instance starts at 0.5
	/// either way.
	/// </summary>
	public float m_PetScalar = 0.5f;

    public enum CharacterModelOverride
    {
        None,
        Abeke,
        Meilin,
        Conor,
        Rolan
    }

	//defaults
    public PlayerAppearanceData()
    {
        m_PlayerIsMale = true;

        m_PlayerEyeColour = "AvatarCreator/EyeColour/eyeColor-00";

        m_PlayerSkinColour = "AvatarCreator/SkinColour/BoyHead-03";

        m_PlayerHairColour = "AvatarCreator/HairColour/hairStraight_02";

        m_PlayerHairstyle = "AvatarCreator/HairStyle/M_hair1_prefab";

        m_PlayerEyeMesh = "AvatarCreator/EyeMesh/M_eyes_prefab";

        m_PlayerHeadMesh = "AvatarCreator/HeadMesh/BoyHead_prefab";

		m_PetScalar = 0.5f;
    }

    /// <summary>
    /// Reads the JSON as a loose dictionary rather than a typed object. Each field is overwritten
    /// only when its key is present, so missing keys keep the constructor defaults and unknown keys
    /// are ignored.
    /// </summary>
    public static PlayerAppearanceData GetFromJSON(string a_JSON)
    {
        PlayerAppearanceData _LoadedData = null;

        object _Result = JsonHelper.Deserialize<object>(a_JSON);

        var _ResultDict = _Result as Dictionary<string, object>;

        if (_ResultDict != null)
        {
            bool _MaleDefault = true;
            float _ScalarDefault = .5f;

            _LoadedData = new PlayerAppearanceData();

            if(_ResultDict.ContainsKey("m_PlayerIsMale"))
            {
                // Unboxing needs the stored value to be a boxed bool. Any other type, or a null
                // value, throws instead of falling back to the default.
                _LoadedData.m_PlayerIsMale = (bool)_ResultDict["m_PlayerIsMale"];
            }

            if (_ResultDict.ContainsKey("m_PlayerSkinColour"))
            {
                // The "as string" cast turns a non-string value into null, which then replaces the
                // default path rather than keeping it.
                _LoadedData.m_PlayerSkinColour = _ResultDict["m_PlayerSkinColour"] as string;
            }

            if (_ResultDict.ContainsKey("m_PlayerEyeColour"))
            {
                _LoadedData.m_PlayerEyeColour = _ResultDict["m_PlayerEyeColour"] as string;
            }
            if (_ResultDict.ContainsKey("m_PlayerHairstyle"))
            {
                _LoadedData.m_PlayerHairstyle = _ResultDict["m_PlayerHairstyle"] as string;
            }
            if (_ResultDict.ContainsKey("m_PlayerHairColour"))
            {
                _LoadedData.m_PlayerHairColour = _ResultDict["m_PlayerHairColour"] as string;
            }
            if (_ResultDict.ContainsKey("m_PlayerEyeMesh"))
            {
                _LoadedData.m_PlayerEyeMesh = _ResultDict["m_PlayerEyeMesh"] as string;
            }
            if (_ResultDict.ContainsKey("m_PlayerHeadMesh"))
            {
                _LoadedData.m_PlayerHeadMesh = _ResultDict["m_PlayerHeadMesh"] as string;
            }
            
            if (_ResultDict.ContainsKey("m_PlayerModelOverride"))
            {
                // The stored object must be exactly a boxed int for this unboxing to succeed; any
                // other numeric type throws.
                _LoadedData.m_PlayerModelOverride = (int)_ResultDict["m_PlayerModelOverride"];
            }

			// The number may arrive boxed as float, double or int, so each type is checked and
			// converted. For example, a boxed double 0.75 becomes 0.75f and a boxed int 1 becomes
			// 1f. Any other type, or a missing key, leaves 0.5.
			object _scalar = null;

			if(_ResultDict.ContainsKey("m_PetScalar"))
			{
				_scalar = _ResultDict["m_PetScalar"];
			}

			if(_scalar is float)
			{
				_LoadedData.m_PetScalar = (float)_scalar;
			}
			if(_scalar is double)
			{
				_LoadedData.m_PetScalar = (float)(double)_scalar;
			}
			if(_scalar is int)
			{
				_LoadedData.m_PetScalar = (int)_scalar;
			}

            return _LoadedData;
        }
        else
        {
            // This branch runs when the top-level JSON is not an object. After logging, it asks
            // JsonHelper for a typed result from the same text instead.
            Debug.LogError("---- PlayerAppearanceData.GetFromJSON() : Something went wrong during deserialisation!");
            return JsonHelper.Deserialize<PlayerAppearanceData>(a_JSON);
        }
    }

    public string ToJSON()
    {
        return JsonHelper.Serialize(Serialize(), false);
    }

    /// <summary>
    /// The keys must match the ones GetFromJSON looks up for a round trip to work, so a new field
    /// needs an entry here and a branch there.
    /// </summary>
    Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>()
        {
            {"m_PlayerIsMale", m_PlayerIsMale},
            {"m_PlayerSkinColour", m_PlayerSkinColour},
            {"m_PlayerEyeColour", m_PlayerEyeColour},
            {"m_PlayerHairstyle", m_PlayerHairstyle},
            {"m_PlayerHairColour", m_PlayerHairColour},
            {"m_PlayerEyeMesh", m_PlayerEyeMesh},
            {"m_PlayerHeadMesh", m_PlayerHeadMesh},
            {"m_PetScalar", m_PetScalar},
            {"m_PlayerModelOverride", m_PlayerModelOverride}
        };
    }
}
