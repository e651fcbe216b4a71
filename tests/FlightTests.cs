/*
 * Flies the local ship and checks steering, the Y-invert setting, the edge of the field and
 * primary fire in FlightTests, and the secondary weapons in WeaponJobTests. Input goes through
 * Play.Do, positions through Play.Put. Ships keep moving between steps, so targets are placed
 * again before every step, either in a loop in the test or through Follow, to keep them at a fixed
 * spot ahead of the ship.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Offworld;
using Xunit;

// Flying, weapons, damage and death.
public class FlightTests
{
	[Fact]
	public void MouseSteersKeysTiltAndThrottleAndTheCameraFollows()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		float y = ship.transform.position.y;
		Play.Do("axis Mouse Y 1", "wait 2");
		Assert.True(ship.transform.position.y > y + 5, "a first run flies with the Y axis inverted: the mouse climbs");
		Play.Do("hold W 1");
		// Holding W for a second reaches maximumSpeed exactly, and S for two seconds reaches
		// minimumSpeed, so speed is clamped to that range.
		Assert.Equal(ship.aircraft.maximumSpeed, ship.aircraft.speed);
		Play.Do("hold S 2");
		Assert.Equal(ship.aircraft.minimumSpeed, ship.aircraft.speed);
		Play.Do("hold A 0.5");
		// Half a second of A rolls the ship to a z Euler angle between 1 and 90 degrees.
		Assert.InRange(ship.transform.eulerAngles.z, 1, 90);
		Assert.InRange(Vector3.Distance(Camera.main.transform.position, ship.transform.position), 5, 40);
	}

	[Fact]
	public void YInvertSettingTurnsTheMouseAround()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		// The click flips the first-run default, so OffworldData.yInvert is false and the same
		// mouse input now dives.
		Play.Do("key Escape", "click YInvertButton", "click ContinueButton");
		Assert.False(OffworldData.yInvert);
		float y = ship.transform.position.y;
		Play.Do("axis Mouse Y 1", "wait 2");
		Assert.True(ship.transform.position.y < y - 5);
	}

	[Fact]
	public void AShipThatLeavesTheFieldIsLost()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		// At z 1199 the ship is past the edge of the field and is destroyed within 0.1 seconds.
		Play.Put(ship, new Vector3(0, 0, 1199), 0);
		Play.Do("wait 0.1");
		Assert.True(ship == null);
	}

	[Fact]
	public void PrimaryHitsAnEnemyShipAndTheKillIsCreditedByName()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		Player enemy = Play.Npc(Factions.Blue);
		string name = Play.Manager.GetGamePlayer(enemy.GetID()).npcName;
		// At most 60 bursts of 0.2 seconds, 12 seconds in all; both ships are put back each round
		// so the enemy stays 60 units ahead along z.
		for (int i = 0; i < 60 && enemy != null; i++)
		{
			Play.Put(ship, Play.aloft, 0);
			Play.Put(enemy, Play.aloft + new Vector3(0, 0, 60), 0);
			Play.Do("hold Mouse0 0.2");
		}
		Assert.True(enemy == null);
		string screen = Play.Show();
		Assert.Contains("PlayerKilledLabel: label \"" + name + "!\"", screen);
		Assert.Contains("CapitalInfoPanelKills/KillsLabel: label \"1\"", screen);
		Assert.Contains(Play.All<ParticleBase>(), e => e.name.StartsWith("ExpolosionShip"));
	}
}

public class WeaponJobTests
{
	/// <summary>
	/// Moves the enemy to a point ahead units along the ship's forward every 0.02 seconds for the
	/// given time; 0.5 seconds gives about 25 steps, as float steps of 0.02f may add one.
	/// </summary>
	static void Follow(Player ship, Player enemy, float ahead, float seconds)
	{
		for (float t = 0; t < seconds; t += 0.02f)
		{
			Play.Put(enemy, ship.transform.position + ship.transform.forward * ahead, 0);
			Play.Do("wait 0.02");
		}
	}

	[Fact]
	public void MinesDropFiveThatBlowUpOnContactByProximityOrTimer()
	{
		Player ship = Play.Fly("RoyalSelectButton", "click SelectShipButton", "click FighterButton");
		Play.Put(ship, Play.aloft, 0);
		Play.Do("key Mouse1", "wait 2");
		// The fighter loadout's secondary drops five mines within two seconds.
		Assert.Equal(5, Mines().Count);

		Player enemy = Play.Npc(Factions.Blue);
		BulletMine mine = Mines()[0];
		Play.Put(enemy, mine.transform.position, 0);
		// Placed on the mine itself, the enemy sets it off by contact within two steps.
		Play.Do("wait 0.04");
		Assert.True(mine == null);
		Assert.True(enemy.aircraft.health < enemy.aircraft.maxHealth);

		Player other = Play.Npc(Factions.Blue);
		mine = Mines()[0];
		// Twenty steps of 0.02 seconds with the enemy 5 units to the side: no contact, so the mine
		// has to go off by proximity.
		for (int i = 0; i < 20; i++)
		{
			Play.Put(other, mine.transform.position + new Vector3(5, 0, 0), 0);
			Play.Do("wait 0.02");
		}
		Assert.True(mine == null);
		Assert.True(other.aircraft.health < other.aircraft.maxHealth);

		// Fourteen more seconds let the three remaining mines run out on their timers.
		Play.Do("wait 14");
		Assert.Empty(Mines());
	}

	static List<BulletMine> Mines()
	{
		return Play.All<BulletMine>().Where(m => m.transform.position.y > 1000).ToList();
	}

	[Fact]
	public void ShotgunSpraysAndSetsShipsOnFire()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		Play.Put(ship, Play.aloft, 0);
		// The target is a Blue NPC flying a HeavyAircraft; First throws if the match has none.
		Player enemy = Play.All<Player>().First(p => p.IsNPC() && p.GetFaction() == Factions.Blue && p.aircraft is HeavyAircraft);
		Play.Do("key Mouse1");
		Follow(ship, enemy, 10, 0.5f);
		Assert.True(enemy.aircraft.health < enemy.aircraft.maxHealth);
		Assert.True(enemy.aircraft.spawnedFire);
		// Both carts spray for a second and hurt by the second, not by the frame.
		Follow(ship, enemy, 10, 1.5f);
		Assert.InRange(enemy.aircraft.maxHealth - enemy.aircraft.health, 200, 250);
	}

	[Fact]
	public void BoostSpeedsUpAndRepairs()
	{
		Player ship = Play.Fly("RoyalSelectButton", "click SelectShipButton", "click FighterButton", "click SelectSecondaryButton", "click BoostButton");
		Play.Put(ship, Play.aloft, 0);
		// With 50 taken off first, health above 60 a second later shows that the boost repaired
		// it.
		ship.aircraft.AlterHealth(50);
		Play.Do("key Mouse1", "wait 1");
		Assert.True(ship.aircraft.speed > ship.aircraft.maximumSpeed);
		Assert.True(ship.aircraft.health > 60);
	}

	[Fact]
	public void FlameThrowerAndSmokeWorkOnAnyWeaponPrefab()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		Play.Put(ship, Play.aloft, 0);
		GameObject flame = (GameObject)Object.Instantiate(Resources.Load("Weapons/FlameThrower"));
		GameObject smoke = (GameObject)Object.Instantiate(Resources.Load("Weapons/Smoke"));
		// The chained assignment gives both copies the ship's transform as parent, keeping their
		// world positions; only the flame is then moved 2 units ahead in the ship's local space.
		flame.transform.parent = smoke.transform.parent = ship.transform;
		flame.transform.localPosition = new Vector3(0, 0, 2);
		Player enemy = Play.Npc(Factions.Blue);
		Play.Do("wait 0.02");
		flame.GetComponent<WeaponFlameThrower>().Fire();
		smoke.GetComponent<WeaponSmoke>().Fire();
		Follow(ship, enemy, 10, 0.2f);
		Assert.True(enemy.aircraft.spawnedFire);
		// Firing the smoke leaves one child under it, and that child is gone again after ten
		// seconds.
		Assert.Equal(1, smoke.transform.childCount);
		Play.Do("wait 10");
		Assert.Equal(0, smoke.transform.childCount);
	}
}
