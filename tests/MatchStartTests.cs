/*
 * Drives the start of a single-player match the way a player does, then checks the host's printed
 * dump and the GameManager state. Each test first resets everything through Play.Start or
 * Play.Match, and then sends click, key and wait lines. The tests cover the circling camera and
 * the NPC fill before a side is picked, the loadout pickers on the vehicle select panel, launching
 * from the previewed dock, and the respawn countdown and its cost. Ships and Respawn turn the dump
 * into counts and into expected label lines.
 */
using System.Linq;
using UnityEngine;
using Offworld;
using Xunit;

public class MatchStartTests
{
	/// <summary>
	/// The trailing slash lets a child path be appended directly, giving full dump paths such as
	/// "VehicleSelectPanel/SelectShipButton/Label".
	/// </summary>
	const string Panel = "VehicleSelectPanel/";

	static int Ships(string[] shown, string side)
	{
		// A line such as "ship Ace (Blue, you)" counts for "Blue". With an empty side, any ship
		// line that contains " (" matches, so Ships(shown, "") counts every ship.
		return shown.Count(l => l.StartsWith("ship ") && l.Contains(" (" + side));
	}

	static string Respawn(string label)
	{
		// The label text is wrapped in quotes, because the dump prints label values that way.
		return Panel + "RespawnPanel/RespawnLabel: label \"" + label + "\"";
	}

	[Fact]
	public void CameraCirclesWhileNpcsFillBothTeamsUntilASideIsPicked()
	{
		Play.Start();
		// No side is picked here, so the match keeps running with NPCs only.
		Play.Do("click PlayButton", "wait 6");
		Transform camera = Camera.main.transform;
		float angle = camera.eulerAngles.y;
		string[] field = MenuTests.Shows();
		// Before a pick, each side is filled to 16 ships.
		Assert.Equal(16, Ships(field, "Red"));
		Assert.Equal(16, Ships(field, "Blue"));
		// Red ships sit at negative z and Blue ships at zero or positive z.
		Assert.All(Play.All<Player>(), p => Assert.Equal(p.GetFaction() == Factions.Red, p.transform.position.z < 0));
		// The camera orbits about 900 units from the origin. The check is to one decimal place.
		Assert.Equal(900, camera.position.magnitude, 1);
		Play.Do("wait 1");
		// One second later the yaw has grown by 3, so the camera turns 3 degrees a second.
		Assert.Equal(angle + 3, camera.eulerAngles.y, 1);

		Play.Do("click NinjaSelectButton");
		// After the pick, the heavy ship icon is the default, and the ship lines vanish from the
		// dump.
		string[] picked = MenuTests.Shows(Panel + "SelectShipButton/Background: sprite Ninja_Heavy_Icon");
		Assert.Equal(0, Ships(picked, ""));
		Assert.DoesNotContain(picked, l => l.StartsWith("FactionSelectPanel"));
		Assert.Contains(picked, l => l.StartsWith("CapitalInfoPanel/PlayerCapital"));
		// The Ninja button puts the local player on Blue.
		Assert.Equal(Factions.Blue, Play.Manager.GetLocalPlayer().faction);

		Play.Do("wait 5.5");
		field = MenuTests.Shows();
		Assert.Equal(16, Ships(field, "Red"));
		// Blue now has one ship fewer than Red, so the local player's pick takes one Blue place
		// before they launch.
		Assert.Equal(15, Ships(field, "Blue"));
	}

	[Fact]
	public void BeforeASideIsPickedShotsHurtTargetingWaitsAndALostCapitalEndsTheMatch()
	{
		Play.Start();
		// Eleven seconds pass with no side picked, so the NPCs are well into the fight.
		Play.Do("click PlayButton", "wait 11");
		Player red = Play.Npc(Factions.Red);
		Player blue = Play.Npc(Factions.Blue);
		// Play.aloft is above the height the NPCs chase, so the two placed ships are left alone.
		// Blue is 40 units further along z than Red.
		Play.Put(red, Play.aloft, 0);
		Play.Put(blue, Play.aloft + new Vector3(0, 0, 40), 0);
		red.aircraft.Fire(WeaponStandV2.primary);
		Play.Do("wait 0.3", "key T");
		// Blue may already be destroyed, which Unity's == reports as null, or else damaged. Either
		// shows that the shot landed even though no side was picked.
		Assert.True(blue == null || blue.aircraft.health < blue.aircraft.maxHealth);

		// The Blue capital is wrecked and every Blue ship is brought down. AlterHealth(1000) is
		// the way these tests destroy a ship.
		Play.Manager.LocalCapitalShipDamage((int)Factions.Blue, 1e6f);
		foreach (Player ship in Play.All<Player>().Where(p => p.GetFaction() == Factions.Blue))
			ship.aircraft.AlterHealth(1000);
		Play.Do("wait 0.1");
		// Red is the Royal side, so its win prints this message.
		MenuTests.Shows("GameOverPanel/GameOverDesc: label \"The Royal family is victorious!\"");
		Play.Do("click RestartButton", "wait 0.1");
		// Restart goes back to the side pickers, with no game-over panel left in the dump.
		Assert.DoesNotContain(MenuTests.Shows("FactionSelectPanel/RoyalSelectButton: button"), l => l.StartsWith("GameOverPanel"));
		// Play.output holds everything printed since Play.Start, so this covers the whole test.
		Assert.DoesNotContain(Play.output, l => l.Contains("Exception"));
	}

