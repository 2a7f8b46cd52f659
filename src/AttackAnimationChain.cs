/// <summary>
/// UnitAttacks.cs
/// 
/// Structs to store attack animations in.
/// </summary>

[System.Serializable]
public class AttackAnimationChain
{
    public string m_AnimationName;
    public float m_AnimationHitPoint;
    public float m_BonusDamageMultiplier = 1f;
    /// <summary>
    /// A value of -1 is the default when no chain time allowance is set.
    /// </summary>
    public float m_ChainTimeAllowance = -1f;
}
