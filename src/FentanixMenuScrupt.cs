/*
 * Runs the main menu. On start it restores the saved player name into the name input, loads input
 * settings, unlocks the cursor, shows only the menu and logo panels, and sets the mute checkbox
 * from the saved audio flag. OnButton switches on the pressed object's name to swap panels, toggle
 * music, start a single or multiplayer game, open the developer site or quit. OnSubmit and
 * OnMenuScrupt keep the Photon player name and the "playerName" preference in step.
 */
using UnityEngine;
using Offworld;

public class FentanixMenuScrupt : MonoBehaviour {
	public GameObject HowToPanel;
	public GameObject MenuPanel;
	public GameObject LogoPanel;
	public GameObject CreditsPanel;

	GameObject PlayButton;
	GameObject BackButton;

	UILabel _muteLabel;
	UICheckbox _muteCheckbox;

	void Start () {
		PlayButton = GameObject.Find("PlayButton");
		BackButton = GameObject.Find("BackButton");
		// Falls back to "Player" when no name has been saved yet.
		GameObject.Find("PlayerNameInput").GetComponent<UIInput>().text=PlayerPrefs.GetString("playerName", "Player");
		OffworldInput.LoadInput();
		Screen.lockCursor = false;
		HowToPanel.SetActive(false);
		CreditsPanel.SetActive(false);
		MenuPanel.SetActive(true);
		LogoPanel.SetActive(true);
		CheckAudioState();
	}

	public void OnMenuScrupt(){
		// Takes the saved name rather than the input text, then copies it to Photon, the
		// preference and the input field.
		string playerName = PlayerPrefs.GetString("playerName", "Player");
		PhotonNetwork.playerName = playerName;
		PlayerPrefs.SetString("playerName", PhotonNetwork.playerName);
		GameObject.Find("PlayerNameInput").GetComponent<UIInput>().text=playerName;
	}

	public void OnButton(GameObject buttonPressed){
		var music = GameObject.Find ("CameraMain").GetComponent<Music>();
		switch(buttonPressed.name){
			case "PlayButton":
				// A game starts only from scene index 0, so this press does nothing in any other
				// scene.
				if(Application.loadedLevel==0){
					OffworldData.StartSinglePlayer();	
				}
				break;
			case "CreditsButton":
				CreditsPanel.SetActive(true);
				MenuPanel.SetActive(false);
				LogoPanel.SetActive(false);
				HowToPanel.SetActive (false);
				break;
			case "HowToButton":
				HowToPanel.SetActive(true);
				MenuPanel.SetActive(false);
				LogoPanel.SetActive(false);
				CreditsPanel.SetActive(false);
				break;
			case "BackButton":
				HowToPanel.SetActive(false);
				CreditsPanel.SetActive(false);
				MenuPanel.SetActive(true);
				LogoPanel.SetActive(true);
				break;
			case "MuteButton":
				music.ChangeMusicState();
				break;
			case "MultiplayerButton":
				if(Application.loadedLevel==0){
					OffworldData.StartMultiPlayer(this);	
				}
				break;
			case "CyveriaLogo":
				// Web player builds open the site through browser JavaScript, and other builds
				// hand it to the system URL handler.
				if(Application.isWebPlayer){
					Application.ExternalEval("window.open('http://studio-site.example/','Developer Website')");
				}else{
					Application.OpenURL("http://studio-site.example/");
				}
				break;
			case "QuitButton":
					// In the web player this button does nothing.
					if(!Application.isWebPlayer){
						Application.Quit();
					}
				break;
		}
	}

	public void OnSubmit(string what){
		// The submitted text becomes the Photon name and is saved for the next session.
		PhotonNetwork.playerName = what;
		PlayerPrefs.SetString("playerName", PhotonNetwork.playerName);
	}

	private void CheckAudioState(){
		_muteLabel = GameObject.Find("MuteButton/Label").GetComponent<UILabel>();
		_muteCheckbox = GameObject.Find("MuteButton").GetComponent<UICheckbox>();
		// The checkbox is checked when audio play is enabled.
		_muteCheckbox.isChecked = OffworldData.playAudio;
	}
}
