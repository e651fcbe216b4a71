/*
 * Checks NPC pilots in a match the local player has launched into: chasing and firing, heading for
 * the enemy capital, avoiding a rock, and respawning. Alone picks an NPC and places it so that the
 * test controls its surroundings.
 */
using System.Linq;
using UnityEngine;
using Offworld;
using Xunit;

// NPC pilots.
public class NpcTests
{
	// Two ships alone at the edge of the field, where no other pilot looks.
	static Player Alone(Factions side, Vector3 position)
	{
		// The y below 500 skips ships already lifted, such as earlier Alone picks at 990, so two
		// calls never return the same ship.
		Player npc = Play.All<Player>().First(p => p.IsNPC() && p.GetFaction() == side && p.transform.position.y < 500);
		Play.Put(npc, position, 0);
		return npc;
	}

	[Theory]
	[InlineData(AircraftWeapons.TriCannon)]
	[InlineData(AircraftWeapons.LongGun)]
	public void APilotFollowsTheEnemyAheadAndFiresWhenLinedUp(AircraftWeapons primary)
	{
		Play.Fly("RoyalSelectButton");
		// The hunter is chosen by the primary in socket 0, so each case tests one weapon.
		Player hunter = Play.All<Player>().First(p => p.IsNPC() && p.GetFaction() == Factions.Red && p.aircraft.weaponSockets[0].aircraftWeapon == primary);
		Play.Put(hunter, new Vector3(0, 990, 0), 0);
		// Both ships sit at y 990, within the 1000 range the NPCs chase, with the prey 80 ahead of
		// the hunter along z.
		Player prey = Alone(Factions.Blue, new Vector3(0, 990, 80));
		Play.Do("wait 1.5");
		Assert.True(prey == null || prey.aircraft.health < prey.aircraft.maxHealth);
		// The hunter has kept within 150 of its prey.
		Assert.InRange(Vector3.Distance(hunter.transform.position, prey.transform.position), 0, 150);
	}

	[Fact]
	public void APilotWithNobodyNearGoesForTheEnemyCapital()
	{
		Play.Fly("RoyalSelectButton");
		Player npc = Alone(Factions.Red, new Vector3(0, 990, 0));
		Play.Do("wait 3");
		Vector3 toCapital = new Vector3(0, 0, 700) - npc.transform.position;
		// A dot product above 0.5 means the ship points within 60 degrees of the Blue capital at
		// (0, 0, 700).
		Assert.True(Vector3.Dot(npc.transform.forward, toCapital.normalized) > 0.5f);
	}

	[Fact]
	public void APilotSteersAwayFromARockOnItsWay()
	{
		Play.Fly("RoyalSelectButton");
		Player npc = Alone(Factions.Red, new Vector3(-250, 0, -60));
		Alone(Factions.Blue, new Vector3(-250, 0, 200));
		Play.Do("wait 3");
		Assert.True(npc != null);
		// The NPC stays more than 27 away from (-250, 0, 50), which lies between it and its Blue
		// target.
		Assert.True(Vector3.Distance(npc.transform.position, new Vector3(-250, 0, 50)) > 27);
	}

	[Fact]
	public void DeadPilotsComeBackFromTheirCapitalWhileTheTeamHasReinforcements()
	{
		Play.Fly("RoyalSelectButton");
		GameManager manager = Play.Manager;
		Player npc = Play.Npc(Factions.Blue);
		GameManager.GamePlayer pilot = manager.GetGamePlayer(npc.GetID());
		npc.aircraft.AlterHealth(1000);
		Play.Do("wait 0.1");
		Assert.True(pilot.player == null, "pilots come back in rounds, 12 s apart");

		int reinforcements = manager.GetTeamResources(Factions.Blue);
		// Each Blue NPC's ship is recorded now, so that respawns can be counted later as changed
		// ships.
		var ships = manager.GetGamePlayerList().Where(g => g.isNPC && g.faction == Factions.Blue).ToDictionary(g => g.ID, g => g.player);
		Play.Do("wait 6.6");
		Assert.True(pilot.player != null && pilot.player != npc);
		Assert.InRange(Vector3.Distance(pilot.player.transform.position, new Vector3(0, 0, 700)), 0, 100);
		int back = ships.Count(s => manager.GetGamePlayer(s.Key).player != null && manager.GetGamePlayer(s.Key).player != s.Value);
		// Reinforcements fall by exactly the number of NPCs that came back.
		Assert.Equal(reinforcements - back, manager.GetTeamResources(Factions.Blue));

		manager.LocalCapitalShipDamage((int)Factions.Blue, 1e6f);
		pilot.player.aircraft.AlterHealth(1000);
		Play.Do("wait 13");
		// With the capital gone, the pilot is still dead after a full round.
		Assert.True(pilot.player == null);
	}
}
