// The start: builds the scenes, runs the frame loop and feeds the player's input, one command a
// line, from the file given as argument or from standard input. See README.md for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Offworld;

/// <summary>
/// Holds the command interpreter. Start rebuilds the scenes, Execute turns one text line into
/// engine, input or UI actions, and Show prints the current state through Engine.output.
/// </summary>
public static class Host
{
	/// <summary>
	/// Filled by Scenes.Button while a level is built and emptied by Start. Click accepts only
	/// objects in this list, and Show labels them "button".
	/// </summary>
	public static List<GameObject> buttons = new List<GameObject>();

	/// <summary>
	/// Start runs once. After that every line is executed until ReadLine returns null, so a script
	/// file ends at its last line and standard input ends at end of stream.
	/// </summary>
	public static void Main(string[] args)
	{
		Start();
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null)
			Execute(line);
	}

	// Opens the menu, as the player does when the game starts.
	public static void Start()
	{
		// Buttons are cleared before the levels are registered and level 0 is loaded, because
		// building the level adds its buttons to the list again.
		Engine.Reset();
		buttons.Clear();
		Scenes.Register();
		Engine.LoadLevel(0);
		Engine.Frame();
	}

	public static void Execute(string line)
	{
		// Lines that are blank or start with # return here without being echoed.
		line = line.Trim();
		if (line == "" || line.StartsWith("#"))
			return;
		Engine.output("> " + line);
		string[] words = line.Split(' ');
		// rest is everything after the command word. For "hold left shift 1.5", rest is "left
		// shift 1.5".
		string rest = line.Substring(words[0].Length).Trim();
		try
		{
			switch (words[0])
			{
				case "wait":
					Engine.Run(Number(words[1]));
					break;
				case "click":
					Click(rest);
					break;
				case "key":
					// For "key ctrl+s", each part is pressed, one frame runs, then each is
					// released, so a chord is held down together for exactly one frame.
					foreach (string k in rest.Split('+'))
						Input.PressKey(k);
					Engine.Frame();
					foreach (string k in rest.Split('+'))
						Input.ReleaseKey(k);
					break;
				case "hold":
					// The key is everything before the last space in rest: "left shift 1.5" gives
					// "left shift" and a hold of 1.5 seconds. With no space, LastIndexOf gives -1
					// and Substring throws an ArgumentOutOfRangeException, which the catch below
					// reports.
					string key = rest.Substring(0, rest.LastIndexOf(' '));
					Input.PressKey(key);
					Engine.Run(Number(words[words.Length - 1]));
					Input.ReleaseKey(key);
					break;
				case "axis":
					Input.SetAxis(rest.Substring(0, rest.LastIndexOf(' ')), Number(words[words.Length - 1]));
					break;
				case "type":
					Type(rest);
					break;
				case "focus":
					Engine.Focus(rest == "on");
					break;
				case "place":
					// words[1] is the Resources path; words[2] to words[4] are x, y and z.
					UnityEngine.Object.Instantiate(Resources.Load(words[1]), new Vector3(Number(words[2]), Number(words[3]), Number(words[4])), Quaternion.identity);
					break;
				case "show":
					Show();
					break;
				default:
					Engine.output("unknown command: " + words[0]);
					break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			// Only missing words, bad numbers and argument errors are reported here, and the
			// script goes on. Any other exception leaves Execute.
			Engine.output("cannot do \"" + line + "\": " + e.Message);
		}
	}

	static float Number(string word)
	{
		// The invariant culture makes "0.5" parse the same whatever the machine's locale.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	// An NGUI click: a checkbox toggles, and the handler gets OnButton(button).
	static void Click(string name)
	{
		GameObject button = GameObject.Find(name);
		if (button == null || !buttons.Contains(button))
		{
			Engine.output("no active button \"" + name + "\"");
			return;
		}
		UICheckbox checkbox = button.GetComponent<UICheckbox>();
		// A FentanixMenuScrupt handler, as on the menu, is looked for first, then an
		// InterfaceScript. Only the first one found receives OnButton.
		UnityEngine.Object[] handlers = UnityEngine.Object.FindObjectsOfType(typeof(FentanixMenuScrupt));
		if (handlers.Length == 0)
			handlers = UnityEngine.Object.FindObjectsOfType(typeof(InterfaceScript));
		// The checkbox flip and the OnButton message run inside the frame callback, so the handler
		// sees the new isChecked value.
		Engine.Frame(() =>
		{
			if (checkbox != null)
				checkbox.isChecked = !checkbox.isChecked;
			if (handlers.Length > 0)
				((Component)handlers[0]).gameObject.SendMessage("OnButton", button);
		});
	}

	// Typed text goes into the focused GUI text field, else into the active UIInput, and is submitted.
	static void Type(string text)
	{
		UnityEngine.Object[] inputs = UnityEngine.Object.FindObjectsOfType(typeof(UIInput));
		// A focused GUI text field takes the text first. Only if GUI.Type returns false is the
		// text submitted to the first UIInput found.
		if (GUI.Type(text))
			Engine.Frame();
		else if (inputs.Length > 0)
			Engine.Frame(() => ((UIInput)inputs[0]).Submit(text));
		else
			Engine.output("no active text input");
	}

	static string Path(Transform t)
	{
		// Builds the path from the root down, for example "MenuUI/MenuPanel/PlayButton".
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}

	// What the screen shows: the active panels' widgets, what OnGUI drew, and the field.
	public static void Show()
	{
		Engine.output("== " + Application.loadedLevelName + " at " + Time.time.ToString("0.00") + "s" + (Time.timeScale == 0 ? " (paused)" : ""));
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Component)))
		{
			Component c = (Component)o;
			string what = null;
			// The order of this chain matters. UISlicedSprite is tested before UISprite because it
			// derives from it, so a sliced sprite with x scale 1 falls through and prints as a
			// plain sprite. Buttons are matched through their Transform, so each prints once.
			if (c is UILabel)
				what = "label \"" + ((UILabel)c).text + "\"";
			else if (c is UISlicedSprite && c.transform.localScale.x != 1)
				what = "bar " + ((UISprite)c).spriteName + " width " + c.transform.localScale.x.ToString("0.0");
			else if (c is UISprite)
				what = "sprite " + ((UISprite)c).spriteName + (((UISprite)c).enabled ? "" : " (off)");
			else if (c is UITweener && c.GetComponent<UITweener>().enabled)
				what = c.GetType().Name + " playing";
			else if (c is UICheckbox)
				what = "checkbox " + (((UICheckbox)c).isChecked ? "on" : "off");
			else if (c is UIInput)
				what = "input \"" + ((UIInput)c).text + "\"";
			else if (c is UITexture && ((UITexture)c).mainTexture != null)
				what = "texture " + ((UITexture)c).mainTexture.name;
			else if (c is Transform && buttons.Contains(c.gameObject))
				what = "button";
			if (what != null)
				Engine.output("  " + Path(c.transform) + ": " + what);
		}
		foreach (string drawn in GUI.drawn)
			Engine.output("  gui " + drawn);

		// Without a GameManager, as in the menu, output stops after the GUI lines.
		GameManager manager = (GameManager)UnityEngine.Object.FindObjectsOfType(typeof(GameManager)).FirstOrDefault();
		if (manager == null)
			return;
		foreach (Player p in UnityEngine.Object.FindObjectsOfType(typeof(Player)))
		{
			GameManager.GamePlayer g = manager.GetGamePlayer(p.GetID());
			// The name is "?" when the manager knows no player with that id, the NPC name for
			// NPCs, and otherwise the local Photon player name.
			string who = g == null ? "?" : g.isNPC ? g.npcName : PhotonNetwork.player.name;
			Engine.output("  ship " + who + " (" + p.GetFaction() + (p.IsNPC() ? "" : ", you") + ") " + p.aircraft.shipType +
				" health " + p.aircraft.health.ToString("0") + " at " + p.transform.position);
		}
		foreach (CapitalShip ship in UnityEngine.Object.FindObjectsOfType(typeof(CapitalShip)))
		{
			int alive = ship.cannons == null ? 0 : ship.cannons.Count(c => c != null && !c.dead);
			Engine.output("  " + ship.name + " health " + manager.GetCapitalHealth(ship.faction).ToString("0") +
				", reinforcements " + manager.GetTeamResources(ship.faction) + ", cannons alive " + alive + " of " + (ship.cannons == null ? 0 : ship.cannons.Length));
		}
		int mines = UnityEngine.Object.FindObjectsOfType(typeof(BulletMine)).Length;
		// The bullet count is the BasicBullet count less the BulletMine count.
		Engine.output("  in the air: " + (UnityEngine.Object.FindObjectsOfType(typeof(BasicBullet)).Length - mines) + " bullets, " + mines + " mines");
		foreach (Burn burn in UnityEngine.Object.FindObjectsOfType(typeof(Burn)))
			if (burn.spawnedFire)
				Engine.output("  " + burn.name + " burning, blend " + burn.renderer.material.GetFloat("_Blend").ToString("0.00"));
		foreach (EnemyBase drone in UnityEngine.Object.FindObjectsOfType(typeof(EnemyBase)))
			Engine.output("  drone " + drone.behaviour + " at " + drone.transform.position);
		foreach (BasicEnemy drone in UnityEngine.Object.FindObjectsOfType(typeof(BasicEnemy)))
			Engine.output("  basic drone at " + drone.transform.position);
	}
}
