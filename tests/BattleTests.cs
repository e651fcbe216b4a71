/*
 * Drives whole matches and checks cannons, capital ships, the HUD and the end of a match. Each
 * test starts a side by naming its select button, runs time and input through Play.Do command
 * strings such as "wait 0.1" or "key Mouse1", and asserts on objects found with Play.All or on
 * lines of the text Play.Show returns. The Royal side fights Factions.Blue and the Ninja side
 * Factions.Red, which is why enemies and allies are drawn from those factions.
 */
using System.Linq;
using UnityEngine;
using Offworld;
using Xunit;

// Capital ships and cannons, the HUD, the match end.
public class BattleTests
{
	/// <summary>
	/// Returns the cannon nearest the given point; First throws if the scene holds no cannon, which
	/// fails the test.
	/// </summary>
	static Cannon CannonAt(Vector3 position)
	{
		return Play.All<Cannon>().OrderBy(c => Vector3.Distance(c.transform.position, position)).First();
	}

	[Fact]
	public void CannonsShootEnemiesInRangeAndSightOnly()
	{
		Play.Fly("RoyalSelectButton");
		Player enemy = Play.Npc(Factions.Blue);
		Play.Isolate(enemy);
		Cannon cannon = CannonAt(new Vector3(0, 0, -660));
		// Every other cannon is marked dead, leaving the chosen one as the only cannon expected to
		// react.
		foreach (Cannon other in Play.All<Cannon>().Where(c => c != cannon))
			other.dead = true;
		// If the cannon stands at (0, 0, -660), the three holds are about 320, 160 and 140 units
		// from it; only the last, on its far side, expects a nonzero count, so the middle one is
		// ruled out by more than distance.
		Assert.Equal(0, Play.Hold(enemy, new Vector3(0, 5, -340), 2));
		Assert.Equal(0, Play.Hold(enemy, new Vector3(0, 5, -500), 2));
		Assert.True(Play.Hold(enemy, new Vector3(0, 5, -800), 2) > 0);
	}

