/// <summary>
/// Spawn difficulty archetypes with ANY at zero and COUNT at 8, and SA_MAX as another name for
/// COUNT.
/// </summary>
public enum SpawnArchetype {
	ANY,
    VERY_EASY,
	EASY,
	NORMAL,
	HARD,
	VERY_HARD,
    MINIBOSS,
    BOSS,
	COUNT,
	SA_MAX = COUNT
}
