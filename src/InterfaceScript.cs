/*
 * Drives the menus around a match: faction choice, ship and weapon loadout, respawn countdown,
 * pause and game over. Start shows only the faction and logo panels. OnButton receives every
 * button press by GameObject name and either writes a loadout choice into GameManager or opens and
 * closes panels. The chosen faction, ship and weapons live on GameManager, and the Show and Check
 * helpers read them back to set sprites, labels and checkmarks. Pause and death switch panels,
 * cursor lock and Time.timeScale, and OnPausePanelClose or the menu button restore them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Offworld;

public class InterfaceScript : MonoBehaviour
{
    #region VARIABLES
    //Gameobject panel slots for linking.
    public GameObject InterfacePanel;
    public GameObject FactionSelectPanel;
    public GameObject VehicleSelectPanel;
    public GameObject LogoPanel;
    public GameObject GameOverPanel;
    public GameObject CapitalInfoPanel;
    public GameObject SecondaryHeavyPanel;
    public GameObject SecondaryLightPanel;
    public GameObject PausePanel;
    public GameObject SelectShipButton;
    public GameObject SelectPrimaryButton;
    public GameObject SelectSecondaryButton;
    public GameObject ClassSelectPanel;
    public GameObject PrimarySelectPanel;
    public GameObject SecondarySelectPanel;
    public GameObject TriCannonButton;
    public GameObject SniperButton;
    public GameObject ArrowButton;
    public GameObject FlameButton;
    public GameObject MinesButton;
    public GameObject BoostButton;
    public GameObject DestroyerButton;
    public GameObject FighterButton;
    public GameObject MenuButton;
    public GameObject InvertButton;

    public GameObject MuteButton;
    private UILabel _muteLabel;
    private UICheckbox _muteCheckbox;
    private UILabel _invertLabel;
    private UICheckbox _invertCheckbox;
    private UILabel remainingSpawns;
    private UILabel respawnTimeLabel;

    public int _kills;
    public int _deaths;

    /// <summary>
    /// Whole seconds left before respawn, refreshed from the manager's countdown on each SetSpawns
    /// call.
    /// </summary>
    private int respawnTimer;

    private AircraftWeapons _primaryWeapon;
    /// <summary>
    /// Last secondary picked for each ship class. FighterButton and DestroyerButton copy these back
    /// into the manager, so switching ship restores that class's own secondary. The defaults are
    /// FloatingMines for the light ship and ArrowCart for the heavy one.
    /// </summary>
    private AircraftWeapons _lightSecondary = AircraftWeapons.FloatingMines;
    private AircraftWeapons _heavySecondary = AircraftWeapons.ArrowCart;

    //Find the game manager and assign it to a variable for linking functions and member accessibility.
    private GameObject gameManager;
    private GameManager manager;
    public InterfacePanel interfacePanel;

    #endregion  VARIABLES

    #region START
    // Use this for initialization
    void Start()
    {
        // These are scene lookups by exact name and hierarchy path. If any of these objects is
        // absent, the chained GetComponent throws a NullReferenceException, so renaming them in
        // the scene breaks Start.
        gameManager = GameObject.Find("GameController");
        interfacePanel = GameObject.Find("InterfacePanel").GetComponent<InterfacePanel>();
        manager = gameManager.GetComponent<GameManager>();
        remainingSpawns = GameObject.Find("VehicleSelectPanel/AvailableSpawnPanel/AvailableSpawnLabel").GetComponent<UILabel>();
        respawnTimeLabel = GameObject.Find("VehicleSelectPanel/RespawnPanel/RespawnLabel").GetComponent<UILabel>();

        // Opening layout: only faction selection and the logo are visible. Every other panel waits
        // for OnFactionSelect, pause, death or game over to show it.
        InterfacePanel.SetActive(false);
        FactionSelectPanel.SetActive(true);
        VehicleSelectPanel.SetActive(false);
        LogoPanel.SetActive(true);
        CapitalInfoPanel.SetActive(false);
        GameOverPanel.SetActive(false);
        SecondaryHeavyPanel.SetActive(false);
        SecondaryLightPanel.SetActive(false);
        PausePanel.SetActive(false);
        ClassSelectPanel.SetActive(false);
        PrimarySelectPanel.SetActive(false);
        SecondarySelectPanel.SetActive(false);
    }
    #endregion START

    #region UPDATE
    void Update()
    {
        // Both checks matter: SetSpawns dereferences GetLocalPlayer().faction, and the labels only
        // need refreshing while the vehicle select panel is on screen.
        if (VehicleSelectPanel.activeSelf && manager.GetLocalPlayer() != null)
        {
            SetSpawns();
        }
    }
    #endregion UPDATE



    #region BUTTONS
    void SetSpawns()
    {
        // Rounded to the nearest second. For example, a countdown of 3.2 shows "Respawn in 3",
        // while 0.4 rounds to 0 and switches to the spacebar prompt.
        respawnTimer = Mathf.RoundToInt(manager.respawnCountdownTimer);

        // When the timer is done but the team has no resources left, neither branch runs and the
        // label keeps whatever text it last had.
        if (respawnTimer > 0)
        {
            respawnTimeLabel.text = "Respawn in " + respawnTimer;
        }

        else if (respawnTimer <= 0 && manager.GetTeamResources(manager.GetLocalPlayer().faction) > 0)
        {
            respawnTimeLabel.text = "Spacebar to Respawn";
        }

        // The spawn counter is the team's resource total from the manager, rewritten every frame
        // whichever timer branch ran.
        remainingSpawns.text = manager.GetTeamResources(manager.GetLocalPlayer().faction).ToString();
    }

    //Handling all the button presses in the interface and giving them their variables and functions.
    public void OnButton(GameObject buttonPressed)
    {
        // Loadout buttons only act while a local player exists and its player field is null.
        // Otherwise ship and primary presses change nothing here and fall through to the menu
        // switch below.
        if (manager.GetLocalPlayer() != null && manager.GetLocalPlayer().player == null)
        {
            // Only Red maps to Royal; any other faction gets the Ninja prefix used in sprite names
            // such as Ninja_Light_Icon.
            string factionString = manager.GetLocalPlayer().faction == Factions.Red ? "Royal" : "Ninja";
            
            switch (buttonPressed.name) 
            {

			case "TriCannonButton":
                    manager.playerPrimaryWeapon = AircraftWeapons.TriCannon;
                    SelectPrimaryButton.transform.FindChild("SniperIcon").GetComponent<UISprite>().spriteName = "IconTri";
                    SelectPrimaryButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Tri-GUN";
    
                    PrimarySelectPanel.SetActive(false);
            break;

            case "SniperButton":

                    manager.playerPrimaryWeapon = AircraftWeapons.LongGun;
                    SelectPrimaryButton.transform.FindChild("SniperIcon").GetComponent<UISprite>().spriteName = "IconSniper";
                    SelectPrimaryButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Longshot";
                    PrimarySelectPanel.SetActive(false);
            break;

            case "FighterButton":
                    manager.playerShip = Ship.Light;
                    SelectShipButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = factionString + "_Light_Icon"; 
                    // The label is derived from playerShip, which was just set to Light, so it
                    // reads Fighter.
                    SelectShipButton.transform.FindChild("Label").GetComponent<UILabel>().text = manager.playerShip == Ship.Heavy ? "Destroyer" : "Fighter";


					// Restores the light ship's remembered secondary. Only Boost and FloatingMines
					// have names here; any other value leaves the string empty, giving the sprite
					// name "Icon" and an empty label.
					manager.playerSecondaryWeapon = _lightSecondary;
					string lightSecondary = string.Empty;
					if (manager.playerSecondaryWeapon == AircraftWeapons.Boost)
						lightSecondary = "Boost";
					if (manager.playerSecondaryWeapon == AircraftWeapons.FloatingMines)
						lightSecondary = "Mines";
					SelectSecondaryButton.transform.FindChild("SmokeIcon").GetComponent<UISprite>().spriteName = "Icon" + lightSecondary;
					SelectSecondaryButton.transform.FindChild("Label").GetComponent<UILabel>().text = lightSecondary;

                    ClassSelectPanel.SetActive(false);
            break;

            case "DestroyerButton":
                manager.playerShip = Ship.Heavy;
                SelectShipButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = factionString + "_Heavy_Icon";
    			SelectShipButton.transform.FindChild("Label").GetComponent<UILabel>().text = manager.playerShip == Ship.Heavy ? "Destroyer" : "Fighter";


                    // Same restoring step for the heavy ship: ArrowCart is shown as Shotgun and
                    // FloatingMines as Mines.
                    manager.playerSecondaryWeapon = _heavySecondary;
					string heavySecondary = string.Empty;
					if (manager.playerSecondaryWeapon == AircraftWeapons.ArrowCart)
						heavySecondary = "Shotgun";
					if (manager.playerSecondaryWeapon == AircraftWeapons.FloatingMines)
						heavySecondary = "Mines";
					SelectSecondaryButton.transform.FindChild("SmokeIcon").GetComponent<UISprite>().spriteName = "Icon" + heavySecondary;
					SelectSecondaryButton.transform.FindChild("Label").GetComponent<UILabel>().text = heavySecondary;

                    ClassSelectPanel.SetActive(false);
            break;

            default:
            break;
			}
            
        }

        // Secondary Selection
        if (manager.GetLocalPlayer() != null && manager.GetLocalPlayer().player == null)
        {
            // This block runs after the ship switch above, so playerShip already holds any value
            // that press just set. Secondary buttons are filtered by class: heavy accepts
            // FlameButton and ArrowButton, light accepts MinesButton and BoostButton, and a button
            // for the other class does nothing.
            if (manager.playerShip == Ship.Heavy)
            {
                switch (buttonPressed.name) 
                { 
            case "FlameButton":

                // FlameButton selects FloatingMines for the heavy ship; the icon and label follow
                // that weapon, not the button name.
                manager.playerSecondaryWeapon = AircraftWeapons.FloatingMines;

                        // Remembered per class, so a later DestroyerButton press puts this choice
                        // back.
                        _heavySecondary = AircraftWeapons.FloatingMines;

                        SelectSecondaryButton.transform.FindChild("SmokeIcon").GetComponent<UISprite>().spriteName = "IconMines";
                        SelectSecondaryButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Mines";

                        SecondarySelectPanel.SetActive(false);
                break;

            case "ArrowButton":

                manager.playerSecondaryWeapon = AircraftWeapons.ArrowCart;

                        _heavySecondary = AircraftWeapons.ArrowCart;

                        SelectSecondaryButton.transform.FindChild("SmokeIcon").GetComponent<UISprite>().spriteName = "IconShotgun";
                        SelectSecondaryButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Shotgun";


                        SecondarySelectPanel.SetActive(false);
                break;

            default:
                break;
                }
            }

            if (manager.playerShip == Ship.Light)
            {
                switch (buttonPressed.name) 
                { 
            case "MinesButton":

                manager.playerSecondaryWeapon = AircraftWeapons.FloatingMines;

                        // Remembered for the light ship, so a later FighterButton press restores
                        // it.
                        _lightSecondary = AircraftWeapons.FloatingMines;

                        SelectSecondaryButton.transform.FindChild("SmokeIcon").GetComponent<UISprite>().spriteName = "IconMines";
                        SelectSecondaryButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Mines";


                        SecondarySelectPanel.SetActive(false);
                break;

            case "BoostButton":

                manager.playerSecondaryWeapon = AircraftWeapons.Boost;

                        _lightSecondary = AircraftWeapons.Boost;
                        
                        SelectSecondaryButton.transform.FindChild("SmokeIcon").GetComponent<UISprite>().spriteName = "IconBoost";
                        SelectSecondaryButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Boost";

                        SecondarySelectPanel.SetActive(false);
                break;

            default:
                break;
                }
            }
        }

        // Menu Functions
        Music music = GameObject.Find("Camera").GetComponent<Music>();

        // Menu buttons are handled regardless of the player checks above, so they act before
        // spawning, in play and while paused.
        switch (buttonPressed.name)
        {

            case "SelectShipButton":
                ShowVehicles();
            break;

            case "SelectPrimaryButton":
                ShowPrimaryWeapons();
            break;

            case "SelectSecondaryButton":
                ShowSecondaryWeapons();
            break;

            case "NinjaSelectButton":
                manager.playerFaction = Factions.Blue;
                OnFactionSelect();
                break;

            case "RoyalSelectButton":
                manager.playerFaction = Factions.Red;
                OnFactionSelect();
                break;

            case "RestartButton":
                // Resets the primary to LongGun on the manager, then reloads the current scene by
                // index.
                manager.playerPrimaryWeapon = AircraftWeapons.LongGun;
                Application.LoadLevel(Application.loadedLevel);
            break;

            case "MuteButton":
                // Toggles the music first; CheckAudioState then reads OffworldData.playAudio to
                // set the checkbox and label.
                music.ChangeMusicState();
                CheckAudioState();
            break;

            case "YInvertButton":

                    // Flips the setting and stores it. In PlayerPrefs, -1 means not inverted and 1
                    // means inverted, and CheckInvertState reads this key back the next time the
                    // panels open.
                    if (OffworldData.yInvert)
                    {
                        PlayerPrefs.SetInt("yInvert", -1);
                        OffworldData.yInvert = false;
                    }

                    else
                    {
                        PlayerPrefs.SetInt("yInvert", 1);
                        OffworldData.yInvert = true;
                    }

            break;

            case "MenuButton":
                    // Time.timeScale is global and is not reset by loading a scene, and
                    // OnPausePanel sets it to 0, so it is restored to 1 before returning to scene
                    // 0.
                    Time.timeScale = 1f;
                manager.playerPrimaryWeapon = AircraftWeapons.LongGun;
                Application.LoadLevel(0);
            break;

            case "ContinueButton":
            OnPausePanelClose();
            break;

            default:
            break;

        }
    }
    #endregion BUTTONS
    

    #region PANEL_BEHAVIOR
    void CheckAudioState() // For checking the mute state. Nothing too fancy.
    {
        // The mute controls are looked up by name on every call. GameObject.Find skips inactive
        // objects, so MuteButton must be active when this runs.
        _muteLabel = GameObject.Find("MuteButton/Label").GetComponent<UILabel>();
        _muteCheckbox = GameObject.Find("MuteButton").GetComponent<UICheckbox>();

        if (OffworldData.playAudio)
        {
            _muteCheckbox.isChecked = true;
            _muteLabel.text = "Sound On";
        }

        if (!OffworldData.playAudio)
        {
            _muteCheckbox.isChecked = false;
            _muteLabel.text = "Sound On";
        }
    }

    void CheckInvertState() // For checking the invert state. Does actually something.
    {
        _invertLabel = GameObject.Find("YInvertButton/Label").GetComponent<UILabel>();
        _invertCheckbox = GameObject.Find("YInvertButton").GetComponent<UICheckbox>();

        // GetInt returns 0 when the key was never saved, so a first run falls into the >= 0 branch
        // and turns inversion on. For example, after one YInvertButton press from the inverted
        // state the key is -1, which sets yInvert to false.
        int storedInvert = PlayerPrefs.GetInt("yInvert");

        if (storedInvert == -1)
        {
            OffworldData.yInvert = false;
            // The checkbox is ticked in the -1 branch and cleared in the other, so its state is
            // the opposite of the OffworldData.yInvert value set beside it.
            _invertCheckbox.isChecked = true;
            _invertLabel.text = "Axis Inverted";
        }

        else if (storedInvert >= 0)
        {
            OffworldData.yInvert = true;
            _invertCheckbox.isChecked = false;
            _invertLabel.text = "Axis Inverted";
        }
    }

    /// <summary>
    /// Mirrors the manager's loadout onto the pause panel's checkmarks, showing one of each pair. A
    /// ship or weapon value outside the pairs tested here leaves that group's checkmarks as they
    /// were.
    /// </summary>
    void CheckWeaponButtonState() // Handling the weapon button states on the PausePanel.
    {
        if (manager.playerShip == Ship.Light)
        {

			DestroyerButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = false;
			FighterButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = true;

            if (manager.playerSecondaryWeapon == AircraftWeapons.Boost)
            {
                MinesButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = false;
				BoostButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = true;
            }

            if (manager.playerSecondaryWeapon == AircraftWeapons.FloatingMines)
            {
                MinesButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = true;
                BoostButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = false;
            }

        }



        if (manager.playerShip == Ship.Heavy)
        {
			DestroyerButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = true;
			FighterButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = false;

            if (manager.playerSecondaryWeapon == AircraftWeapons.ArrowCart)
            {
                ArrowButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = true;
				FlameButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = false;
            }

            if (manager.playerSecondaryWeapon == AircraftWeapons.FloatingMines)
            {
                ArrowButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = false;
				FlameButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = true;
            }
        }



		// Primary checkmarks are set independently of ship class.
		if (manager.playerPrimaryWeapon == Offworld.AircraftWeapons.TriCannon)
        {
			TriCannonButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = true;
			SniperButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = false;
        }

        if (manager.playerPrimaryWeapon == AircraftWeapons.LongGun)
        {
			TriCannonButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = false;
			SniperButton.transform.FindChild("Checkmark").GetComponent<UISprite>().enabled = true;
        }
    }

    //This function handles hiding and showing panels on button press.
    void OnFactionSelect()
    {
        // After a faction is chosen, the faction screen and logo give way to vehicle selection and
        // the capital info panel, and every loadout sub-panel is closed.
        FactionSelectPanel.SetActive(false);
        LogoPanel.SetActive(false);
        VehicleSelectPanel.SetActive(true);
        CapitalInfoPanel.SetActive(true);
        // Syncs the sound and invert controls with the stored settings as soon as the vehicle
        // screen appears.
        CheckAudioState();
        CheckInvertState();

        ClassSelectPanel.SetActive(false);
        PrimarySelectPanel.SetActive(false);
        SecondarySelectPanel.SetActive(false);


        // If the local player's player field is still null, the ship button shows the current
        // faction and ship. With no local player at all, it falls back to the heavy icon and the
        // Destroyer label. When that field is set, neither branch runs and the button keeps its
        // sprite.
        if (manager.GetLocalPlayer() != null && manager.GetLocalPlayer().player == null)
        {
            string factionString = manager.playerFaction == Factions.Red ? "Royal" : "Ninja";
            string shipString = manager.playerShip == Ship.Heavy ? "Heavy" : "Light";
            SelectShipButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = factionString + "_" + shipString + "_Icon";
    		SelectShipButton.transform.FindChild("Label").GetComponent<UILabel>().text = manager.playerShip == Ship.Heavy ? "Destroyer" : "Fighter";
        }

        if (manager.GetLocalPlayer() == null)
        {
            string factionString = manager.playerFaction == Factions.Red ? "Royal" : "Ninja";
            string shipString = "Heavy";
    		SelectShipButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = factionString + "_" + shipString + "_Icon";
    		SelectShipButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Destroyer";
        }

    }

    //This function handles hiding and showing panels on button press.
    public void VictoryWindow()
    {
        // Game over hides the play and loadout panels, shows the result and logo panels, and
        // unlocks the cursor.
        CapitalInfoPanel.SetActive(false);
        InterfacePanel.SetActive(false);
        VehicleSelectPanel.SetActive(false);
        SecondaryHeavyPanel.SetActive(false);
        SecondaryLightPanel.SetActive(false);
        GameOverPanel.SetActive(true);
        LogoPanel.SetActive(true);
        Screen.lockCursor = false;
    }

    public void OnPausePanel()
    {
        // Pause opens only outside the scene named menu and only when the local player's player
        // field is set; in any other case it returns without touching the panels.
        if (Application.loadedLevelName == "menu")
        return;

        if (manager.GetLocalPlayer() == null)
        return;

        if (manager.GetLocalPlayer().player == null)
        return;

        // Every other panel is hidden and the pause panel shown, then its controls are refreshed
        // from the stored settings and the manager's loadout.
        InterfacePanel.SetActive(false);
        FactionSelectPanel.SetActive(false);
        VehicleSelectPanel.SetActive(false);
        LogoPanel.SetActive(true);
        CapitalInfoPanel.SetActive(false);
        GameOverPanel.SetActive(false);
        SecondaryHeavyPanel.SetActive(false);
        SecondaryLightPanel.SetActive(false);
        PausePanel.SetActive(true);
        CheckAudioState();
        CheckInvertState();
        CheckWeaponButtonState();
        

        Screen.lockCursor = false;
        // A timeScale of 0 stops scaled time, including the Time.deltaTime used by Update methods
        // such as the burn fade. OnPausePanelClose and the MenuButton set it back to 1.
        Time.timeScale = 0;
    }

    public void OnPausePanelClose()
    {
        // Restores the in-play layout: HUD and capital info on, everything else off, cursor locked
        // and time running.
        InterfacePanel.SetActive(true);
        FactionSelectPanel.SetActive(false);
        VehicleSelectPanel.SetActive(false);
        LogoPanel.SetActive(false);
        CapitalInfoPanel.SetActive(true);
        GameOverPanel.SetActive(false);
        SecondaryHeavyPanel.SetActive(false);
        SecondaryLightPanel.SetActive(false);
        PausePanel.SetActive(false);
        Screen.lockCursor = true;
        Time.timeScale = 1;
    }
    #endregion PANEL_BEHAVIORS

    #region RESTART_GAME
    /// <summary>
    /// Returns from the game over panel to faction selection by switching just these two panels.
    /// </summary>
    void RestartGame()
    {
        GameOverPanel.SetActive(false);
        FactionSelectPanel.SetActive(true);
    }
    #endregion RESTART_GAME

    #region VEHICLE_TYPES
    /*
     * This region Handles the heavy class options.
     */
    void ShowVehicles()
    {
        // Both class buttons take the faction prefix so their icons match the chosen side; for
        // example, Red gives Royal_Heavy_Icon and Royal_Light_Icon.
        string factionString = manager.playerFaction == Factions.Red ? "Royal" : "Ninja";
        DestroyerButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = factionString + "_Heavy_Icon";
        FighterButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = factionString + "_Light_Icon";
        
        // Opening one loadout sub-panel closes the other two, so only one is visible at a time;
        // ShowPrimaryWeapons and ShowSecondaryWeapons do the same.
        ClassSelectPanel.SetActive(true);
        PrimarySelectPanel.SetActive(false);
        SecondarySelectPanel.SetActive(false);


        if (manager.playerShip == Ship.Light)
        {
						DestroyerButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = false;
						FighterButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = true;
        }

        if (manager.playerShip == Ship.Heavy)
        {
						DestroyerButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = true;
						FighterButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = false;
        }
    }

    /// <summary>
    /// Closes all three loadout sub-panels; Death calls this so none stays open on the vehicle
    /// screen.
    /// </summary>
    void HideVehicleOptions()
    {
        PrimarySelectPanel.SetActive(false);
        SecondarySelectPanel.SetActive(false);
        ClassSelectPanel.SetActive(false);
    }
    #endregion SHOW_VEHICLE_OPTIONS

    #region WEAPON_SELECTION
    /*
     * This region handles the weapon select panel ingame.
     */
    void ShowPrimaryWeapons()
    {
        PrimarySelectPanel.SetActive(true);
        SecondarySelectPanel.SetActive(false);
        ClassSelectPanel.SetActive(false);

        // Besides the checkmarks, this rewrites the primary button's icon and label from the
        // manager, so they match even when the choice was set outside OnButton's primary cases.
        if (manager.playerPrimaryWeapon == Offworld.AircraftWeapons.TriCannon)
        {
			TriCannonButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = true;
			SniperButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = false;
            SelectPrimaryButton.transform.FindChild("SniperIcon").GetComponent<UISprite>().spriteName = "IconTri";
            SelectPrimaryButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Tri-GUN";
        }

        if (manager.playerPrimaryWeapon == AircraftWeapons.LongGun)
        {
            SelectPrimaryButton.transform.FindChild("SniperIcon").GetComponent<UISprite>().spriteName = "IconSniper";
            SelectPrimaryButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Longshot";
			TriCannonButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = false;
			SniperButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = true;
        }
    }

    void ShowSecondaryWeapons()
    {
        SecondarySelectPanel.SetActive(true);
        PrimarySelectPanel.SetActive(false);
        ClassSelectPanel.SetActive(false);

        // Only the sub-panel for the current ship class is shown, so heavy and light secondary
        // buttons are never offered together.
        if (manager.playerShip == Ship.Heavy)
        {
            SecondaryLightPanel.SetActive(false);
            SecondaryHeavyPanel.SetActive(true);
        }

        if (manager.playerShip == Ship.Light)
        {
            SecondaryLightPanel.SetActive(true);
            SecondaryHeavyPanel.SetActive(false);
        }


         //Checkmark state checking
        if (manager.playerShip == Ship.Light)
        {

            // Checkmarks for the light pair; a secondary that is neither Boost nor FloatingMines
            // leaves both as they were.
            if (manager.playerSecondaryWeapon == AircraftWeapons.Boost)
            {
				MinesButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = false;
				BoostButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = true;
            }

            if (manager.playerSecondaryWeapon == AircraftWeapons.FloatingMines)
            {
				MinesButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = true;
				BoostButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = false;
            }

        }



        if (manager.playerShip == Ship.Heavy)
        {

            if (manager.playerSecondaryWeapon == AircraftWeapons.ArrowCart)
            {
				// Checkmarks for the heavy pair; FlameButton's checkmark stands for FloatingMines,
				// matching what OnButton assigns to that button.
				ArrowButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = true;
				FlameButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = false;
            }

            if (manager.playerSecondaryWeapon == AircraftWeapons.FloatingMines)
            {
				ArrowButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = false;
				FlameButton.transform.FindChild("Checkmark").GetComponent<UISlicedSprite>().enabled = true;
            }
        }


    }


    /// <summary>
    /// Switches from the vehicle screen to the HUD and starts the objective display on the
    /// InterfacePanel component found in Start.
    /// </summary>
    public void Respawn()
    {
        InterfacePanel.SetActive(true);
        VehicleSelectPanel.SetActive(false);
        interfacePanel.PlayObjective();
    }

    #endregion WEAPON_SELECTION

    #region DEATH_COROUTINE

    /// <summary>
    /// The death sequence runs as a coroutine on this component, so it stops if this GameObject is
    /// deactivated or destroyed before it finishes.
    /// </summary>
    public void StartDeathCoroutine()
    {
        StartCoroutine(Death());
    }

    public IEnumerator Death()
    {
        // Waits for the next fixed update, so the panel switch happens after that physics step
        // rather than within the caller's frame.
        yield return new WaitForFixedUpdate();

        InterfacePanel.SetActive(false);
        VehicleSelectPanel.SetActive(true);
        // Closes any loadout sub-panel left open and unlocks the cursor for the vehicle screen.
        HideVehicleOptions();
        Screen.lockCursor = false;
    }

    #endregion DEATH_COROUTINE
}
