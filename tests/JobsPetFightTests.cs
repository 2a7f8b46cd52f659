// Job tests: the pet's fight as the player sees it in the dungeon (its own body's clips, the figures
// of the health its foe loses).
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsPetFightTests
{
	[Fact]
	public void ThePetsBiteIsPlayedOnItsOwnBodyAndItsFoesLossRisesFromIt()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			Journey.Do("click QuestStartOkButton");
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			PetManager pet = Object.FindObjectOfType<PetManager>();
			Animation body = pet.transform.Find("Body").GetComponent<Animation>();
			Vector3 enemy = Object.FindObjectsOfType<AIController>().OrderBy(e => (e.transform.position - hero.transform.position).sqrMagnitude).First().transform.position;

			// The hero walks up near the nearest enemy and strikes no one: his pet bites the foe it
			// sees, swinging its own body (not the hero's), and the health lost rises from the foe.
			Journey.ClickGround(enemy + (hero.transform.position - enemy).normalized * 2.5f);
			bool bit = false;
			Assert.True(World.StepUntil(() =>
			{
				if (Journey.OnScreen("FirstDamageOkButton"))
					Journey.Do("click FirstDamageOkButton");
				bit |= body.IsPlaying("attack");
				return bit && pet.CurrentTarget is Combatant foe && foe.m_CurrentHealth < foe.m_MaxHealth
					&& Object.FindObjectsOfType<PopupText>().Any(p => p.m_UILabel.text == Mathf.FloorToInt(foe.m_MaxHealth - foe.m_CurrentHealth).ToString());
			}, 900));
			Assert.NotSame(hero.m_AnimManager, pet.m_Combatant.m_AnimManager);
		});
	}
}
