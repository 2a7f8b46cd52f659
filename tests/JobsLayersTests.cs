// Job tests: the project's layer-name table agrees with the layer numbers the game's own code uses
// (the hero's side is 12: enemies' projectiles look for him there).
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsLayersTests
{
	[Fact]
	public void AnEnemysProjectileHitsTheHero()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			Journey.Do("click QuestStartOkButton");
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			Combatant enemy = Object.FindObjectsOfType<AIController>().First().GetComponent<Combatant>();

			// An enemy's projectile, as RangedWeaponSkill_2 fires one (its bite's attack), flies at the hero
			// from 3 units away: it finds him on the hero's side's layer and hurts him.
			LinearRangedSkillInstance shot = new GameObject("Shot").AddComponent<LinearRangedSkillInstance>();
			shot.transform.position = hero.transform.position + new Vector3(3f, 1f, 0f);
			shot.m_TravelDir = Vector3.left;
			shot.m_MaxSpeed = 10f;
			AttackInstance attack = enemy.m_WeaponSkills[0].m_AttackInstances[0].Clone();
			attack.m_Owner = enemy;
			attack.m_PureDamage = 20f;
			shot.EnableSkillInstance(attack);
			float health = hero.m_CurrentHealth;
			Assert.True(World.StepUntil(() => hero.m_CurrentHealth < health, 60), "the shot never hit the hero");
		});
	}
}
