// Job test: the hero's heal in the dungeon (earned with the first quest won) restoring his health.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsDungeonSkillsTests
{
	[Fact]
	public void TheHealEarnedWithTheFirstQuestWonRestoresTheHurtHero()
	{
		Fresh.Start(() =>
		{
			// The tutorial's hero is given the heal as the first quest won gives it, and puts it on his bar.
			Journey.CompleteTutorial();
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetAttainedSkill("heal", 0);
			Journey.Do("click SkillsButton");
			Journey.Do("click Slots/DEFENSIVE");
			Journey.Do("click SkillItem(Clone)");
			Journey.Do("click BackButton");
			Journey.BeginFirstQuest();
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			AIController enemy = Object.FindObjectsOfType<AIController>().OrderBy(e => (e.transform.position - hero.transform.position).sqrMagnitude).First();

			// The hero walks up near the nearest enemy, strikes no one and is bitten; he takes his heal
			// with key 2, and his health rises.
			Journey.ClickGround(enemy.transform.position + (hero.transform.position - enemy.transform.position).normalized * 2.5f);
			Assert.True(World.StepUntil(() =>
			{
				if (Journey.OnScreen("FirstDamageOkButton"))
					Journey.Do("click FirstDamageOkButton");
				return hero.m_CurrentHealth < hero.m_MaxHealth - 12;
			}, 1500));
			float hurt = hero.m_CurrentHealth;
			Journey.Do("key Alpha2");
			Assert.True(World.StepUntil(() => hero.m_CurrentHealth > hurt + 8, 30));
		});
	}
}
