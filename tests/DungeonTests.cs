/*
 * Seeds the shared PRNG so Generate builds the same maze every run, then checks its tiles: all
 * distinct and inside width by height, two more than length, and the first length of them a chain
 * of single steps from the start tile to the finish tile.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DungeonTests
{
	[Fact]
	public void GeneratedMazeIsOnePathFromStartToFinishWithItsDeadEnds()
	{
		PRNG.SetSeed(7);
		var generator = new GameObject("Generator").AddComponent<DungeonLevelGenerator_2>();

		WorkingTile[] tiles = generator.Generate(14, 10, 2, out int width, out int height, out int length);

		Assert.NotNull(tiles);
		Assert.InRange(length, 10, 15);
		Assert.Equal(length + 2, tiles.Length);
		Assert.Equal(tiles.Length, tiles.Select(t => (t.m_TilePos.x, t.m_TilePos.z)).Distinct().Count());
		Assert.All(tiles, t => Assert.True(t.m_TilePos.x >= 0 && t.m_TilePos.x < width && t.m_TilePos.z >= 0 && t.m_TilePos.z < height));
		for (int i = 1; i < length; i++)
			Assert.Equal(1, Math.Abs(tiles[i].m_TilePos.x - tiles[i - 1].m_TilePos.x) + Math.Abs(tiles[i].m_TilePos.z - tiles[i - 1].m_TilePos.z));
		Assert.True(tiles[0].m_Start);
		Assert.True(tiles[length - 1].m_Finish);
	}
}
