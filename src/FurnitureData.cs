/*
 * Holds one saved furniture placement (id, grid position and orientation) and converts it to and
 * from a JSON object with the keys furnitureId, posX, posY and orientation.
 */
using UnityEngine;
using System.Collections.Generic;
using BeardedManStudios.Forge.Networking.JSONHelper;

public class FurnitureData {

    public string m_FurnitureId;
	public Vector2 m_GridPosition;
	public LairCustomiser.FurnitureOrientation m_Orientation;

	public FurnitureData(string a_FurnitureId, Vector2 a_GridPosition, LairCustomiser.FurnitureOrientation a_Orientation) {
		m_FurnitureId = a_FurnitureId;
		m_GridPosition = a_GridPosition;
		m_Orientation = a_Orientation;
	}

	public static FurnitureData GetFromJSON(string a_JSON) {
		Dictionary<string, object> furnitureData = JsonHelper.Deserialize<Dictionary<string, object>>(a_JSON);

		FurnitureData newFurnitureData;

		// A missing key throws KeyNotFoundException.
		string furnitureId = (string)furnitureData["furnitureId"];
		// Each position is turned into text and parsed back, so any numeric type the deserializer
		// returns becomes a float.
		string posXString = furnitureData["posX"].ToString();
		string posYString = furnitureData["posY"].ToString();
		Vector2 gridPosition = new Vector2(float.Parse(posXString), float.Parse(posYString));
		LairCustomiser.FurnitureOrientation orientation = (LairCustomiser.FurnitureOrientation)furnitureData["orientation"];

		newFurnitureData = new FurnitureData (furnitureId, gridPosition, orientation);
		
		return newFurnitureData;
	}

	/// <summary>
	/// The orientation is written as its int value; the position is written as two floats.
	/// </summary>
	public string ToJSON() {
		return (JsonHelper.Serialize (new Dictionary<string, object> () {
				{ "furnitureId"	, m_FurnitureId },
				{ "posX"		, m_GridPosition.x },
				{ "posY"		, m_GridPosition.y },
				{ "orientation"	, (int)m_Orientation }
			}, false));
	}
}
