/// <summary>
/// Index of each phase in a skill's m_SkillPhases: the wind-up, the active part, then the end.
/// </summary>
public enum SkillPhaseName
{
	Spoolup = 0,
	Process = 1,
	Finished = 2,
}
