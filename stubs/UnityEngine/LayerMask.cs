// Stand-in for the Unity engine (UnityEngine.LayerMask): a bit mask of layers and the project's layer-name table.

namespace UnityEngine
{
	public struct LayerMask
	{
		private int m_Mask;

		// The engine's built-in layers, then the names the game asks for, from 8 on (case-sensitive, as in the engine),
		// at the numbers the game's own raw uses imply: the ground clicks walk on 8, "Obstacle" 9 (TrackGenerator's
		// 512), the hero's side 12, AttackableObject 18 (scrSplashDamage), the enemies' root 21 (Combatant), the
		// treasure chest's click layer 28 (TreasureRoomHelper); 13, 14, 15, 17 and 27, which the code uses by number
		// only, stay unnamed; the other names fill free slots in their order.
		private static readonly string[] s_LayerNames = BuildNames();

		private static string[] BuildNames()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			string[] user =
			{
				"Ground", "Obstacle", "MultiForceFields", "ground", "Player", null, null, null, "ChargeColliderLayer", null,
				"AttackableObject", "NGUI", "DecoyColliderLayer", "Enemy-RootDefault", "Loot", "NGUICursor", "Coin",
				"Screenshot", "PowerUp", null, "EnemyClickable", "TrackSegment"
			};
			for (int i = 0; i < user.Length; i++)
			{
				names[8 + i] = user[i];
			}
			return names;
		}

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		// -1 for a name that is no layer.
		public static int NameToLayer(string layerName)
		{
			if (layerName == null)
			{
				return -1;
			}
			for (int i = 0; i < s_LayerNames.Length; i++)
			{
				if (s_LayerNames[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		// An empty string for an unnamed layer.
		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= s_LayerNames.Length)
			{
				return string.Empty;
			}
			return s_LayerNames[layer] ?? string.Empty;
		}

	}
}
