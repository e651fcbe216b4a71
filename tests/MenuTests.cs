/*
 * Checks the main menu: switching panels, the name field, the mute toggle, the start of a match,
 * and being sent back from the game scene. Shows is shared with the other test classes. It asserts
 * that expected lines appear in a fresh dump and returns every line of that dump.
 */
using System.Linq;
using UnityEngine;
using Offworld;
using Xunit;

public class MenuTests
{
	// Asserts that `show` prints each of the lines (without their indent); returns all it printed.
	public static string[] Shows(params string[] lines)
	{
		// Play.Show returns only the lines printed during this dump. Trimming drops the indent, so
		// expected lines can be written flat.
		string[] shown = Play.Show().Split('\n').Select(l => l.Trim()).ToArray();
		foreach (string line in lines)
			Assert.Contains(line, shown);
		return shown;
	}

	[Fact]
	public void MenuSwitchesPanelsOpensTheSiteAndQuits()
	{
		Play.Start();
		string[] menu = Shows("MenuUI/MenuPanel/PlayButton: button", "MenuUI/MenuPanel/PlayerNameInput: input \"Player\"",
			"MenuUI/LogoPanel/CyveriaLogo: button");

		Play.Do("click HowToButton");
		string[] howTo = Shows("MenuUI/HowToPanel/BackButton: button");
		// The how-to panel replaces the menu and the logo.
		Assert.DoesNotContain(howTo, l => l.StartsWith("MenuUI/MenuPanel") || l.StartsWith("MenuUI/LogoPanel"));

		Play.Do("click BackButton", "click CreditsButton");
		string[] credits = Shows("MenuUI/CreditsPanel/BackButton: button");
		Assert.DoesNotContain(credits, l => l.StartsWith("MenuUI/HowToPanel") || l.StartsWith("MenuUI/MenuPanel"));

		Play.Do("click BackButton");
		// The first line is the dump's header, so it is skipped. The remaining lines must match
		// the first menu dump exactly, in order.
		Assert.Equal(menu.Skip(1), Shows().Skip(1));

		Play.Do("click CyveriaLogo", "click QuitButton");
		// Engine.output collects these calls into Play.output instead of running them.
		Assert.Contains("Application.OpenURL: http://studio-site.example/", Play.output);
		Assert.Contains("Application.Quit", Play.output);
	}

	[Fact]
	public void SubmittedNameIsSavedAndFliesAsTheNetworkName()
	{
		Play.Start();
		Play.Do("type Ace");
		Assert.Equal("Ace", PhotonNetwork.playerName);

		// The game started again reads the saved name.
		Host.Start();
		Shows("MenuUI/MenuPanel/PlayerNameInput: input \"Ace\"");
		Play.Do("click PlayButton", "wait 0.5", "click NinjaSelectButton", "wait 6", "key Space");
		string[] shown = Shows("InterfacePanel/PlayerKillPanel/PlayerNameLabel: label \"Ace\"");
		Assert.Contains(shown, l => l.StartsWith("ship Ace (Blue, you)"));
	}

	[Fact]
	public void MuteTogglesTheMusicAndCarriesIntoTheMatchAndBack()
	{
		Play.Start();
		Play.Do("click MuteButton");
		Shows("MenuUI/MenuPanel/MuteButton: checkbox off");
		// The menu uses the CameraMain object, and the match uses Camera.
		Assert.True(GameObject.Find("CameraMain").audio.mute);

		Play.Do("click PlayButton", "wait 0.5", "click RoyalSelectButton");
		Assert.True(GameObject.Find("Camera").audio.mute);
		Shows("VehicleSelectPanel/MuteButton: checkbox off");

		Play.Do("click MuteButton");
		Shows("VehicleSelectPanel/MuteButton: checkbox on");
		Assert.False(GameObject.Find("Camera").audio.mute);

		// Backspace returns to the menu, and the unmuted state carries back with it.
		Play.Do("key Backspace", "wait 0.1");
		Shows("MenuUI/MenuPanel/MuteButton: checkbox on");
		Assert.False(GameObject.Find("CameraMain").audio.mute);
	}

	[Fact]
	public void PlayOpensASinglePlayerMatch()
	{
		Play.Start();
		Play.Do("click PlayButton", "wait 0.5");
		string[] game = Shows("FactionSelectPanel/NinjaSelectButton: button", "FactionSelectPanel/RoyalSelectButton: button");
		Assert.StartsWith("== game", game[0]);
		Assert.False(OffworldData.multiplayer);
		// A fresh match starts with the Red capital at 30000 health and 84 reinforcements.
		Assert.Contains(game, l => l.StartsWith("CapitalShip(Red) health 30000, reinforcements 84"));
	}

	[Fact]
	public void GameSceneOpenedWithoutTheMenuSendsThePlayerBack()
	{
		Play.Start();
		// Play.Start left startFromMenu false, so opening level 1 directly returns to the menu
		// within 0.1 s.
		Engine.LoadLevel(1);
		Play.Do("wait 0.1");
		Assert.StartsWith("== menu", Shows("MenuUI/MenuPanel/PlayButton: button")[0]);
	}
}
