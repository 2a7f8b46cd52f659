// Scene-table data: the object pools' manager, one in each level whose scripts make pools (the first
// scene, whose sound manager makes its pool of audio sources and takes it under itself, and the levels
// whose enemy manager pools their enemies), destroyed with its level so the next level's takes over.
public static partial class SceneTable
{
	static SceneObject[] PoolManager()
	{
		return new[]
		{
			O("GameObjectPoolManager", "GameObjectPoolManager").S("GameObjectPoolManager.m_Prefab=@prefab.GameObjectPool"),
			O("prefab.GameObjectPool", "GameObjectPool"),
		};
	}
}
