/*
 * Checks how ships take damage and die: an enemy's shot, regeneration, fire at low health, a rock,
 * a capital ship and a shot at an ally. A lost ship shows as == null, which Object equality
 * reports once an object is destroyed. Outcomes are read from the local player's counters and the
 * text of Play.Show.
 */
using UnityEngine;
using Offworld;
using Xunit;

// Damage and death.
public class DamageTests
{
	[Fact]
	public void AHitShowsTheOverlayThenHealthRegeneratesAndALowShipBurns()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		Player enemy = Play.Npc(Factions.Blue);
		float hp = ship.aircraft.health;
		Play.Put(ship, Play.aloft, 0);
		Play.Put(enemy, Play.aloft - new Vector3(0, 0, 20), 0);
		// The enemy, 20 units toward -z, fires its primary directly rather than through input.
		enemy.aircraft.Fire(WeaponStandV2.primary);
		Play.Do("wait 0.1");
		Assert.True(ship.aircraft.health < hp);
		Assert.Contains("InterfacePanel/HitDevries", Play.Show());
		float hit = ship.aircraft.health;
		// A second later the hit overlay is gone and health has climbed above its value right
		// after the hit, which shows regeneration.
		Play.Do("wait 1");
		Assert.DoesNotContain("InterfacePanel/HitDevries", Play.Show());
		Assert.True(ship.aircraft.health > hit);

		// Going by the 1e6 calls in BattleTests, the argument is damage, so this leaves 20 health
		// and should start the fire.
		ship.aircraft.AlterHealth(ship.aircraft.health - 20);
		Assert.True(ship.aircraft.spawnedFire);
		// The effect is found as "Fire(Clone)" because Instantiate names a copy after its original
		// plus "(Clone)".
		Assert.True(ship.transform.FindChild("Fire(Clone)").GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void FlyingIntoARockKillsAndReopensTheVehiclePanel()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		Play.Put(ship, new Vector3(-250, 0, 30), 0);
		Play.Do("wait 0.1");
		Assert.True(ship == null);
		string screen = Play.Show();
		// The respawn countdown shows 4 and no InterfacePanel line remains, so the flight HUD is
		// closed.
		Assert.Contains("RespawnLabel: label \"Respawn in 4\"", screen);
		Assert.DoesNotContain("InterfacePanel/", screen);
	}

	[Fact]
	public void ACapitalShipKillsOnContactAndOtherShipsHurt()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		Player enemy = Play.Npc(Factions.Blue);
		float hp = ship.aircraft.health;
		Play.Put(ship, Play.aloft, 0);
		Play.Put(enemy, Play.aloft, 0);
		Play.Do("wait 0.1");
		// Sharing a spot with the enemy hurts the ship without killing it.
		Assert.True(ship.aircraft.health < hp);

		Play.Put(ship, new Vector3(0, 0, 660), 0);
		Play.Do("wait 0.1");
		// At (0, 0, 660) the ship is destroyed within 0.1 seconds and one death is counted.
		Assert.True(ship == null);
		Assert.Equal(1, Play.Manager.GetLocalPlayer().deaths);
	}

	[Fact]
	public void ShootingDownAnAllyIsABetrayalThatCostsAKill()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		Player ally = Play.Npc(Factions.Red);
		string name = Play.Manager.GetGamePlayer(ally.GetID()).npcName;
		// Brings the ally to its last point of health, so one burst of fire from 40 units finishes
		// it and the kill count drops from 0 to -1.
		ally.aircraft.AlterHealth(ally.aircraft.health - 1);
		Play.Put(ship, Play.aloft, 0);
		Play.Put(ally, Play.aloft + new Vector3(0, 0, 40), 0);
		Play.Do("key Mouse0", "wait 0.1");
		Assert.True(ally == null);
		Assert.Equal(-1, Play.Manager.GetLocalPlayer().kills);
		Assert.Contains("PlayerKilledLabel: label \"Betrayed " + name + "!\"", Play.Show());
	}
}
