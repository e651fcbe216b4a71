/*
 * Prepares the main menu on start: it drops any Photon connection, sets the player name, unlocks
 * the cursor, and loads input settings and the two crest textures.
 */
using UnityEngine;
using Offworld;
using Offworld.Types;

public class Menu : MonoBehaviour
{
	private string nameInput;
	private int inputFocus = -1;
	private enum MenuWindow { Main, SetName, SetInput };
	private MenuWindow currentWindow;
	private Texture2D offworldLogo;
	private Texture2D offworldGlow;
	private float sineGlow;
	private bool showKeyboard = true;
	
	private void Start() 
	{
		PhotonNetwork.Disconnect();
		
		// With no saved name, the fallback is Player plus an integer from 10000 to 99998, because
		// the int Random.Range excludes its upper bound.
		nameInput = PlayerPrefs.GetString("playerName", "Player" + Random.Range(10000, 99999));
		PhotonNetwork.playerName = nameInput;
		Screen.lockCursor = false;
		
		currentWindow = MenuWindow.Main;
		OffworldInput.LoadInput();
		offworldLogo = (Texture2D)Resources.Load("Textures/Menu/OffworldCrestAlpha500x500");
		offworldGlow = (Texture2D)Resources.Load("Textures/Menu/OffworldCrestAlphaGlow");
	}
}
