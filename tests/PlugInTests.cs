// The plug-ins other than NGUI and Photon: the JSON libraries as the game's database records read them back,
// and the pathfinding as the game's own unit code drives it.
using System.Collections.Generic;
using System.Linq;
using SimpleAI.Navigation;
using UnityEngine;
using Xunit;

public class PlugInTests
{
	[Fact]
	public void DifficultyCurveSavedToJsonLoadsBackItsListOfKeyframeDictionaries()
	{
		var saved = new DatabaseDifficultyCurve { m_IDTag = "MP_Health" };
		saved.SetFirstAddedVersion(1.5f);
		saved.AddKeyFrame(0f, 0.5f, 1f, -1f);
		saved.AddKeyFrame(2.5f, 10f, 0.25f, 0f);

		string json = saved.SaveToJson();
		var loaded = new DatabaseDifficultyCurve();
		loaded.LoadFromJson(json, true);

		Assert.Equal("MP_Health", loaded.m_IDTag);
		Assert.Equal(new[] { (0f, 0.5f, 1f, -1f), (2.5f, 10f, 0.25f, 0f) },
			loaded.GetKeyFrames().Select(k => (k.time, k.value, k.inTangent, k.outTangent)).ToArray());
	}

	[Fact]
	public void SpawnWaveSavedToJsonLoadsBackItsNumbersAndTheIntArrayItCasts()
	{
		var saved = new DatabaseUnitSpawnWave();
		saved.SetDifficultyMin(0.25f);
		saved.SetDifficultyMax(0.75f);
		int[] counts = { 1, 0, 3, 0, 12 };
		for (int i = 0; i < counts.Length; i++)
			saved.SetQuantityOfArchetypeToSpawn(i, counts[i]);

		var loaded = new DatabaseUnitSpawnWave();
		loaded.LoadFromJson(saved.SaveToJson(false), true);

		Assert.Equal(0.25f, loaded.GetDifficultyMin());
		Assert.Equal(0.75f, loaded.GetDifficultyMax());
		// LoadFromDictionary casts the value to int[]; any other array type leaves the zeros.
		Assert.Equal(counts, loaded.GetArchetypesToSpawn());
	}

	[Fact]
	public void UnitAgentWalksRoundAWallToItsDestination()
	{
		World.Reset();
		new GameObject("TimeKeeper").AddComponent<scrTimeKeeper>();
		// A 10 x 10 grid of 1-unit cells from the origin, with a wall along x = 5 open only at the top row.
		var gridObject = new GameObject("Grid");
		gridObject.AddComponent<PathManagerComponent>();
		PathGrid grid = gridObject.AddComponent<PathGridComponent>().PathGrid;
		for (int z = 0; z < 9; z++)
			grid.SetSolidity(grid.GetCellIndex(new Vector3(5.5f, 0f, z + 0.5f)), true);

		var unitObject = new GameObject("Unit");
		unitObject.SetActive(false);
		unitObject.transform.position = new Vector3(2.5f, 0f, 2.5f);
		var body = unitObject.AddComponent<Rigidbody>();
		body.useGravity = false;
		var animation = unitObject.AddComponent<Animation>();
		foreach (string clip in new[] { "idle", "walk", "run", "attack" })
			animation.AddClip(new AnimationClip { name = clip }, clip);
		var unit = unitObject.AddComponent<UnitAgent>();
		unit.m_RigidBody = body;
		unitObject.SetActive(true);
		World.Frames(2);

		var target = new Vector3(7.5f, 0f, 2.5f);
		Assert.True(unit.MoveToPosition(target));
		float highestZ = 0f;
		bool crossedWall = false;
		bool arrived = World.StepUntil(() =>
		{
			Vector3 p = unitObject.transform.position;
			highestZ = Mathf.Max(highestZ, p.z);
			crossedWall |= grid.IsBlocked(grid.GetCellIndex(p));
			return (p - target).magnitude < 0.5f && !unitObject.GetComponent<PathAgentComponent>().HasActiveRequest();
		}, 2000);

		Assert.True(arrived, "the unit did not reach its destination: " + unitObject.transform.position);
		Assert.False(crossedWall);
		Assert.True(highestZ > 9f, "the unit did not go round through the gap: highest z " + highestZ);
	}
}