	[Fact]
	public void LoadoutPickersShowTheChoiceAndTheShipFliesIt()
	{
		Play.Match("NinjaSelectButton");
		Play.Do("click SelectShipButton");
		// The destroyer is the checked default, and the fighter entry shows the light icon
		// unchecked.
		MenuTests.Shows(Panel + "ClassSelectPanel/DestroyerButton/Checkmark: sprite Checkmark",
			Panel + "ClassSelectPanel/FighterButton/Checkmark: sprite Checkmark (off)",
			Panel + "ClassSelectPanel/FighterButton/Background: sprite Ninja_Light_Icon");

		Play.Do("click FighterButton", "click SelectPrimaryButton");
		// Picking the fighter changes the secondary label to Mines. The primary picker then shows
		// Sniper as checked.
		MenuTests.Shows(Panel + "SelectShipButton/Background: sprite Ninja_Light_Icon",
			Panel + "SelectShipButton/Label: label \"Fighter\"",
			Panel + "SelectSecondaryButton/Label: label \"Mines\"",
			Panel + "PrimarySelectPanel/TriCannonButton/Checkmark: sprite Checkmark (off)",
			Panel + "PrimarySelectPanel/SniperButton/Checkmark: sprite Checkmark");

		Play.Do("click TriCannonButton", "click SelectSecondaryButton");
		// The primary button's icon object keeps the name SniperIcon while it shows the IconTri
		// sprite.
		string[] shown = MenuTests.Shows(Panel + "SelectPrimaryButton/SniperIcon: sprite IconTri",
			Panel + "SelectPrimaryButton/Label: label \"Tri-GUN\"",
			Panel + "SecondarySelectPanel/SecondaryLightPanel/MinesButton/Checkmark: sprite Checkmark");
		// Only the light class's secondary panel is shown for a fighter.
		Assert.DoesNotContain(shown, l => l.Contains("SecondaryHeavyPanel"));

		Play.Do("click BoostButton");
		MenuTests.Shows(Panel + "SelectSecondaryButton/SmokeIcon: sprite IconBoost", Panel + "SelectSecondaryButton/Label: label \"Boost\"");

		Play.Do("wait 6", "key Space", "wait 0.1");
		Assert.Equal(Ship.Light, Play.You.aircraft.shipType);
		// A launched fighter carries the picked primary and secondary, in socket order.
		Assert.Equal(new[] { AircraftWeapons.TriCannon, AircraftWeapons.Boost }, Play.You.aircraft.weaponSockets.Select(s => s.aircraftWeapon));
	}

	[Fact]
	public void EachClassRemembersItsLastSecondary()
	{
		Play.Match("RoyalSelectButton");
		Play.Do("click SelectShipButton", "click FighterButton", "click SelectSecondaryButton", "click BoostButton",
			"click SelectShipButton", "click DestroyerButton");
		// The destroyer shows its own default, Shotgun, rather than the Boost picked for the
		// fighter.
		MenuTests.Shows(Panel + "SelectSecondaryButton/Label: label \"Shotgun\"");

		Play.Do("click SelectSecondaryButton", "click FlameButton", "click SelectShipButton", "click FighterButton");
		// Going back to the fighter restores its Boost.
		MenuTests.Shows(Panel + "SelectSecondaryButton/Label: label \"Boost\"");

		Play.Do("click SelectShipButton", "click DestroyerButton", "wait 6", "key Space");
		// The launched destroyer keeps the secondary picked for it, which every socket after the
		// first carries as FloatingMines.
		Assert.All(Play.You.aircraft.weaponSockets.Skip(1), s => Assert.Equal(AircraftWeapons.FloatingMines, s.aircraftWeapon));
	}

