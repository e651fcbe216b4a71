/*
 * Checks pausing, targeting, the score table, full screen and leaving a match. Key, click and
 * focus commands go through Play.Do, and the result is read from game state, Time.timeScale,
 * Screen.fullScreen, PlayerPrefs and the text of Play.Show. A pause is seen both as a ship that
 * stays put while time passes and as a PausePanel on screen.
 */
using System.Linq;
using UnityEngine;
using Offworld;
using Xunit;

// Pause, targeting, full screen and leaving.
public class ControlTests
{
	/// <summary>
	/// A loadout button counts as chosen when its Checkmark child's UISprite is enabled; a button
	/// without that child makes FindChild return null and the test fail on a null reference.
	/// </summary>
	static bool Checked(GameObject button)
	{
		return button.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled;
	}

	[Fact]
	public void EscapePausesWithTheLoadoutAndSettingsAndContinueResumes()
	{
		Player ship = Play.Fly("RoyalSelectButton", "click SelectShipButton", "click FighterButton");
		Play.Do("key Escape");
		Vector3 at = ship.transform.position;
		Play.Do("wait 1");
		// Exact equality after a second of waiting shows that the paused game does not move the
		// ship at all.
		Assert.Equal(at, ship.transform.position);
		InterfaceScript ui = Play.Find<InterfaceScript>();
		// Choosing the fighter leaves Mines and Sniper checked for its other two slots.
		Assert.True(Checked(ui.FighterButton) && !Checked(ui.DestroyerButton));
		Assert.True(Checked(ui.MinesButton) && !Checked(ui.BoostButton));
		Assert.True(Checked(ui.SniperButton) && !Checked(ui.TriCannonButton));
		string screen = Play.Show();
		Assert.Contains("(paused)", screen);
		Assert.Contains("PausePanel/MuteButton: checkbox on", screen);

		Play.Do("click MuteButton", "click YInvertButton");
		Assert.False(OffworldData.playAudio);
		// One click from the starting setting stores -1 under "yInvert".
		Assert.Equal(-1, PlayerPrefs.GetInt("yInvert"));
		Play.Do("click ContinueButton", "wait 1");
		Assert.NotEqual(at, ship.transform.position);
		Assert.Contains("InterfacePanel/HealthPanel", Play.Show());
	}

	[Fact]
	public void JoystickOrLostFocusPauseInFlightOnlyAndMenuLeaves()
	{
		Play.Match("RoyalSelectButton");
		Play.Do("key Escape");
		// Escape during the opening wait, before Space launches a ship, must not pause.
		Assert.DoesNotContain("PausePanel", Play.Show());
		Play.Do("wait 6", "key Space", "wait 0.1", "key joystick button 6");
		// In flight, joystick button 6 pauses by dropping timeScale to 0.
		Assert.Equal(0, Time.timeScale);
		// Losing window focus after continuing opens the pause panel again.
		Play.Do("click ContinueButton", "focus off");
		Assert.Contains("PausePanel/ContinueButton", Play.Show());
		Play.Do("click MenuButton", "wait 0.1");
		// Leaving through the menu must put timeScale back to 1, or time would stay stopped.
		Assert.Equal(1, Time.timeScale);
		Assert.Contains("== menu", Play.Show());
	}

	[Fact]
	public void TCyclesEnemyTargetsAndMarkersAreDrawn()
	{
		Play.Fly("RoyalSelectButton");
		GameManager manager = Play.Manager;
		Play.Do("key T", "wait 0.02");
		Player first = manager.targetedPlayer;
		Assert.Equal(Factions.Blue, first.GetFaction());
		// The marker depends on the target's ship choice: HeavyTarget for Ship.Heavy, LightTarget
		// for any other.
		string mark = manager.GetGamePlayer(first.GetID()).aircraftChoice == Ship.Heavy ? "HeavyTarget" : "LightTarget";
		string screen = Play.Show();
		Assert.Contains(": " + mark, screen);
		Assert.Contains("RGBA(0, 0.5, 1, 0.5): RegularTarget", screen);
		Play.Do("key joystick button 4", "wait 0.02");
		// Joystick button 4 steps to a different target, still on the enemy side.
		Assert.NotEqual(first, manager.targetedPlayer);
		Assert.Equal(Factions.Blue, manager.targetedPlayer.GetFaction());
	}

	[Fact]
	public void TheScoreTableIsDrawnWhileSet()
	{
		Play.Fly("NinjaSelectButton");
		GameManager manager = Play.Manager;
		manager.showScoreScreen = true;
		Play.Do("wait 0.02");
		Assert.Contains("RGBA(0, 0.4, 1, 1): " + PhotonNetwork.player.name, Play.Show());
		Assert.Equal(20, GUI.drawn.Count(l => l.StartsWith("Label (100, ")));
	}

	[Fact]
	public void CtrlEnterTogglesFullScreenAndBackspaceLeaves()
	{
		Play.Match("RoyalSelectButton");
		Play.Do("key LeftControl+Return");
		Assert.True(Screen.fullScreen);
		// Return without Control leaves full screen as it was; a second Control+Return turns it
		// off before Backspace leaves for the menu.
		Play.Do("key Return");
		Assert.True(Screen.fullScreen);
		Play.Do("key LeftControl+Return", "key Backspace", "wait 0.1");
		Assert.False(Screen.fullScreen);
		Assert.Contains("== menu", Play.Show());
	}
}
