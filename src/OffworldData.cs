using UnityEngine;

namespace Offworld
{
	public static class OffworldData
	{
		public static bool multiplayer = false;
		public static bool startFromMenu = false;
		public static bool playAudio = true;
		public static bool yInvert = false;
		public static string gameVersion = "1.0";

		//Prefab prefixes by faction, and the aircraft names by ship
		public static string[] teamSuffix = { "Royal", "Ninja" };
		public static string[] availableAircrafts = { "Heavy", "Light" };

		public static void SetFullScreen()
		{
			Screen.fullScreen = !Screen.fullScreen;
		}

		public static void StartSinglePlayer()
		{
			startFromMenu = true;
			multiplayer = false;
			Application.LoadLevel(1);
		}

		public static void StartMultiPlayer(MonoBehaviour caller)
		{
		}
	}
}
