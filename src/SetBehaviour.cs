/*
 * Unity component that declares Start, Update, and hit and skill-use handlers, all with empty
 * bodies.
 */
using UnityEngine;

public class SetBehaviour : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    void OnHitBy(Combatant a_Enemy)
    {
    }

    void OnHit(Combatant a_Enemy)
    {
    }

    void OnUsedSkill(DatabaseSkill.SkillType a_SkillType)
    {
    }
}
