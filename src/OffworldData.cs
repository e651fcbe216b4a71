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
			startFromMenu = true;
			multiplayer = true;
			caller.StartCoroutine(JoinRoom());
		}

		//The queue stays paused until GameManager.Awake, so the room's join reaches the game level
		private static System.Collections.IEnumerator JoinRoom()
		{
			PhotonNetwork.ConnectUsingSettings(gameVersion);
			while (!PhotonNetwork.connected)
				yield return null;

			PhotonNetwork.JoinOrCreateRoom("Offworld", new RoomOptions(), TypedLobby.Default);
			PhotonNetwork.isMessageQueueRunning = false;
			Application.LoadLevel(1);
		}
	}
}
