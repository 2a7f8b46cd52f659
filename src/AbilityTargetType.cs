/// <summary>
/// Lists who or what an ability can be aimed at, from the caster itself to an area or a direction.
/// </summary>
public enum AbilityTargetType
{
    Self,
	Pet,
	SelfAndPet,
	SingleAlly,
	AllAllies,
	SingleEnemy,
	AllEnemies,
	TargetArea,
	TargetDirection
}
