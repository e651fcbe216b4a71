using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Offworld;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through the host, as a player does, and reads what it printed.
public static class Play
{
	public static List<string> output = new List<string>();

	public static void Start()
	{
		output.Clear();
		Engine.output = output.Add;
		Engine.prefsPath = Path.Combine(Path.GetTempPath(), "offworld-test-prefs.txt");
		File.Delete(Engine.prefsPath);
		OffworldData.multiplayer = OffworldData.startFromMenu = OffworldData.yInvert = false;
		OffworldData.playAudio = true;
		Screen.lockCursor = Screen.fullScreen = false;
		UnityEngine.Random.seed = 1;
		Host.Start();
	}

	public static void Do(params string[] lines)
	{
		foreach (string line in lines)
			Host.Execute(line);
	}

	// A single-player match with the side picked.
	public static void Match(string sideButton)
	{
		Start();
		Do("click PlayButton", "wait 0.5", "click " + sideButton);
	}

	// Your own ship in the air, past its spawn immunity, after the loadout commands.
	public static Player Fly(string sideButton, params string[] loadout)
	{
		Match(sideButton);
		Do(loadout);
		Do("wait 6", "key Space", "wait 5.5");
		return You;
	}

	public static Player Npc(Factions side)
	{
		return All<Player>().First(p => p.IsNPC() && p.GetFaction() == side);
	}

	// Sends every other pilot far off, out of the way for a while.
	public static void Isolate(params Player[] keep)
	{
		int i = 0;
		foreach (Player p in All<Player>())
			if (p.IsNPC() && !keep.Contains(p))
				Put(p, new Vector3(i++ * 30 - 500, 1150, 0), 0);
	}

	// Out of the NPCs' sight: they chase nothing farther than 1000 from the centre.
	public static Vector3 aloft = new Vector3(0, 1100, 0);

	// Places a ship at a point, heading yaw degrees.
	public static void Put(Player ship, Vector3 position, float yaw)
	{
		ship.transform.position = position;
		ship.aircraft.SetRotation(new Vector3(0, yaw, 0));
	}

	// Keeps a ship where it is put for a while; returns the damage it took.
	public static float Hold(Player ship, Vector3 position, float seconds)
	{
		float hp = ship.aircraft.health;
		for (float t = 0; t < seconds && ship != null; t += 0.02f)
		{
			Put(ship, position, 0);
			Do("wait 0.02");
		}
		return hp - ship.aircraft.health;
	}

	public static string Show()
	{
		int from = output.Count;
		Host.Show();
		return string.Join("\n", output.Skip(from));
	}

	public static T Find<T>() where T : Component
	{
		return (T)Object.FindObjectsOfType(typeof(T)).FirstOrDefault();
	}

	public static List<T> All<T>() where T : Component
	{
		return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToList();
	}

	public static GameManager Manager
	{
		get { return Find<GameManager>(); }
	}

	public static Player You
	{
		get { return Manager.GetLocalPlayer().player; }
	}
}
