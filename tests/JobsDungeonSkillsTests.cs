// Job tests: the hero's skills in the dungeon, as the player sees them: the charge's stun shown over the enemy,
// the charge ready again after its cooldown, and the heal (earned with the first quest won) restoring his health.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsDungeonSkillsTests
{
	[Fact]
	public void TheChargeShowsItsStunOverTheEnemyAndTheHealRestoresTheHurtHero()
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
			Journey.Do("click QuestMasterButton");
			Journey.Do("click QuestSign0");
			Journey.Do("click BeginQuestButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scGameLevel_Dungeon" && !LoadingScreen.IsLoadingScreenActive
				&& Object.FindObjectsOfType<AIController>().Length > 0, 1500));
			Journey.Do("click QuestStartOkButton");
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

			// Key 1 and a click on the enemy: the hero rushes at it, and "Stunned!" shows over it; the
			// charge is ready again after its cooldown (its bar's slider hidden).
			enemy = Object.FindObjectsOfType<AIController>().OrderBy(e => (e.transform.position - hero.transform.position).sqrMagnitude).First();
			System.Func<bool> stunShown = () => Object.FindObjectsOfType<PopupText>().Any(p => p.m_UILabel.text == "Stunned!"
				&& (p.transform.position - enemy.transform.position).magnitude < 1.5f);
			Assert.True(World.StepUntil(() =>
			{
				if (Journey.OnScreen("FirstDamageOkButton"))
					Journey.Do("click FirstDamageOkButton");
				Journey.Do("key Alpha1");
				Journey.Do("click " + enemy.name + "/util_selectionRing_prefab/Cylinder");
				return World.StepUntil(stunShown, 30);
			}, 900));
			Assert.True(World.StepUntil(() => !Journey.OnScreen("SkillBar/Skill0/m_Slider"), 60));
		});
	}
}