	[Fact]
	public void ShootingAnEnemyCannonDownCountsAsAKill()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		Cannon cannon = CannonAt(new Vector3(55, 5, 700));
		// The 390 damage is dealt up front under the ship's ID, so the kill is credited to the
		// local player when the loop's fire finishes the cannon.
		cannon.InflictDamage(390, ship.GetID());
		// Up to ten bursts of 0.2 seconds, each from 60 units on the cannon's -z side; the ship is
		// put back every round because it keeps moving, and the loop ends once the cannon is dead.
		for (int i = 0; i < 10 && !cannon.dead; i++)
		{
			Play.Put(ship, cannon.transform.position - new Vector3(0, 0, 60), 0);
			Play.Do("hold Mouse0 0.2");
		}
		Assert.True(cannon.dead);
		Assert.Contains("PlayerKilledLabel: label \"Enemy Cannon!\"", Play.Show());
		Assert.Equal(1, Play.Manager.GetLocalPlayer().kills);
	}

	[Fact]
	public void ACapitalShipTakesMineDamageOnlyAfterItsImmunityAndAtZeroItsTeamLosesReinforcements()
	{
		Play.Match("RoyalSelectButton");
		CapitalShip capital = Play.All<CapitalShip>().First(c => c.faction == Factions.Blue);
		GameManager manager = Play.Manager;
		// At match start 100 damage leaves the capital at 30000, the immunity the test name refers
		// to; the "wait 10" below lets it pass before the mine goes off.
		capital.InflictDamage(100);
		Assert.Equal(30000, manager.GetCapitalHealth(Factions.Blue));

		Play.Do("wait 10", "click SelectShipButton", "click FighterButton", "key Space");
		Player ship = Play.You;
		Play.Put(ship, Play.aloft, 0);
		Play.Do("key Mouse1", "wait 2.1");
		// Takes a mine above height 1000, the same filter as WeaponJobTests.Mines, and moves it 45
		// units to the capital's -z side so it goes off within the next 0.02 second wait.
		Play.All<BulletMine>().First(m => m.transform.position.y > 1000).transform.position = capital.transform.position + new Vector3(0, 0, -45);
		Play.Do("wait 0.02");
		Assert.True(manager.GetCapitalHealth(Factions.Blue) < 30000);
		Assert.Contains("EnemyCapital/CapitalHealthBar: bar HealthBar width 77.8", Play.Show());

		// 30000 is more than the health left after the mine, and the assertion ties the capital's
		// loss to Blue's reinforcements dropping to 0.
		capital.InflictDamage(30000);
		Assert.Equal(0, manager.GetTeamResources(Factions.Blue));
	}

	[Fact]
	public void TheHudShowsReinforcementsBannersHealthAndTheReticulePulse()
	{
		Player ship = Play.Fly("NinjaSelectButton");
		Player enemy = Play.Npc(Factions.Red);
		ship.aircraft.AlterHealth(200);
		Play.Put(ship, Play.aloft, 0);
		Play.Put(enemy, Play.aloft + new Vector3(0, 0, 40), 0);
		Play.Do("key Mouse0", "wait 0.1");
		string screen = Play.Show();
		GameManager manager = Play.Manager;
		// Blue is the picked Ninja side here, since the enemy comes from Red; the label is its
		// resources plus its players over 100, so 90 and 6 would read "96/100".
		Assert.Contains("PlayerRespawnLabel: label \"" + (manager.GetTeamResources(Factions.Blue) + manager.GetTeamPlayers(Factions.Blue)) + "/100\"", screen);
		Assert.Contains("PlayerBanner: texture Ninja_Banner_Small", screen);
		Assert.Contains("EnemyBanner: texture Royal_Banner_Small", screen);
		// Width 49 is the bar after the 200 passed to AlterHealth above.
		Assert.Contains("HealthMeter: bar HealthBar width 49", screen);
		Assert.Contains("InterfacePanel/Reticule: TweenScale playing", screen);
		Assert.Contains("ObjectivePanel/PlayerNameLabel: label \"Destroy all enemies!\"", screen);
	}

	// The other side loses its reinforcements and its last ships.
	static void Win(Factions loser)
	{
		// 1e9 and 1e6 exceed every health value these tests show, so the capital and ships go down
		// whatever their exact health; the 0.2 second wait gives the frames in which the end
		// screen appears.
		Play.Manager.LocalCapitalShipDamage((int)loser, 1e9f);
		foreach (Player p in Play.All<Player>().Where(p => p.GetFaction() == loser))
			p.aircraft.AlterHealth(1e6f);
		Play.Do("wait 0.2");
	}

	[Fact]
	public void ASideWithoutReinforcementsOrShipsLosesAndRestartReplays()
	{
		Play.Fly("RoyalSelectButton");
		// Royal stands against Blue, so beating Blue shows the win screen; the kill count stays 0
		// because the ships fell to AlterHealth, not to the player's shots.
		Win(Factions.Blue);
		string screen = Play.Show();
		Assert.Contains("GameOverHeader: label \"You have won the battle!\"", screen);
		Assert.Contains("GameOverDesc: label \"The Royal family is victorious!\"", screen);
		Assert.Contains("RoyalBackground2: texture", screen);
		Assert.DoesNotContain("NinjaBackground", screen);
		Assert.Contains("KillAmountLabel: label \"0\"", screen);
		// Restarting leads back to side choice, where NinjaSelectButton is drawn again.
		Play.Do("click RestartButton", "wait 0.1");
		Assert.Contains("NinjaSelectButton", Play.Show());
	}

	[Fact]
	public void SuddenDeathThenDefeatAndTheMenu()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		// Red is the player's own side here, so losing its capital while the ship still flies
		// turns the objective into sudden death.
		Play.Manager.LocalCapitalShipDamage((int)Factions.Red, 1e9f);
		Play.Do("wait 0.1");
		Assert.Contains("ObjectivePanel/PlayerNameLabel: label \"Sudden Death!\"", Play.Show());
		ship.aircraft.AlterHealth(1e6f);
		Play.Do("wait 0.2");
		string screen = Play.Show();
		// With no capital left, losing the last ship ends the match in defeat.
		Assert.Contains("GameOverHeader: label \"You were defeated...\"", screen);
		Assert.Contains("DeathAmountLabel: label \"0\"", screen);
		Play.Do("click MenuButton", "wait 0.1");
		Assert.Contains("== menu", Play.Show());
	}
}