	[Fact]
	public void NoLoadoutChangeWhileFlyingButAgainAfterDeath()
	{
		Play.Match("RoyalSelectButton");
		Play.Do("wait 6", "key Space", "wait 0.1", "click FighterButton");
		// While flying, the pickers are hidden, so the host refuses the click.
		Assert.Contains("no active button \"FighterButton\"", Play.output);

		// The handler refuses the pickers too, were one reached while flying.
		InterfaceScript ui = Play.Find<InterfaceScript>();
		// OnButton is called directly, bypassing the host's check for an active button.
		foreach (GameObject button in new[] { ui.FighterButton, ui.TriCannonButton, ui.FlameButton })
			ui.OnButton(button);
		GameManager manager = Play.Manager;
		// Nothing has changed from the defaults: Heavy, LongGun and ArrowCart.
		Assert.Equal(Ship.Heavy, manager.playerShip);
		Assert.Equal(AircraftWeapons.LongGun, manager.playerPrimaryWeapon);
		Assert.Equal(AircraftWeapons.ArrowCart, manager.playerSecondaryWeapon);

		Play.You.aircraft.AlterHealth(1000);
		// Once the ship is destroyed, the pickers work again.
		Play.Do("wait 0.1", "click SelectShipButton", "click FighterButton");
		Assert.Equal(Ship.Light, manager.playerShip);
	}

	[Fact]
	public void SpaceLaunchesTheChosenShipFromThePreviewedDock()
	{
		Play.Match("RoyalSelectButton");
		Play.Do("click SelectShipButton", "click FighterButton", "wait 6");
		// The clone of the light preview marks the dock. The camera looks at it from 15 to 25
		// units away.
		GameObject preview = GameObject.Find("Royal_LightPreview(Clone)");
		Vector3 dock = preview.transform.position;
		Assert.InRange(Vector3.Distance(Camera.main.transform.position, dock), 15, 25);
		MenuTests.Shows(Respawn("Spacebar to Respawn"));

		Play.Do("key Space");
		Player you = Play.You;
		// The ship appears exactly at the dock, and the camera follows it at once.
		Assert.Equal(dock, you.transform.position);
		Assert.Equal(you.transform, Camera.main.GetComponent<NewCamera>().target);
		Play.Do("wait 0.1");
		Assert.Equal(Ship.Light, you.aircraft.shipType);
		// Unity's == reports the destroyed preview as null.
		Assert.True(preview == null);
		string[] shown = MenuTests.Shows("InterfacePanel/ObjectivePanel/PlayerNameLabel: label \"Destroy all enemies!\"",
			"InterfacePanel/Reticule: sprite Reticule");
		// No vehicle select line is left once the ship is flying.
		Assert.DoesNotContain(shown, l => l.StartsWith(Panel));
	}

	[Fact]
	public void CountdownRoundsToThePromptAndSpaceOrJumpWaitsForZero()
	{
		Play.Match("NinjaSelectButton");
		// Space pressed during the countdown does nothing, and the player stays unspawned.
		Play.Do("wait 1", "key Space");
		MenuTests.Shows(Respawn("Respawn in 4"));
		Assert.Null(Play.Manager.GetLocalPlayer().player);

		// 0.52 s left shows 1, 0.48 s already shows the prompt, yet Space still waits for zero.
		Play.Do("wait 3.46");
		// In total 4.46 s have passed since the pick.
		MenuTests.Shows(Respawn("Respawn in 1"));
		Play.Do("wait 0.04");
		MenuTests.Shows(Respawn("Spacebar to Respawn"));
		Play.Do("key Space");
		Assert.Null(Play.Manager.GetLocalPlayer().player);

		// At zero, the Jump key spawns the ship just as Space would.
		Play.Do("wait 0.5", "key Jump");
		Assert.NotNull(Play.Manager.GetLocalPlayer().player);
	}

	[Fact]
	public void RespawnCostsAReinforcementOnlyAfterTheGraceTime()
	{
		Play.Match("RoyalSelectButton");
		GameManager manager = Play.Manager;
		Play.Do("wait 5.5", "key Space", "wait 0.1");
		// 84 equals the starting reinforcements, so this first launch 5.5 s after the pick is
		// free.
		Assert.Equal(84, manager.GetTeamResources(Factions.Red));

		// After a death the countdown starts again from 4.
		Play.You.aircraft.AlterHealth(1000);
		Play.Do("wait 0.1");
		MenuTests.Shows(Respawn("Respawn in 4"));
		// A full 4 s runs the countdown down to zero.
		Play.Do("wait 4");
		int before = manager.GetTeamResources(Factions.Red);
		Play.Do("key Space");
		Assert.NotNull(manager.GetLocalPlayer().player);
		// This later respawn takes exactly one reinforcement.
		Assert.Equal(before - 1, manager.GetTeamResources(Factions.Red));
	}
}
