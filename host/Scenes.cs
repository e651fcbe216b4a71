// What the Unity scene and prefab files would hold, built in code with blank placeholder art:
// level 0 "menu", level 1 "game" and every prefab the scripts load from Resources.
using System;
using UnityEngine;
using Offworld;

/// <summary>
/// Builds the two levels and the UI hierarchy the scripts expect, then wires the panels and buttons
/// into their script fields. Prefab registration is left to Prefabs.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// These are static initializers, so both layers are computed before Prefabs first reads them
	/// through Scenes.
	/// </summary>
	public static int terrainAlertLayer = Layer(LayerMasks.terrainAlert);
	public static int collisionAlertLayer = Layer(LayerMasks.collisionAlert);

	static int Layer(LayerMasks mask)
	{
		// Turns a one-bit mask into its layer number: terrainAlert is 1<<8 = 256, and log2 gives
		// 8; collisionAlert 512 gives 9.
		return (int)Math.Log2((int)mask);
	}

	public static void Register()
	{
		// The levels are added in this order, menu then game.
		Engine.AddLevel("menu", Menu);
		Engine.AddLevel("game", Game);
		Prefabs.Register();
	}

	public static GameObject Make(string name, GameObject parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			// A child is reset to its parent's origin. Components are added in the order given.
			go.transform.localPosition = Vector3.zero;
		}
		foreach (Type t in components)
			go.AddComponent(t);
		return go;
	}

	public static GameObject Button(string name, GameObject parent)
	{
		GameObject go = Make(name, parent);
		// Registering the object in Host.buttons is what makes it clickable by the host and listed
		// by Show.
		Host.buttons.Add(go);
		return go;
	}

	static GameObject Label(string name, GameObject parent, string text)
	{
		GameObject go = Make(name, parent, typeof(UILabel));
		go.GetComponent<UILabel>().text = text;
		return go;
	}

	// A texture with blank placeholder art.
	static GameObject Texture(string name, GameObject parent)
	{
		GameObject go = Make(name, parent, typeof(UITexture));
		// The texture comes from "Interface/<name>". If Load returns null, mainTexture stays null
		// and Show leaves the texture out.
		go.GetComponent<UITexture>().mainTexture = (Texture2D)Resources.Load("Interface/" + name);
		return go;
	}

	static GameObject Sprite(string name, GameObject parent, string sprite, Type type)
	{
		GameObject go = Make(name, parent, type);
		// type must be UISprite or a subclass. Otherwise GetComponent returns null and this line
		// throws.
		go.GetComponent<UISprite>().spriteName = sprite;
		return go;
	}

	// A button with an NGUI checkbox and its caption.
	static GameObject Checkbox(string name, GameObject parent, string text)
	{
		GameObject go = Button(name, parent);
		// UICheckbox starts checked, so "Sound On" begins on, and each click flips it.
		go.AddComponent<UICheckbox>();
		Label("Label", go, text);
		return go;
	}

	// A picker button with its background and the checkmark that shows the choice.
	static GameObject Picker(string name, GameObject parent, string background)
	{
		GameObject go = Button(name, parent);
		if (background != null)
			Sprite("Background", go, background, typeof(UISprite));
		// The checkmark is a UISlicedSprite, so Show prints it as a bar when its x scale is not 1.
		Sprite("Checkmark", go, "Checkmark", typeof(UISlicedSprite));
		return go;
	}

	static void Menu()
	{
		// global:: picks the Menu component type instead of this class's Menu method.
		GameObject camera = Make("CameraMain", null, typeof(Camera), typeof(AudioSource), typeof(Music), typeof(global::Menu));
		camera.tag = "MainCamera";

		GameObject ui = Make("MenuUI", null);
		GameObject menuPanel = Make("MenuPanel", ui);
		foreach (string b in new[] { "PlayButton", "MultiplayerButton", "HowToButton", "CreditsButton", "QuitButton" })
			Button(b, menuPanel);
		Checkbox("MuteButton", menuPanel, "Sound On");
		UIInput input = Make("PlayerNameInput", menuPanel, typeof(UIInput)).GetComponent<UIInput>();
		// Submitting the name sends OnSubmit to MenuUI, which gets FentanixMenuScrupt below.
		input.eventReceiver = ui;
		GameObject logoPanel = Make("LogoPanel", ui);
		Button("CyveriaLogo", logoPanel);
		GameObject howTo = Make("HowToPanel", ui);
		Label("HowToLabel", howTo, "Steer with the mouse, W/S speed, A/D tilt, left and right mouse button fire.");
		Button("BackButton", howTo);
		GameObject credits = Make("CreditsPanel", ui);
		Label("CreditsLabel", credits, "Credits");
		Button("BackButton", credits);

		// The menu script is added after all four panels exist, so its fields point at built
		// objects.
		FentanixMenuScrupt menu = ui.AddComponent<FentanixMenuScrupt>();
		menu.MenuPanel = menuPanel;
		menu.LogoPanel = logoPanel;
		menu.HowToPanel = howTo;
		menu.CreditsPanel = credits;
	}

	static void Game()
	{
		GameObject controller = Make("GameController", null, typeof(GameManager), typeof(PhotonView));
		controller.tag = "GameController";
		// The PhotonView observes the GameManager, as the capital ships and aircraft do with their
		// own scripts.
		controller.GetComponent<PhotonView>().observed = controller.GetComponent<GameManager>();
		GameObject camera = Make("Camera", null, typeof(Camera), typeof(NewCamera), typeof(AudioSource), typeof(Music));
		camera.tag = "MainCamera";

		// The HUD: its Start has to run before the Interface hides it.
		GameObject hud = Make("InterfacePanel", null);
		Sprite("HealthMeter", Make("HealthPanel", hud), "HealthBar", typeof(UISlicedSprite));
		GameObject killPanel = Make("PlayerKillPanel", hud, typeof(TweenAlpha), typeof(TweenScale));
		Label("PlayerNameLabel", killPanel, "");
		Label("PlayerKilledLabel", killPanel, "");
		GameObject objective = Make("ObjectivePanel", hud, typeof(TweenAlpha), typeof(TweenScale));
		Label("PlayerNameLabel", objective, "");
		Make("KillsLabel", Make("Kills", hud), typeof(TweenScale));
		Sprite("Reticule", hud, "Reticule", typeof(UISprite)).AddComponent<TweenScale>();
		GameObject hit = Texture("HitDevries", hud);
		// CapitalInfoPanelKills is built as a root object, outside the HUD.
		Label("KillsLabel", Make("CapitalInfoPanelKills", null), "0");
		InterfacePanel panel = hud.AddComponent<InterfacePanel>();
		panel.interfacePanel = hud;
		panel.hitDevries = hit;
		// The tweens are switched off so they do not advance until something calls Play, which
		// enables them again.
		foreach (UITweener t in hud.GetComponentsInChildren<UITweener>())
			t.enabled = false;

		GameObject factionPanel = Make("FactionSelectPanel", null, typeof(FactionSelectPanel));
		Button("NinjaSelectButton", factionPanel);
		Button("RoyalSelectButton", factionPanel);
		GameObject logoPanel = Make("LogoPanel", null);

		GameObject vehicles = Make("VehicleSelectPanel", null);
		Label("AvailableSpawnLabel", Make("AvailableSpawnPanel", vehicles), "");
		Label("RespawnLabel", Make("RespawnPanel", vehicles), "");
		GameObject shipButton = Button("SelectShipButton", vehicles);
		// The selection buttons open with the Ninja Destroyer, the Longshot primary and the
		// Shotgun secondary showing.
		Sprite("Background", shipButton, "Ninja_Heavy_Icon", typeof(UISprite));
		Label("Label", shipButton, "Destroyer");
		GameObject primaryButton = Button("SelectPrimaryButton", vehicles);
		Sprite("SniperIcon", primaryButton, "IconSniper", typeof(UISprite));
		Label("Label", primaryButton, "Longshot");
		GameObject secondaryButton = Button("SelectSecondaryButton", vehicles);
		Sprite("SmokeIcon", secondaryButton, "IconShotgun", typeof(UISprite));
		Label("Label", secondaryButton, "Shotgun");
		GameObject classPanel = Make("ClassSelectPanel", vehicles);
		GameObject destroyer = Picker("DestroyerButton", classPanel, "Ninja_Heavy_Icon");
		GameObject fighter = Picker("FighterButton", classPanel, "Ninja_Light_Icon");
		GameObject primaryPanel = Make("PrimarySelectPanel", vehicles);
		GameObject triCannon = Picker("TriCannonButton", primaryPanel, "IconTri");
		GameObject sniper = Picker("SniperButton", primaryPanel, "IconSniper");
		GameObject secondaryPanel = Make("SecondarySelectPanel", vehicles);
		// Heavy and light secondaries have separate panels, which InterfaceScript receives
		// separately below.
		GameObject heavyPanel = Make("SecondaryHeavyPanel", secondaryPanel);
		GameObject arrow = Picker("ArrowButton", heavyPanel, "IconShotgun");
		GameObject flame = Picker("FlameButton", heavyPanel, "IconMines");
		GameObject lightPanel = Make("SecondaryLightPanel", secondaryPanel);
		GameObject mines = Picker("MinesButton", lightPanel, "IconMines");
		GameObject boost = Picker("BoostButton", lightPanel, "IconBoost");
		Checkbox("MuteButton", vehicles, "Sound On");
		Checkbox("YInvertButton", vehicles, "Axis Inverted");

		GameObject capitalPanel = Make("CapitalInfoPanel", null);
		// One capital block per side, each with a respawn label, a health bar and a banner.
		foreach (string side in new[] { "Player", "Enemy" })
		{
			GameObject capital = Make(side + "Capital", capitalPanel);
			Label(side + "RespawnLabel", capital, "");
			Sprite("CapitalHealthBar", capital, "HealthBar", typeof(UISlicedSprite));
			Make(side + "Banner", capital, typeof(UITexture));
		}

		GameObject pausePanel = Make("PausePanel", null);
		Button("ContinueButton", pausePanel);
		GameObject menuButton = Button("MenuButton", pausePanel);
		GameObject mute = Checkbox("MuteButton", pausePanel, "Sound On");
		GameObject invert = Checkbox("YInvertButton", pausePanel, "Axis Inverted");

		GameObject gameOver = Make("GameOverPanel", null);

		GameObject ui = Make("Interface", null);
		// InterfacePanel and CapitalInfoPanel get a reference to the same InterfaceScript.
		InterfaceScript script = ui.AddComponent<InterfaceScript>();
		panel.interfacescript = script;
		CapitalInfoPanel capitalInfo = capitalPanel.AddComponent<CapitalInfoPanel>();
		capitalInfo.interfacescript = script;
		capitalInfo.capitalInfoPanel = capitalPanel;
		// Every panel and button built above is handed to the script here, before the game-over
		// children are added.
		script.InterfacePanel = hud;
		script.FactionSelectPanel = factionPanel;
		script.VehicleSelectPanel = vehicles;
		script.LogoPanel = logoPanel;
		script.GameOverPanel = gameOver;
		script.CapitalInfoPanel = capitalPanel;
		script.SecondaryHeavyPanel = heavyPanel;
		script.SecondaryLightPanel = lightPanel;
		script.PausePanel = pausePanel;
		script.SelectShipButton = shipButton;
		script.SelectPrimaryButton = primaryButton;
		script.SelectSecondaryButton = secondaryButton;
		script.ClassSelectPanel = classPanel;
		script.PrimarySelectPanel = primaryPanel;
		script.SecondarySelectPanel = secondaryPanel;
		script.TriCannonButton = triCannon;
		script.SniperButton = sniper;
		script.ArrowButton = arrow;
		script.FlameButton = flame;
		script.MinesButton = mines;
		script.BoostButton = boost;
		script.DestroyerButton = destroyer;
		script.FighterButton = fighter;
		script.MenuButton = menuButton;
		script.InvertButton = invert;
		script.MuteButton = mute;

		// The game-over panel starts only once the Interface has hidden it.
		foreach (string label in new[] { "GameOverHeader", "GameOverDesc", "KillAmountLabel", "DeathAmountLabel" })
			Label(label, gameOver, "");
		foreach (string flag in new[] { "NinjaBackground", "NinjaBackground2", "RoyalBackground", "RoyalBackground2" })
			Texture(flag, gameOver);
		Button("RestartButton", gameOver);
		Button("MenuButton", gameOver);
		// GameOverPanel is added only after its labels, flag textures and buttons exist.
		gameOver.AddComponent<GameOverPanel>();
	}
}
