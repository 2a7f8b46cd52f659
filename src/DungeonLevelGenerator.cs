#region //General Usage Notes 
//Generation order of operations:
//1) Setup data structures for undecided tiles (all are)
//2) Finalise paths
//3) Assess yet to be set tiles against what they should be and asign appropriately
#endregion

using System.Collections.Generic;
using UnityEngine;

public class DungeonLevelGenerator : MonoBehaviour {

	public enum DirBits { UP = 1, DOWN = 2, RIGHT = 4, LEFT = 8, TOTAL = 15 }

	/// <summary>
	/// Uses 5 and 10 as the size arguments.
	/// </summary>
	public static Tile[] Generate(
		int a_XSize, int a_YSize, int a_StartIndex) {
		return Generate(a_XSize, a_YSize, 5, 10, a_StartIndex);
	}

	public static Tile[] Generate(
		int a_XSize, int a_YSize, int a_MaxSize, int a_MinSize, int a_StartIndex) 
	{
		Tile[] tiles = new Tile[a_XSize * a_YSize];

		for (int i = 0; i < a_XSize * a_YSize; i++)
		{
			tiles[i] = new Tile();
		}

		//instansiate tile table with data
		for (int i = 0; i < a_XSize * a_YSize; i++)
		{
			tiles[i].Index = i;
			tiles[i].Checked = false;

			// Tiles are stored row by row, so on a grid 4 wide index 6 is x 2, y 1.
			int x = i % a_XSize; // X position in the grid 
			int y = i / a_XSize; // Y ...

			// Edge tiles get no neighbour past the grid border.
			if ( x != 0 )
				tiles[i].SetNeighbour(DungeonDirection.LEFT, tiles[ i - 1 ]);
			if ( x != a_XSize - 1 )
				tiles[i].SetNeighbour(DungeonDirection.RIGHT, tiles[ i + 1 ]);
			if ( y != 0 )
				tiles[i].SetNeighbour(DungeonDirection.UP, tiles[ i - a_XSize ]);
			if ( y != a_YSize - 1 )
				tiles[i].SetNeighbour(DungeonDirection.DOWN, tiles[ i + a_XSize ]);
		}

		Stack<Tile> jumpStack = new Stack<Tile>();

		//generate our path
		//reset starters
		int index = a_StartIndex;
		int endIndex = index; //the tile we started from, not necessarily the actual end path

		jumpStack.Push(tiles[index]);
		tiles[index].Checked = true;
		tiles[index].Start = true;
		int currentTileIndex = index;

		bool aboveMinSize = true;

		DungeonDirection entryDirection = DungeonDirection.ERROR;

		int[] typeIndexArray = new int[7]{0, 0, 0, 0, 0, 0, 0};


		do
		{

			// ProcessTile returns the next tile index to step into, or -1 to backtrack.
			int result = jumpStack.Peek().ProcessTile(aboveMinSize, entryDirection);

			entryDirection = (DungeonDirection) result;

			if (result == -1)
			{
				// The start tile is never popped, so the stack always has a top to peek at.
				if(jumpStack.Count > 1)		//one tile is always called in for processing
				{
					Tile curTile = jumpStack.Pop();
					// Tiles get a running index by type when they are popped, so the first
					// finished tile of each type gets 0; seven types fit in the array.
					curTile.TileSetIndex = typeIndexArray[(int)curTile.TileType];
					typeIndexArray[(int)curTile.TileType]++;
				}
			}
			else
			{
				jumpStack.Push(tiles[result]);
			}

			currentTileIndex = jumpStack.Peek().Index;

		} 
		while ( currentTileIndex != endIndex );

		//Assess results
		for (int i = 0; i < a_XSize * a_YSize; i++)
		{
			tiles[i].CalculateIndex();
		}

		return tiles;
	}
}
