/*
 * Runs a two-team aircraft match, in singleplayer or over Photon. It keeps the roster of humans
 * and NPCs, the team tickets and capital ship health, spawns and respawns ships, decides victory,
 * and draws the HUD, score screen, kill feed and chat. In multiplayer the master client holds the
 * real state: LateUpdate rebalances the roster and spawns NPCs and capital ships there, and RPCs
 * send respawn, kill, faction and chat requests through it. OnPhotonSerializeView pushes a full
 * snapshot to clients whenever statusChanged is set, and clients rebuild their roster from it and
 * run ClientRestart when the master flags a restart. Singleplayer uses the Local* methods in place
 * of the RPCs, and teamResources stays zero until RestartMatch runs.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class GameManager : Photon.MonoBehaviour
{
	/// <summary>
	/// One entry per Photon connection in the room, in PhotonNetwork.playerList order, holding the
	/// faction that connection asked for. Entries start Neutral, and CheckGamePlayers gives a
	/// connection a roster slot only once its faction is set. playerFaction reads and writes index
	/// 0.
	/// </summary>
	public List<ObservedPhotonPlayer> observedConnections = new List<ObservedPhotonPlayer>();
	/// <summary>
	/// The roster of every human and NPC slot. On the master CheckGamePlayers rebuilds it each
	/// LateUpdate; on clients each changed snapshot replaces it wholesale, so references into it
	/// can go stale.
	/// </summary>
	private List<GamePlayer> gamePlayers = new List<GamePlayer>();
	/// <summary>
	/// Next ID handed out by CreateNewPlayer; it only grows within a session, and clients take the
	/// master's value plus 5.
	/// </summary>
	private int playerNumber = 0;
	/// <summary>
	/// Tickets each team gets on RestartMatch; every paid spawn spends one.
	/// </summary>
	private int startingResources = 84;
	/// <summary>
	/// Remaining tickets per team, indexed by faction cast to int; CheckTeamSizes pairs index 0
	/// with Red and 1 with Blue. A team at zero can no longer respawn and loses once its ships are
	/// gone.
	/// </summary>
	private int[] teamResources = new int[2];
	/// <summary>
	/// Capital health each team starts with; GetCapitalHealth01 divides by it.
	/// </summary>
	private float capitalStartingHealth = 30000.0f;
	/// <summary>
	/// Set once this instance holds valid match state: on clients when the first changed snapshot
	/// arrives, on the master when it joins the room.
	/// </summary>
	private bool hasUpdatedStream = false;

	//Variables being sent to clients
	public float[] capitalShipHealth = new float[2];

	//variables being set locally
	private CapitalShip[] capitalShips = new CapitalShip[2];
	/// <summary>
	/// Dirty flag for roster and match state. OnPhotonSerializeView sends the full snapshot only
	/// while it is true and then clears it, so any change clients must see has to set it.
	/// </summary>
	private bool statusChanged = false;
	/// <summary>
	/// Set by RestartMatch and carried in the next snapshot so clients run ClientRestart; cleared
	/// once written.
	/// </summary>
	private bool restartClients = false;
	private float capitalImmunity = 10.0f; //the time after the match starts that the capital ships are invulnerable to damage
	private float capitalImmunityTimer;
	private float respawnCountdown = 3.0f; //the AI's respawn timer
	private float spawnCostTimer = 0.0f; //timer for checking so we know when resources should and shouldnt be lost for respawning
	public float respawnCountdownTimer = 5.0f; //the physical players's respawn timer
	/// <summary>
	/// Gates NPC respawns: UpdateNPCs spawns only while it is at or below zero, and Update resets
	/// it to 12 once it falls to -1.
	/// </summary>
	private float npcRespawnCountDownTimer = 5.0f;
	/// <summary>
	/// killCamTimer is held at this value while the local ship is alive and counts down to 0 after
	/// death; GetKillCamTimer exposes it.
	/// </summary>
	private float killCamDuration = 3.0f;
	private float killCamTimer;
	private bool gamePause;
	private bool playObjective = false;

	public bool showVictoryWindow = false;
	public Offworld.Factions winningFaction;
	private bool isChatting = false;

	public bool showScoreScreen = false;
    
    //Targeting and Rado
    public Player targetedPlayer;
    /// <summary>
    /// Index into the current array of Player-tagged objects; -1 when nothing is targeted, so the
    /// next press starts at 0.
    /// </summary>
    int targetIndex = 0;
    Texture2D targetLightTexture;
    Texture2D targetHeavyTexture;
    Texture2D enemyTexture;
    
    /// <summary>
    /// True while the local human has no ship; drives the respawn countdown in Update.
    /// </summary>
    bool respawning = false;
	/// <summary>
	/// Kill feed rows, newest last, capped at five and pruned by expiry time in Update.
	/// </summary>
	private List<KillNotification> killNotifications = new List<KillNotification>();
	/// <summary>
	/// Chat lines, sorted newest first and capped at maxMessages.
	/// </summary>
	List<ChatMessage> chatMessages = new List<ChatMessage>();
	int maxMessages = 6;
	string chatInput = string.Empty;
	private InterfaceScript interfaceScript;

	/// <summary>
	/// Yaw in degrees of the orbiting spectator camera used while there is no local player.
	/// </summary>
	private float cameraAngle = 90;
	
	/// <summary>
	/// Names given to roster slots by list index in UpdateNPCNames.
	/// </summary>
	private string[] npcNames = new string[40];

	/// <summary>
	/// A game scene reached without the menu sends the app back to scene 0, and a multiplayer start
	/// without a Photon connection does the same and stops. Otherwise the Photon message queue is
	/// resumed so RPCs and serialization flow, the HUD target textures are loaded, the Interface
	/// object is found, and the weapon table used by WeaponSelect and UpdateNPCs is set up.
	/// </summary>
	private void Awake()
	{
		if (!Offworld.OffworldData.startFromMenu)
			Application.LoadLevel(0);

		if (Offworld.OffworldData.multiplayer)
		{
			if (!PhotonNetwork.connected)
			{
				Application.LoadLevel(0);
				return;
			}

			PhotonNetwork.isMessageQueueRunning = true;
		}
		else
		{
			//Disable the PhotonView as it is redundant in singleplayer
			GetComponent<PhotonView>().enabled = false;
		}

		targetLightTexture = (Texture2D)Resources.Load("Interface/LightTarget");
		targetHeavyTexture = (Texture2D)Resources.Load("Interface/HeavyTarget");
		enemyTexture = (Texture2D)Resources.Load("Interface/RegularTarget");

		interfaceScript = GameObject.Find("Interface").GetComponent<InterfaceScript>();

		Offworld.Weapons.Init();
	}

	/// <summary>
	/// Singleplayer adds one Neutral observed entry so playerFaction has an index 0 to read and
	/// write, then restarts the match to fill tickets and health; multiplayer waits for
	/// OnJoinedRoom or the master's snapshot instead.
	/// </summary>
	private void Start()
	{
		SetNPCNames();
		LevelBuilder.Load();

		if (!Offworld.OffworldData.multiplayer)
		{
			observedConnections.Add(new ObservedPhotonPlayer(Offworld.Factions.Neutral));

			RestartMatch();
		}
	}

	/// <summary>
	/// Fills all 40 slots of npcNames; UpdateNPCNames reads them by roster index.
	/// </summary>
	private void SetNPCNames()
	{
		npcNames[0] = "Hideaki";
		npcNames[1] = "Suzu";
		npcNames[2] = "Setsuko";
		npcNames[3] = "Yuu";
		npcNames[4] = "Manami";
		npcNames[5] = "Kyung";
		npcNames[6] = "Kohaku";
		npcNames[7] = "Shinsui";
		npcNames[8] = "Hoshiko";
		npcNames[9] = "Rong";
		npcNames[10] = "Zheng";
		npcNames[11] = "Seung";
		npcNames[12] = "Huan";
		npcNames[13] = "Xin Tao";
		npcNames[14] = "Sang";
		npcNames[15] = "Yeong";
		npcNames[16] = "Ping";
		npcNames[17] = "Liao";
		npcNames[18] = "Chizuru";
		npcNames[19] = "Qiang";
		npcNames[20] = "Hung";
		npcNames[21] = "Ten Shao";
		npcNames[22] = "Chou Ling";
		npcNames[23] = "Shinjo";
		npcNames[24] = "Fei Li";
		npcNames[25] = "Wenyan";
		npcNames[26] = "Bao";
		npcNames[27] = "Bohai";
		npcNames[28] = "Hye Sun";
		npcNames[29] = "Xiao Lian";
		npcNames[30] = "Zhi";
		npcNames[31] = "Li Xue";
		npcNames[32] = "Dongmei";
		npcNames[33] = "Baozha";
		npcNames[34] = "Subetai";
		npcNames[35] = "Shan'ze";
		npcNames[36] = "Mokimo";
		npcNames[37] = "Akio";
		npcNames[38] = "Pang";
		npcNames[39] = "Umber";
	}

	/// <summary>
	/// Runs on every instance, master or not: fullscreen toggle, leaving, target cycling, respawn
	/// requests, kill cam, spectator camera, pause, and the countdowns for respawns, NPC waves,
	/// capital immunity and free spawns.
	/// </summary>
	private void Update()
	{
		if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Return))
			Offworld.OffworldData.SetFullScreen();

		// In multiplayer, leaving the room triggers OnLeftRoom, which loads scene 0. The return
		// skips the rest of the frame.
		if (Input.GetKeyDown(KeyCode.Backspace))
		{
			if (Offworld.OffworldData.multiplayer)
				PhotonNetwork.LeaveRoom();
			else
				Application.LoadLevel(0);

			return;
		}

		//Check for targeting
		TargetingSystem();

		if (GetLocalPlayer() != null)
		{
			// Space and the Jump button both request a respawn when the local human has no ship
			// and the team has tickets; only the Space path is also blocked while the victory
			// window shows. Multiplayer asks the master, which spends the ticket; singleplayer
			// spends it locally.
			if (Input.GetKeyDown(KeyCode.Space))
			{
				if (GetLocalPlayer().player == null &&
					!showVictoryWindow &&
					teamResources[(int)GetLocalPlayer().faction] > 0)
				{
					if (Offworld.OffworldData.multiplayer)
						photonView.RPC("RequestRespawn", PhotonTargets.MasterClient);
					else
						LocalRespawn();
				}
			}

			if (Input.GetButtonDown("Jump"))
			{
				if (GetLocalPlayer().player == null &&
					teamResources[(int)GetLocalPlayer().faction] > 0)
				{
					if (Offworld.OffworldData.multiplayer)
					{
						photonView.RPC("RequestRespawn", PhotonTargets.MasterClient);
					}
					else
					{
						LocalRespawn();
					}
				}
			}

			// While the ship exists the kill cam is held full and any victory window is hidden;
			// after death killCamTimer runs down and is clamped at 0.
			if (GetLocalPlayer().player != null)
			{
				respawning = false;
				showVictoryWindow = false;
				killCamTimer = killCamDuration;
			}
			else
			{
				if (killCamTimer < 0)
					killCamTimer = 0;

				if (killCamTimer > 0)
					killCamTimer -= Time.deltaTime;

				respawning = true;
			}

			// Frees the cursor while dead so the respawn UI can be used; RecieveRespawn and
			// LocalRespawn lock it again.
			if (GetLocalPlayer().player == null && Screen.lockCursor)
				Screen.lockCursor = false;
		}
		else
		{
			// Spectator view: 3 degrees of yaw per second about the world origin, wrapped to
			// 0..360, then the camera steps 900 units back along its own forward axis, so it
			// circles the origin at radius 900 looking inward.
			cameraAngle += Time.deltaTime * 3;
			while (cameraAngle > 360)
				cameraAngle -= 360;

			Camera.main.transform.position = new Vector3(0, 0, 0);
			Camera.main.transform.eulerAngles = new Vector3(0, cameraAngle, 0);

			Camera.main.transform.Translate(0, 0, -900);
		}

		// Escape and joystick button 6 both open the pause panel.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			interfaceScript.OnPausePanel();
		}

		if (Input.GetButtonDown("joystick button 6"))
		{
			interfaceScript.OnPausePanel();
		}

		//Replace any dead AI
		if (npcRespawnCountDownTimer > -1)
			npcRespawnCountDownTimer -= Time.deltaTime;
		else
		{
			// NPC wave timing: after ClientRestart sets 5, the timer reaches 0 after 5 seconds,
			// UpdateNPCs spawns dead NPCs during the second it takes to reach -1, then it jumps to
			// 12, giving one spawn window roughly every 13 seconds.
			if (npcRespawnCountDownTimer <= -1)
				npcRespawnCountDownTimer = 12;
		}
			

		//Timer for capital ship immunity at start of match
		if (capitalImmunityTimer > 0)
			capitalImmunityTimer -= Time.deltaTime;
		//Timers for local player
		if (respawning)
		{
			// The local respawn delay counts down only while dead and stops just below zero;
			// RecieveRespawn and LocalRespawn refuse while it is above zero. While alive it is
			// reset to 4.
			if (respawnCountdownTimer >= 0)
            {
				respawnCountdownTimer -= Time.deltaTime;
            }
		}
        else if(!respawning)
		{
			respawnCountdownTimer = 4;
		}
		//Timer for seeing if player death should consume resources
		if (spawnCostTimer > 0)
			spawnCostTimer -= Time.deltaTime;

		// Walks backward so RemoveAt does not shift entries not yet checked; each notification
		// expires 3 seconds after it was made.
		for (int i = killNotifications.Count - 1; i >= 0; i--)
		{
			if (Time.time > killNotifications[i].expiryTime)
			{
				killNotifications.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Names are reassigned on every instance. The rest runs only on the master, or always in
	/// singleplayer: respawn missing capital ships, rebuild and rebalance the roster, check for
	/// victory, and spawn NPCs. CheckGamePlayers runs before UpdateNPCs so slot ship links are
	/// current when it decides which NPCs lack a ship.
	/// </summary>
	private void LateUpdate()
	{
		UpdateNPCNames();

		/* Everything after this point is done by master client only */
		if (!PhotonNetwork.isMasterClient && Offworld.OffworldData.multiplayer)
			return;

		CheckCapitalShips();
		CheckGamePlayers();

		CheckTeamSizes();

		UpdateNPCs();
	}

	/// <summary>
	/// Draws every HUD layer in order; later layers paint over earlier ones.
	/// </summary>
	private void OnGUI()
	{
		TargetingGUI();
		WeaponSelect();
		IconGUI();
		ScoreScreen();
		ChatSystem();
		KillFeed();
	}

	/// <summary>
	/// Each notification is a row 20 px below the previous, starting 10 px from the top, and each
	/// part sits in a 150 px column starting 450 px from the right edge, so a three-part kill line
	/// fills the last 450 px.
	/// </summary>
	private void KillFeed()
	{
		for (int i = 0; i < killNotifications.Count; i++)
		{
			for (int j = 0; j < killNotifications[i].content.Count; j++)
			{
				GUI.color = killNotifications[i].content[j].color;
				GUI.Label(new Rect(Screen.width - 450 + 150*j, 10 + 20*i, 150, 25), killNotifications[i].content[j].text);
			}
		}
		GUI.color = Color.white;
	}

	/// <summary>
	/// While the local human is dead and has no loadout, picks the weapon set for the chosen
	/// aircraft and makes its first secondary active. The set is taken straight from
	/// Offworld.Weapons.weapons, so later changes through the weapon properties act on that shared
	/// entry.
	/// </summary>
	private void WeaponSelect()
	{
		if (GetLocalPlayer() != null &&
			GetLocalPlayer().player == null &&
			GetLocalPlayer().weaponChoice == null)
		{
			GetLocalPlayer().weaponChoice = Offworld.Weapons.weapons.Find(w => w.ship == GetLocalPlayer().aircraftChoice);
			GetLocalPlayer().weaponChoice.activeSecondary = GetLocalPlayer().weaponChoice.secondaryWeapons[0];
		}
	}

	/// <summary>
	/// Shows up to 20 rows ranked by kills minus deaths. The comparator compares its second
	/// argument with its first, which sorts descending: scores 5 and 3 list 5 first. Sorting a copy
	/// leaves gamePlayers in roster order, which UpdateNPCNames relies on.
	/// </summary>
	public void ScoreScreen()
	{
		if (showScoreScreen)
		{
			List<GamePlayer> sortedGamePlayers = new List<GamePlayer>();
			for (int i = 0; i < gamePlayers.Count; i++)
			{
				sortedGamePlayers.Add(gamePlayers[i]);
			}

			sortedGamePlayers.Sort((GamePlayer y, GamePlayer x) => (x.kills - x.deaths).CompareTo(y.kills - y.deaths));

			for (int i = 0; i < 20 && i < sortedGamePlayers.Count; i++)
			{
				// The local Photon name is the fallback, used for the human in singleplayer;
				// multiplayer uses the owning connection's name, and NPCs show their assigned
				// name.
				string name = PhotonNetwork.player.name;
				if (Offworld.OffworldData.multiplayer)
					name = sortedGamePlayers[i].owner.name;
				if (sortedGamePlayers[i].isNPC)
					name = sortedGamePlayers[i].npcName;
				// Red and Blue rows are tinted; a row of any other faction keeps the previous
				// colour.
				if (sortedGamePlayers[i].faction == Offworld.Factions.Blue)
					GUI.color = new Color(0.0f, 0.4f, 1.0f, 1.0f);
				if (sortedGamePlayers[i].faction == Offworld.Factions.Red)
					GUI.color = Color.red;

				GUI.Label(new Rect(100, 230 + 20*i, 200, 25), "" + name); // playerName
				GUI.Label(new Rect(200, 230 + 20*i, 200, 25), "" + sortedGamePlayers[i].kills); //kills
				GUI.Label(new Rect(250, 230 + 20*i, 200, 25), "" + sortedGamePlayers[i].deaths); //deaths
				GUI.Label(new Rect(300, 230 + 20*i, 200, 25), "" + (sortedGamePlayers[i].kills-sortedGamePlayers[i].deaths)); // score
			}

			GUI.color = new Color(1, 1, 1, 1);
		}
	}

	/// <summary>
	/// Skipped while Time.timeScale is 0. The lock marker is drawn only while the local ship exists
	/// and the target is on another faction; otherwise the target is dropped and targetIndex reset,
	/// so cycling starts again from the first object.
	/// </summary>
	private void TargetingGUI()
	{
		if (Time.timeScale == 0) //oc, usin Time.timeScale i can effectively stop the game and make it multiplayer pause :D
		{
			return;
		}
		if (targetedPlayer != null && GetLocalPlayer().player != null && targetedPlayer.GetFaction() != playerFaction)
		{
			var player1XZ = new Vector2(GetLocalPlayer().player.transform.position.x, GetLocalPlayer().player.transform.position.z);
            var player1FwdTrans = GetLocalPlayer().player.transform.TransformPoint(Vector3.forward);
            var player1FwdXZ = new Vector2(player1FwdTrans.x, player1FwdTrans.z);
            var enemyXZ = new Vector2(targetedPlayer.transform.position.x, targetedPlayer.transform.position.z); 
			
            // Both angles are bearings on the XZ plane from the local ship, first to a point one
            // unit ahead, then to the target. Both deltas are ship minus point, so a target dead
            // ahead gives equal angles and an angleDifference of 180 after wrapping to 0..360; 90
            // and 270 are directly abeam.
            var deltaX = player1XZ.x - player1FwdXZ.x;
            var deltaY = player1XZ.y - player1FwdXZ.y;
            float player1Angle = Mathf.Atan2(deltaX, deltaY) * Mathf.Rad2Deg - 180;
            
            deltaX = player1XZ.x - enemyXZ.x;
            deltaY = player1XZ.y - enemyXZ.y;
            float player2Angle = Mathf.Atan2(deltaX, deltaY) * Mathf.Rad2Deg - 180;

			
            var angleDifference = player1Angle - player2Angle + 180;
            while (angleDifference > 360) angleDifference -= 360;
            while (angleDifference < 0) angleDifference += 360;
            
			
			// Screen positions start at the bottom-left; clamping keeps an off-screen target's
			// marker on the screen edge.
			Vector3 savedPlayerScreenPosition = Camera.main.WorldToScreenPoint(targetedPlayer.transform.position);
            savedPlayerScreenPosition.x = Mathf.Clamp(savedPlayerScreenPosition.x, 0, Screen.width);
            savedPlayerScreenPosition.y = Mathf.Clamp(savedPlayerScreenPosition.y, 0, Screen.height);
            
            // A target more than 90 degrees off the nose projects mirrored, so the marker moves to
            // the opposite horizontal edge and its height is flipped. Example: on a 1920 px
            // screen, a target behind that projects to x 300 is drawn at x 1920.
            if (angleDifference > 270 || angleDifference < 90)
            {            
                if(savedPlayerScreenPosition.x < Screen.width/2)
                {
                    savedPlayerScreenPosition.x = Screen.width;
                }
                else if(savedPlayerScreenPosition.x >= Screen.width/2)
                {
                    savedPlayerScreenPosition.x = 0;
                }
				savedPlayerScreenPosition.y = Screen.height - savedPlayerScreenPosition.y;
            }
			
			GUI.color = Color.white;
			// Heavy aircraft get the heavy marker, any other the light one. The rect is centred on
			// the point, and y is flipped again because GUI coordinates start at the top-left.
			Texture2D activeTargetTexture = GetGamePlayer(targetedPlayer.GetID()).aircraftChoice == Offworld.Ship.Heavy ? targetHeavyTexture : targetLightTexture;
            
			GUI.DrawTexture(new Rect(savedPlayerScreenPosition.x - activeTargetTexture.width/2, Screen.height - savedPlayerScreenPosition.y - activeTargetTexture.height/2, activeTargetTexture.width, activeTargetTexture.height), activeTargetTexture, ScaleMode.ScaleToFit, true);
		}
		else
		{
			targetedPlayer = null;
			targetIndex = -1;
		}

		if (GetLocalPlayer() == null)
		{
			return;
		}

		if (GetLocalPlayer().player == null)
		{
			return;
		}
	}

	/// <summary>
	/// Draws faded team-coloured markers for NPC ships and for the live cannons of an enemy capital
	/// ship, using the bearing test from TargetingGUI but only within 65 degrees of the nose
	/// (angleDifference 115 to 235). Human ships get no marker here, and the current enemy target
	/// is skipped because TargetingGUI already marks it.
	/// </summary>
	private void IconGUI()
	{
		if (Time.timeScale == 0) //oc, usin Time.timeScale i can effectively stop the game and make it multiplayer pause :D
		{
			return;
		}

		if (GetLocalPlayer() == null)
		{
			return;
		}

		if (GetLocalPlayer().player == null)
		{
			return;
		}

		for (int i = 0; i < gamePlayers.Count; i++)
		{
			if (!gamePlayers[i].isNPC)
				continue;

			Vector2 NPCXZ;
			if (gamePlayers[i].player != null)
			{
				NPCXZ = new Vector2(gamePlayers[i].player.transform.position.x, gamePlayers[i].player.transform.position.z);
			}
			else
			{
				continue;
			}

			if (targetedPlayer != null && targetedPlayer.GetFaction() != playerFaction && gamePlayers[i].player.GetID() == targetedPlayer.GetID())
				continue;

			Vector2 player1XZ = new Vector2(GetLocalPlayer().player.transform.position.x, GetLocalPlayer().player.transform.position.z);
			Vector3 player1FwdTrans = GetLocalPlayer().player.transform.TransformPoint(Vector3.forward);
			Vector2 player1FwdXZ = new Vector2(player1FwdTrans.x, player1FwdTrans.z);
			
			float deltaX = player1XZ.x - player1FwdXZ.x;
			float deltaY = player1XZ.y - player1FwdXZ.y;
			float player1Angle = Mathf.Atan2(deltaX, deltaY) * Mathf.Rad2Deg - 180;
			
			deltaX = player1XZ.x - NPCXZ.x;
			deltaY = player1XZ.y - NPCXZ.y;
			float player2Angle = Mathf.Atan2(deltaX, deltaY) * Mathf.Rad2Deg - 180;

			
			float angleDifference = player1Angle - player2Angle + 180;
			while (angleDifference > 360) angleDifference -= 360;
			while (angleDifference < 0) angleDifference += 360;
			
			
			Vector3 savedPlayerScreenPosition = Camera.main.WorldToScreenPoint(gamePlayers[i].player.transform.position);
			savedPlayerScreenPosition.x = Mathf.Clamp(savedPlayerScreenPosition.x, 0, Screen.width);
			savedPlayerScreenPosition.y = Mathf.Clamp(savedPlayerScreenPosition.y, 0, Screen.height);
			
			if (angleDifference > 235 || angleDifference < 115)
				continue;

			// Markers shrink with range: distance is clamped to 200..600 and divided by 100, so
			// denom runs 2..6 and the drawn size is the texture size times 2/denom. Example: 400
			// units gives denom 4, a half-size marker; anything nearer than 200 draws full size.
			var distance = Vector2.Distance(player1XZ, NPCXZ);
			float denom = Mathf.Clamp(Mathf.Clamp(distance, 200, 600) / 100, 2.0f, 6.0f);

			if (gamePlayers[i].faction == Offworld.Factions.Red)
				GUI.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
			if (gamePlayers[i].faction == Offworld.Factions.Blue)
				GUI.color = new Color(0.0f, 0.5f, 1.0f, 0.5f);

			GUI.DrawTexture(new Rect(savedPlayerScreenPosition.x - enemyTexture.width/denom, Screen.height - savedPlayerScreenPosition.y - enemyTexture.height, enemyTexture.width/(denom/2), enemyTexture.height/(denom/2)), enemyTexture, ScaleMode.ScaleToFit, true);
		}

		// Capital ship 0's cannons are marked only when its first cannon is on another faction
		// than the local player, so that one cannon decides for the whole ship; dead cannons are
		// skipped.
		if (capitalShips[0] != null && capitalShips[0].cannons[0].faction != GetLocalPlayer().faction)
		{
			for (int i = 0; i < capitalShips[0].cannons.Length; i++)
			{
				Vector2 cannonXZ;
				if (!capitalShips[0].cannons[i].dead)
				{
					cannonXZ = new Vector2(capitalShips[0].cannons[i].transform.position.x, capitalShips[0].cannons[i].transform.position.z);
				}
				else
				{
					continue;
				}

				Vector2 player1XZ = new Vector2(GetLocalPlayer().player.transform.position.x, GetLocalPlayer().player.transform.position.z);
				Vector3 player1FwdTrans = GetLocalPlayer().player.transform.TransformPoint(Vector3.forward);
				Vector2 player1FwdXZ = new Vector2(player1FwdTrans.x, player1FwdTrans.z);
				
				float deltaX = player1XZ.x - player1FwdXZ.x;
				float deltaY = player1XZ.y - player1FwdXZ.y;
				float player1Angle = Mathf.Atan2(deltaX, deltaY) * Mathf.Rad2Deg - 180;
				
				deltaX = player1XZ.x - cannonXZ.x;
				deltaY = player1XZ.y - cannonXZ.y;
				float player2Angle = Mathf.Atan2(deltaX, deltaY) * Mathf.Rad2Deg - 180;

				
				float angleDifference = player1Angle - player2Angle + 180;
				while (angleDifference > 360) angleDifference -= 360;
				while (angleDifference < 0) angleDifference += 360;
				
				
				Vector3 savedPlayerScreenPosition = Camera.main.WorldToScreenPoint(capitalShips[0].cannons[i].transform.position);
				savedPlayerScreenPosition.x = Mathf.Clamp(savedPlayerScreenPosition.x, 0, Screen.width);
				savedPlayerScreenPosition.y = Mathf.Clamp(savedPlayerScreenPosition.y, 0, Screen.height);
				
				if (angleDifference > 235 || angleDifference < 115)
					continue;

				var distance = Vector2.Distance(player1XZ, cannonXZ);
				float denom = Mathf.Clamp(Mathf.Clamp(distance, 200, 600) / 100, 2.0f, 6.0f);
				
				if (capitalShips[0].cannons[i].faction == Offworld.Factions.Red)
					GUI.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
				else
					GUI.color = new Color(0.0f, 0.5f, 1.0f, 0.5f);

				GUI.DrawTexture(new Rect(savedPlayerScreenPosition.x - enemyTexture.width/denom, Screen.height - savedPlayerScreenPosition.y - enemyTexture.height, enemyTexture.width/(denom/2), enemyTexture.height/(denom/2)), enemyTexture, ScaleMode.ScaleToFit, true);
			}
		}

		// Same pass for capital ship 1.
		if (capitalShips[1] != null && capitalShips[1].cannons[0].faction != GetLocalPlayer().faction)
		{
			for (int i = 0; i < capitalShips[1].cannons.Length; i++)
			{
				Vector2 cannonXZ;
				if (!capitalShips[1].cannons[i].dead)
				{
					cannonXZ = new Vector2(capitalShips[1].cannons[i].transform.position.x, capitalShips[1].cannons[i].transform.position.z);
				}
				else
				{
					continue;
				}

				Vector2 player1XZ = new Vector2(GetLocalPlayer().player.transform.position.x, GetLocalPlayer().player.transform.position.z);
				Vector3 player1FwdTrans = GetLocalPlayer().player.transform.TransformPoint(Vector3.forward);
				Vector2 player1FwdXZ = new Vector2(player1FwdTrans.x, player1FwdTrans.z);
				
				float deltaX = player1XZ.x - player1FwdXZ.x;
				float deltaY = player1XZ.y - player1FwdXZ.y;
				float player1Angle = Mathf.Atan2(deltaX, deltaY) * Mathf.Rad2Deg - 180;
				
				deltaX = player1XZ.x - cannonXZ.x;
				deltaY = player1XZ.y - cannonXZ.y;
				float player2Angle = Mathf.Atan2(deltaX, deltaY) * Mathf.Rad2Deg - 180;

				
				float angleDifference = player1Angle - player2Angle + 180;
				while (angleDifference > 360) angleDifference -= 360;
				while (angleDifference < 0) angleDifference += 360;
				
				
				Vector3 savedPlayerScreenPosition = Camera.main.WorldToScreenPoint(capitalShips[1].cannons[i].transform.position);
				savedPlayerScreenPosition.x = Mathf.Clamp(savedPlayerScreenPosition.x, 0, Screen.width);
				savedPlayerScreenPosition.y = Mathf.Clamp(savedPlayerScreenPosition.y, 0, Screen.height);
				
				if (angleDifference > 235 || angleDifference < 115)
					continue;

				var distance = Vector2.Distance(player1XZ, cannonXZ);
				float denom = Mathf.Clamp(Mathf.Clamp(distance, 200, 600) / 100, 2.0f, 6.0f);
				
				if (capitalShips[1].cannons[i].faction == Offworld.Factions.Red)
					GUI.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
				else
					GUI.color = new Color(0.0f, 0.5f, 1.0f, 0.5f);

				GUI.DrawTexture(new Rect(savedPlayerScreenPosition.x - enemyTexture.width/denom, Screen.height - savedPlayerScreenPosition.y - enemyTexture.height, enemyTexture.width/(denom/2), enemyTexture.height/(denom/2)), enemyTexture, ScaleMode.ScaleToFit, true);
			}
		}

	}

	/// <summary>
	/// Multiplayer only. Return toggles chat mode: the first press opens an empty input, the second
	/// sends it. Text goes to the master, which relays it to everyone, so a line appears only after
	/// that round trip. Focus is forced every GUI pass to either the text field or a 15 px box
	/// drawn above the top edge, which is how leaving chat mode takes keyboard focus off the field.
	/// </summary>
	private void ChatSystem()
	{
		if (!Offworld.OffworldData.multiplayer)
			return;

		if (Event.current.type == EventType.keyDown && Event.current.keyCode == KeyCode.Return)
		{
			if (!isChatting)
			{
				isChatting = true;
				chatInput = string.Empty;
			}
			else
			{
				isChatting = false;
				// The command /rd, in any letter case, is not sent as chat; it
				// network-instantiates a DebugSphere at the origin. Empty input sends nothing.
				if (chatInput.ToLower() == "/rd")
				{
					PhotonNetwork.Instantiate("DebugSphere", Vector3.zero, Quaternion.identity, 0);
				}
				else if (chatInput != string.Empty)
				{
					photonView.RPC("SendChatMessage", PhotonTargets.MasterClient, chatInput);
				}

				chatInput = string.Empty;
			}
		}

		GUI.color = Color.black;
		for (int i = 0; i < chatMessages.Count; i++)
		{
			// Row 0 sits just above the input field and later rows stack upward; with the list
			// sorted newest first, the newest line is at the bottom.
			GUI.Label(new Rect(10, Screen.height - 55 - 20*i, 800, 30), chatMessages[i].sender + ": " + chatMessages[i].content);
		}
		GUI.color = Color.white;

		GUI.SetNextControlName("ChatInputField");
		// Input is limited to 50 characters.
		chatInput = GUI.TextField(new Rect(10, Screen.height - 30, Screen.width/3, 20), chatInput, 50);
		GUI.SetNextControlName("ChatUnfocusField");
		GUI.Box(new Rect(0, -50, 15, 15), string.Empty);

		if (isChatting)
			GUI.FocusControl("ChatInputField");
		else
			GUI.FocusControl("ChatUnfocusField");
	}

	/// <summary>
	/// T or joystick buttons 4 or 5 cycle the lock through Player-tagged objects. The index first
	/// advances by one with wrap-around; the loop then runs once per object, stepping past ships on
	/// the local faction and locking the current one when it is not. Example: objects [red, blue,
	/// blue], local red, index -1: it becomes 0, red steps to 1, and blue at 1 is locked for the
	/// remaining passes. If every object is friendly, the previous target is kept.
	/// </summary>
	private void TargetingSystem()
	{
		if (GetLocalPlayer() != null && (Input.GetKeyDown(KeyCode.T) || Input.GetButtonDown("joystick button 4") || Input.GetButtonDown("joystick button 5")))
		{
			GameObject[] enemyPlayers = GameObject.FindGameObjectsWithTag("Player");
			targetIndex = targetIndex + 1;

			if(targetIndex >= enemyPlayers.Length)
			{
				targetIndex = 0;
			}

			for(int i = enemyPlayers.Length - 1; i >= 0; i--)
			{
				if (enemyPlayers[targetIndex].GetComponent<Player>().GetFaction() == GetLocalPlayer().faction)
				{
					targetIndex = targetIndex + 1;
					if (targetIndex >= enemyPlayers.Length)
					{
						targetIndex = 0;
					}
					continue;
				}
				targetedPlayer = enemyPlayers[targetIndex].GetComponent<Player>();
			}
		}
	}

	/// <summary>
	/// Gives every roster slot, humans included, the name at its list index, so names follow
	/// position, not ID. Matching names across instances needs the same roster order, which clients
	/// get from the master's snapshot.
	/// </summary>
	private void UpdateNPCNames()
	{
		//hopefully these are in the same order on all client
		for (int i = 0; i < gamePlayers.Count; i++)
		{
			gamePlayers[i].npcName = npcNames[i];
		}
	}

	/// <summary>
	/// Runs only during the NPC spawn window. Each NPC without a ship on a team with tickets gets a
	/// random aircraft and a random primary and secondary from that aircraft's weapon set, then
	/// spawns at its capital ship.
	/// </summary>
	private void UpdateNPCs()
	{
		if (npcRespawnCountDownTimer > 0)
			return;

		for (int i = 0; i < gamePlayers.Count; i++)
		{
			if (!gamePlayers[i].isNPC)
				continue;

			if (gamePlayers[i].player == null)
			{
				if (teamResources[(int)gamePlayers[i].faction] > 0)
				{
					// Random.Range with int bounds excludes the upper bound, so each choice is 0
					// or 1.
					gamePlayers[i].aircraftChoice = (Offworld.Ship)Random.Range(0, 2);
					int randPrimaryWeapon = Random.Range(0, 2);
					int randSecondaryWeapon = Random.Range(0, 2);

					Offworld.AircraftWeapon w = Offworld.Weapons.weapons.Find(w1 => w1.ship == gamePlayers[i].aircraftChoice);

					// A fresh AircraftWeapon keeps the active-weapon choices off the shared entry
					// in Offworld.Weapons; the weapon collections themselves are still shared.
					gamePlayers[i].weaponChoice = new Offworld.AircraftWeapon();

					gamePlayers[i].weaponChoice.activePrimary = w.activePrimary;
					gamePlayers[i].weaponChoice.activeSecondary = w.activeSecondary;
					gamePlayers[i].weaponChoice.primaryWeapons = w.primaryWeapons;
					gamePlayers[i].weaponChoice.secondaryWeapons = w.secondaryWeapons;

					gamePlayers[i].weaponChoice.activeSecondary = gamePlayers[i].weaponChoice.secondaryWeapons[randSecondaryWeapon];
					gamePlayers[i].weaponChoice.activePrimary = gamePlayers[i].weaponChoice.primaryWeapons[randPrimaryWeapon];

					// A ticket is spent only after the free-spawn period and only while the local
					// faction is not Neutral.
					if (spawnCostTimer <= 0 && playerFaction != Offworld.Factions.Neutral)
						teamResources[(int)gamePlayers[i].faction]--;
					SpawnPlayerFromCapital(true, gamePlayers[i].ID, gamePlayers[i].faction);
					statusChanged = true;
				}
			}
		}
	}

	/// <summary>
	/// Resets both teams to 84 tickets and 30000 capital health and zeroes every score, then marks
	/// the snapshot dirty with the restart flag so clients run ClientRestart on the next
	/// serialization; this instance runs it at once.
	/// </summary>
	public void RestartMatch()
	{
		//reset all resources
		for (int i = 0; i < teamResources.Length; i++)
		{
			teamResources[i] = startingResources;
			capitalShipHealth[i] = capitalStartingHealth;
		}

		//reset all kills
		for (int i = 0; i < gamePlayers.Count; i++)
		{
			gamePlayers[i].kills = 0;
			gamePlayers[i].deaths = 0;
		}

		restartClients = true;
		statusChanged = true;
		playObjective = false;

		ClientRestart();
	}

	/// <summary>
	/// Restarts timers on every instance: capitals immune for 10 seconds, local respawn delay and
	/// first NPC wave at 5, and spawns free for 6 seconds (respawnCountdown plus 3). Ships are then
	/// removed so everyone respawns.
	/// </summary>
	private void ClientRestart()
	{
		capitalImmunityTimer = capitalImmunity;
		respawnCountdownTimer = 5;
		npcRespawnCountDownTimer = 5;
		spawnCostTimer = respawnCountdown + 3;

		if (!Offworld.OffworldData.multiplayer)
		{
			// Singleplayer removes the local ship and every NPC ship directly.
			if (GetLocalPlayer() != null)
				if (GetLocalPlayer().player != null)
					GetLocalPlayer().player.NetworkDestroy(false);

			for (int i = 0; i < gamePlayers.Count; i++)
			{
				if (gamePlayers[i].isNPC)
					if (gamePlayers[i].player != null)
						gamePlayers[i].player.NetworkDestroy(false);
			}
		}
		else
		{
			// Multiplayer: each instance destroys only its own ship, clearing its buffered RPCs
			// first so late joiners do not replay them for a removed object; the master also
			// destroys the NPC ships it owns.
			if (GetLocalPlayer() != null)
				if (GetLocalPlayer().player != null)
				{
					PhotonNetwork.RemoveRPCs(GetLocalPlayer().player.photonView);
					PhotonNetwork.Destroy(GetLocalPlayer().player.photonView.gameObject);
				}

			if (PhotonNetwork.isMasterClient)
			{
				for (int i = 0; i < gamePlayers.Count; i++)
				{
					if (gamePlayers[i].isNPC)
						if (gamePlayers[i].player != null && gamePlayers[i].owner == PhotonNetwork.player)
							gamePlayers[i].player.NetworkDestroy(false);
				}
			}
		}
	}

	/// <summary>
	/// Runs once either team is out of tickets. Live ships are counted from Player-tagged objects,
	/// humans by their roster faction and NPCs by their own faction.
	/// </summary>
	private void CheckTeamSizes()
	{
		//One of the teams still has resources, game is still going
		if (teamResources[0] > 0 && teamResources[1] > 0)
			return;

		int redPlayers = 0;
		int bluePlayers = 0;

		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Player");
		foreach (GameObject go in gameObjects)
		{
			Player playerComponent = go.GetComponent<Player>();

			if (!playerComponent.IsNPC())
			{
				if (GetGamePlayer(playerComponent.GetID()).faction == Offworld.Factions.Red)
				{
					redPlayers++;
				}
				else if (GetGamePlayer(playerComponent.GetID()).faction == Offworld.Factions.Blue)
				{
					bluePlayers++;
				}

				continue;
			}

			if (playerComponent.GetFaction() == Offworld.Factions.Red)
			{
				redPlayers++;
			}
			else if (playerComponent.GetFaction() == Offworld.Factions.Blue)
			{
				bluePlayers++;
			}
		}

		// If the local human's team is out of tickets and the local ship is dead, the side with
		// more live ships wins at once; a tie declares nothing here. The objective cue plays once
		// per match, since RestartMatch clears playObjective. Example: local red dead, 2 red
		// ships, 5 blue: Blue wins.
		if (GetLocalPlayer() != null && teamResources[(int)GetLocalPlayer().faction] <= 0)
        {
			if(GetLocalPlayer().player == null)
            {
				if (redPlayers > bluePlayers)
					TeamVictory(Offworld.Factions.Red);

				if (bluePlayers > redPlayers)
					TeamVictory(Offworld.Factions.Blue);
            }
		    if(!playObjective)
		    {
			    playObjective = true;
			    interfaceScript.interfacePanel.PlayObjective();
		    }
        }

		// Otherwise a side loses only with no ships and no tickets. If both sides have no ships,
		// those checks still run first and the match then restarts in the same call.
		if (redPlayers > 0 && bluePlayers > 0)
			return;

		if (redPlayers <= 0 && teamResources[0] <= 0)
			TeamVictory(Offworld.Factions.Blue);

		if (bluePlayers <= 0 && teamResources[1] <= 0)
			TeamVictory(Offworld.Factions.Red);

		//Match went to stalemate, or everyone left. Both teams raced to last player dead
		if (redPlayers <= 0 && bluePlayers <= 0)
			RestartMatch();
	}

	/// <summary>
	/// Returns the team with fewer roster slots, counting only humans when onlyHumans is set; on a
	/// tie it picks Red or Blue at random, as Random.Range(0, 2) yields 0 or 1.
	/// </summary>
	private Offworld.Factions GetSmallestTeam(bool onlyHumans)
	{
		//Count players on each team so we can pick the team with the fewest
		int redPlayers = 0;
		int bluePlayers = 0;

		for (int i = 0; i < gamePlayers.Count; i++)
		{
			if (gamePlayers[i].isNPC && onlyHumans)
				continue;

			if (gamePlayers[i].faction == Offworld.Factions.Red)
			{
				redPlayers++;
			}
			else if (gamePlayers[i].faction == Offworld.Factions.Blue)
			{
				bluePlayers++;
			}
		}

		//if red team has more than blue it returns blue
		//otherwise it checks if blue has more than red, and returns red for me to swap teams
		if (redPlayers > bluePlayers)
			return Offworld.Factions.Blue;
		else if (bluePlayers > redPlayers)
			return Offworld.Factions.Red;

		//If both teams are equal, choose at random between blue and red
		return (Offworld.Factions)Random.Range(0, 2);
	}

	/// <summary>
	/// In multiplayer VictoryMessage goes to all instances, this one included; singleplayer shows
	/// the window directly. The local ship is then destroyed.
	/// </summary>
	private void TeamVictory(Offworld.Factions faction)
	{
		if (Offworld.OffworldData.multiplayer)
			photonView.RPC("VictoryMessage", PhotonTargets.All, (int)faction);
		else
		{
			showVictoryWindow = true;
			winningFaction = faction;
			interfaceScript.VictoryWindow();
		}

		if (GetLocalPlayer() != null && GetLocalPlayer().player != null)
			GetLocalPlayer().player.NetworkDestroy(false);
	}

	/// <summary>
	/// Recreates the capital ship of any team whose reference is missing while its health is above
	/// zero, the team index doubling as the faction. In multiplayer SetupCapital goes out as an
	/// AllBuffered RPC so players joining later also run it.
	/// </summary>
	private void CheckCapitalShips()
	{
		for (int i = 0; i < capitalShips.Length; i++)
		{

			if (capitalShips[i] == null && GetCapitalHealth((Offworld.Factions) i) > 0)
			{
				if (Offworld.OffworldData.multiplayer)
				{
					capitalShips[i] = PhotonNetwork.Instantiate("CapitalShips/" + Offworld.OffworldData.teamSuffix[i] + "_CapitalShip", Vector3.zero, Quaternion.identity, 0).GetComponent<CapitalShip>();
					capitalShips[i].photonView.RPC("SetupCapital", PhotonTargets.AllBuffered, i);
				}
				else
				{
					GameObject go = (GameObject)Object.Instantiate(Resources.Load("CapitalShips/" + Offworld.OffworldData.teamSuffix[i] + "_CapitalShip"), Vector3.zero, Quaternion.identity);

					capitalShips[i] = go.GetComponent<CapitalShip>();
					capitalShips[i].SetupCapital(i);
				}
			}
		}
	}

	/// <summary>
	/// Syncs observedConnections to the room's player list, keeps humans still connected, adds
	/// humans who have picked a faction, fills or trims each team to 16 slots with NPCs, removes
	/// duplicate IDs, and relinks or destroys ship objects by ID.
	/// </summary>
	private void CheckGamePlayers()
	{
		// Update list of player this instance is watching (used for joining and leaving players)
		List<ObservedPhotonPlayer> observedNewConnections = new List<ObservedPhotonPlayer>();

		// Existing entries are reused so a chosen faction survives; new connections start Neutral
		// and departed ones drop out.
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
		{
			bool connectionFound = false;
			//check if we have the connection in the observed list already
			for (int j = 0; j < observedConnections.Count; j++)
			{
				if (observedConnections[j].player == PhotonNetwork.playerList[i])
				{
					observedNewConnections.Add(observedConnections[j]);
					connectionFound = true;
					break;
				}
			}

			if (connectionFound)
				continue;
			
			observedNewConnections.Add(new ObservedPhotonPlayer(PhotonNetwork.playerList[i], Offworld.Factions.Neutral));
		}

		observedConnections = observedNewConnections;



		//Observed is changed, now the traditions continue!
		//Check if any humans have left or joined in the game since the last frame
		//If a player leaves the game without needing to be revived, we want to destroy their ship
		//But if a player has died but wants to respawn, we wont have to destroy their ship and thus save network traffic
		List<GamePlayer> matchedPlayers = new List<GamePlayer>();
		// Keeps each human slot whose owner is still observed; humans who left are dropped here.
		for (int i = 0; i < observedConnections.Count; i++)
		{
			for (int j = 0; j < gamePlayers.Count; j++)
			{
				if (gamePlayers[j].isNPC)
					continue;
				
				if (gamePlayers[j].owner == observedConnections[i].player)
				{
					matchedPlayers.Add(gamePlayers[j]);
					break;
				}
			}
		}

		for (int i = 0; i < observedConnections.Count; i++)
		{
			bool playerFound = false;
			for (int j = 0; j < gamePlayers.Count; j++)
			{
				if (gamePlayers[j].isNPC)
					continue;
				
				if (gamePlayers[j].owner == observedConnections[i].player)
				{
					playerFound = true;
					break;
				}
			}

			// A connection without a slot gets one only once its faction is chosen; statusChanged
			// is set either way.
			if (!playerFound)
			{
				if (observedConnections[i].faction != Offworld.Factions.Neutral)
					matchedPlayers.Add(CreateNewPlayer(observedConnections[i].player, observedConnections[i].faction, false));
				statusChanged = true;
			}
		}

		// NPCs are appended after the humans, so in the rebuilt list humans come first.
		for (int i = 0; i < gamePlayers.Count; i++)
		{
			if (gamePlayers[i].isNPC)
				matchedPlayers.Add(gamePlayers[i]);
		}

		gamePlayers = matchedPlayers;

		int redPlayers = 0;
		int bluePlayers = 0;

		// Count red and blue players
		for (int i = 0; i < gamePlayers.Count; i++)
		{
			if (gamePlayers[i].faction == Offworld.Factions.Red)
			{
				redPlayers++;
			}
			else if (gamePlayers[i].faction == Offworld.Factions.Blue)
			{
				bluePlayers++;
			}
		}

		// Each team is held at 16 slots, humans and NPCs together. Example: a human joining Red
		// makes 17, so numberToSpawn is -1 and one Red NPC goes, which is why FactionSelect needs
		// an NPC on the chosen team. Missing slots become NPCs owned by this instance's
		// connection.
		int[] numberToSpawn = new int[] { 16 - redPlayers, 16 - bluePlayers };

		for (int i = 0; i < 2; i++)
		{
			if (numberToSpawn[i] > 0)
			{
				for (int j = 0; j < numberToSpawn[i]; j++)
				{
					gamePlayers.Add(CreateNewPlayer(PhotonNetwork.player, (Offworld.Factions) i, true));
				}
				statusChanged = true;
			}
			else if (numberToSpawn[i] < 0)
			{
				// Surplus removal walks backward from the end, destroying the ship of and removing
				// each NPC of that team until the surplus is gone or the walk reaches the front.
				int index = gamePlayers.Count - 1;
				while (numberToSpawn[i] < 0)
				{
					if (gamePlayers[index].isNPC && (int)gamePlayers[index].faction == i)
					{
						if (gamePlayers[index].player != null)
							gamePlayers[index].player.NetworkDestroy(false);
						gamePlayers.RemoveAt(index);
						numberToSpawn[i]++;
					}
					index = index - 1;
					if (index == 0)
					{
						break;
					}
				}			
				statusChanged = true;
			}
		}

		//if there are any players with duplicate IDs, remove the duplicates
		List<int> ids = new List<int>();
		// Duplicate IDs are settled walking from the end, so the last slot with an ID stays and
		// earlier ones are removed with their ships. ids and usedPlayers are parallel lists built
		// in that order.
		List<bool> usedPlayers = new List<bool>();
		for (int i = gamePlayers.Count - 1; i >= 0; i--)
		{
			if (ids.Contains(gamePlayers[i].ID) == false)
			{
				ids.Add(gamePlayers[i].ID);
				usedPlayers.Add(false);
			}
			else
			{
				if (gamePlayers[i].player != null)
					gamePlayers[i].player.NetworkDestroy(false);
				gamePlayers.RemoveAt(i);
			}
		}

		//If any players lost their connection, delete their ship
		GameObject[] playerObjects = GameObject.FindGameObjectsWithTag("Player");
		// Each Player-tagged ship claims the first unclaimed slot with its ID and becomes that
		// slot's ship; a ship whose ID no slot holds is destroyed. Ships with ID -1 are left
		// alone.
		for (int i = playerObjects.Length - 1; i >= 0; i--)
		{
			Player player = playerObjects[i].GetComponent<Player>();

			if (player.GetID() == -1)
				continue;

			//rematch on the gameplayer using ID the player objects from another script
			bool gameplayerFound = false;
			for (int j = 0; j < ids.Count; j++)
			{
				if (player.GetID() == ids[j] && !usedPlayers[j])
				{
					usedPlayers[j] = true;
					GetGamePlayer(ids[j]).player = player;
					gameplayerFound = true;
				}
			}

			//if no gameplayer has claimed the player object, destroy it
			//because it belongs to a player that no longer exists
			if (!gameplayerFound)
				player.NetworkDestroy(false);
		}
	}

	/// <summary>
	/// Both overloads take the next ID from playerNumber and advance it, so IDs stay unique within
	/// a session.
	/// </summary>
	private GamePlayer CreateNewPlayer(Offworld.Factions faction, bool isNPC)
	{
		GamePlayer newPlayer = new GamePlayer(faction, isNPC, playerNumber);
		playerNumber++;
		return newPlayer;
	}

	private GamePlayer CreateNewPlayer(PhotonPlayer owner, Offworld.Factions faction, bool isNPC)
	{
		GamePlayer newPlayer = new GamePlayer(owner, faction, isNPC, playerNumber);
		playerNumber++;
		return newPlayer;
	}

	/// <summary>
	/// Multiplayer master only: recreates the ship for the slot with this ID when it has none, at
	/// the given position and rotation, and marks the slot as an NPC owned by this connection. ID
	/// -1, unknown IDs and slots that already have a ship are ignored.
	/// </summary>
	public void RegisterNPC(int id, Offworld.Factions faction, Vector3 position, Vector3 rotation)
	{
		if (!Offworld.OffworldData.multiplayer)
			return;

		//Only register NPCs if we are the masterClient
		if (!PhotonNetwork.isMasterClient && Offworld.OffworldData.multiplayer)
			return;

		//If the local instance wasn't part of a game, clients won't have an ID yet
		if (id == -1)
			return;

		GamePlayer gamePlayer = GetGamePlayer(id);

		if (gamePlayer == null)
			return;

		//Only add a new NPC if the local instance doesnt have a GamePlayer with the same ID
		if (gamePlayer.player != null)
			return;

		//If the code gets to this point, it means that this is an NPC being created
		gamePlayer.isNPC = true;
		gamePlayer.owner = PhotonNetwork.player;
		GameObject go = PhotonNetwork.Instantiate("Ships/" + Offworld.OffworldData.teamSuffix[(int)GetGamePlayer(id).faction] + "_" + Offworld.OffworldData.availableAircrafts[(int)GetGamePlayer(id).aircraftChoice] + "Aircraft", position, Quaternion.identity, 0);
		gamePlayer.player = go.GetComponent<Player>();
		gamePlayer.player.Create(true, faction, id, GetGamePlayer(id).weaponChoice, GetGamePlayer(id).aircraftChoice);
		gamePlayer.player.aircraft.SetRotation(rotation);
		statusChanged = true;
	}

	/// <summary>
	/// Spawns the slot's ship at a spawn point of the first capital ship of the faction; if none of
	/// that faction is tagged in the scene, nothing spawns. NPC spawns are master-only in
	/// multiplayer. The prefab path joins the team suffix and aircraft name. Human spawns restart
	/// the camera on the new ship; NPC spawns call StartRandom.
	/// </summary>
	private void SpawnPlayerFromCapital(bool isNPC, int ID, Offworld.Factions faction)
	{
		//Again, only setting from master client
		if (isNPC && !PhotonNetwork.isMasterClient && Offworld.OffworldData.multiplayer)
			return;

		GameObject[] capitalShips = GameObject.FindGameObjectsWithTag("CapitalShip");
		foreach (GameObject capitalShip in capitalShips)
		{
			CapitalShip shipComponent = capitalShip.GetComponent<CapitalShip>();
			if (shipComponent.faction == faction)
			{
				Offworld.Coordinate spawnPoint = shipComponent.GetSpawnPoint(isNPC);

				Vector3 position = spawnPoint.position;
				Quaternion rotation = Quaternion.Euler(new Vector3(0, spawnPoint.rotation, 0));

				GameObject NewPlayer;

				if (Offworld.OffworldData.multiplayer)
				{
					NewPlayer = PhotonNetwork.Instantiate("Ships/" + Offworld.OffworldData.teamSuffix[(int)GetGamePlayer(ID).faction] + "_" + Offworld.OffworldData.availableAircrafts[(int)GetGamePlayer(ID).aircraftChoice] + "Aircraft", position, rotation, 0);
				} 
				else
				{
					NewPlayer = (GameObject)Object.Instantiate(Resources.Load("Ships/" + Offworld.OffworldData.teamSuffix[(int)GetGamePlayer(ID).faction] + "_" + Offworld.OffworldData.availableAircrafts[(int)GetGamePlayer(ID).aircraftChoice] + "Aircraft"), position, rotation);
				}

				GetGamePlayer(ID).player = NewPlayer.GetComponent<Player>();
				GetGamePlayer(ID).player.Create(isNPC, faction, ID, GetGamePlayer(ID).weaponChoice, GetGamePlayer(ID).aircraftChoice);
				if(!isNPC)
					Camera.main.GetComponent<NewCamera>().Start();
				else
					GetGamePlayer(ID).player.StartRandom();

				break;
			}
		}
	}

	/// <summary>
	/// Accepted only from the master; a client whose gameVersion differs leaves the room, and
	/// OnLeftRoom then returns it to scene 0.
	/// </summary>
	[RPC]
	private void VersionCheck(string version, PhotonMessageInfo info)
	{
		if (info.sender != PhotonNetwork.masterClient)
			return;

		if (version != Offworld.OffworldData.gameVersion)
			PhotonNetwork.LeaveRoom();
	}

	/// <summary>
	/// Runs on the master for a client's faction choice. A faction is set only once, from Neutral,
	/// and only if the chosen team still has an NPC slot to give up; otherwise the request is
	/// dropped and the client stays Neutral.
	/// </summary>
	[RPC]
	private void FactionSelect(int faction, PhotonMessageInfo info)
	{
		for (int i = 0; i < observedConnections.Count; i++)
		{
			//if the observed connection is trying to give us their faction and we have no faction set
			if (observedConnections[i].player == info.sender && observedConnections[i].faction == Offworld.Factions.Neutral)
			{
				int numberOfValidNPCs = 0;
				for (int j = 0; j < gamePlayers.Count; j++)
				{
					if ((int)gamePlayers[j].faction == faction && gamePlayers[j].isNPC)
						numberOfValidNPCs++;
				}
				//only set the faction if thereis a ai for us to remove later!
				if (numberOfValidNPCs > 0)
					observedConnections[i].faction = (Offworld.Factions)faction;
				break;
			}
		}
	}

	/// <summary>
	/// The master decides respawns. Its own request is refused while its countdown runs; other
	/// senders' countdowns are checked on their side in RecieveRespawn. A ticket is spent unless
	/// spawns are still free, and the approval goes back only to the sender.
	/// </summary>
	[RPC]
	private void RequestRespawn(PhotonMessageInfo info)
	{
		if (!PhotonNetwork.isMasterClient)
			return;

		if (info.sender == PhotonNetwork.player && respawnCountdownTimer > 0)
			return;

		int f = (int)GetGamePlayer(info.sender).faction;
		if (teamResources[f] > 0)
		{
			if (spawnCostTimer <= 0)
				teamResources[f]--;
			photonView.RPC("RecieveRespawn", info.sender);
			statusChanged = true;
		}
	}

	/// <summary>
	/// Ignored unless from the master, and while there is no local player, a ship already exists,
	/// or the countdown is above zero. Otherwise it resets the respawn UI, spawns at the team's
	/// capital ship and locks the cursor.
	/// </summary>
	[RPC]
	private void RecieveRespawn(PhotonMessageInfo info)
	{
		if (info.sender != PhotonNetwork.masterClient)
			return;

		if (GetLocalPlayer() == null)
			return;

		if (GetLocalPlayer().player != null)
			return;

		if (respawnCountdownTimer > 0)
			return;

		InterfaceScript uiScript = GameObject.Find("Interface").GetComponent<InterfaceScript>();
		uiScript.Respawn();


		SpawnPlayerFromCapital(false, GetLocalPlayer().ID, GetLocalPlayer().faction);

		Screen.lockCursor = true;
	}

	/// <summary>
	/// Shows the victory window for the given faction on each instance that receives it.
	/// </summary>
	[RPC]
	private void VictoryMessage(int faction, PhotonMessageInfo info)
	{
		showVictoryWindow = true;
		winningFaction = (Offworld.Factions) faction;
		interfaceScript.VictoryWindow();
	}

	[RPC]
	public void CapitalShipDamage(int component, int faction, float damage)
	{
	}

	/// <summary>
	/// Master only. Self-kills and ID -1 are ignored. The killer scores only for a kill on the
	/// other team; the victim's death always counts, and the result is broadcast as a kill
	/// notification.
	/// </summary>
	[RPC]
	private void AddPlayerKill(int killer, int victim, PhotonMessageInfo info)
	{
		if (killer == -1 || victim == -1)
			return;

		if (killer == victim)
			return;

		if (!PhotonNetwork.isMasterClient)
			return;

		if (killer >= 0 && GetGamePlayer(victim).faction != GetGamePlayer(killer).faction)
			GetGamePlayer(killer).kills += 1;

		GetGamePlayer(victim).deaths += 1;
		photonView.RPC("SendKillNotification", PhotonTargets.All, killer, victim);
		statusChanged = true;
	}

	/// <summary>
	/// Deaths with no killer, accepted by the master only from the victim's owner. reason is passed
	/// as the killer argument of SendKillNotification, where negative values choose the phrase.
	/// </summary>
	[RPC]
	private void AddPlayerDeath(int victim, int reason, PhotonMessageInfo info)
	{
		if (victim == -1)
			return;
		if (!PhotonNetwork.isMasterClient)
			return;

		if (GetGamePlayer(victim).owner != info.sender)
			return;

		GetGamePlayer(victim).deaths += 1;

		photonView.RPC("SendKillNotification", PhotonTargets.All, reason, victim);
		statusChanged = true;
	}

	/// <summary>
	/// Builds a kill feed entry from master-sent IDs. A kill between two slots becomes three parts,
	/// killer, verb and victim, each coloured by team; the verb is betrayed when both are on one
	/// team. A negative killer is a cause of death and becomes the victim plus a fixed phrase
	/// chosen by that value. Entries expire after 3 seconds and only the five newest stay.
	/// </summary>
	[RPC]
	private void SendKillNotification(int killer, int victim, PhotonMessageInfo info)
	{
		if (info.sender != PhotonNetwork.masterClient)
			return;

		KillNotification notification = new KillNotification();
		notification.expiryTime = Time.time + 3.0f;

		string victimName = string.Empty;

		if (GetGamePlayer(victim).isNPC) {
			victimName = GetGamePlayer(victim).npcName;
		} 
		else 
		{
			victimName = GetGamePlayer(victim).owner.name;
		}

		if (killer >= 0 && victim >= 0)
        {

            string killerName = string.Empty;

			if (GetGamePlayer(killer).isNPC)
			{
				killerName = GetGamePlayer(killer).npcName;
			}
			else 
			{
				killerName = GetGamePlayer(killer).owner.name;
			}

			string killMessage = "killed";
			if (GetGamePlayer(killer).faction == GetGamePlayer(victim).faction)
				killMessage = "betrayed";

			Color teamColor = Color.black;

			if (GetGamePlayer(killer).faction == Offworld.Factions.Red)
				teamColor = Color.red;

			if (GetGamePlayer(killer).faction == Offworld.Factions.Blue)
				teamColor = Color.blue;

			Color victimColor = Color.black;

			if (GetGamePlayer(victim).faction == Offworld.Factions.Red)
				victimColor = Color.red;

			if (GetGamePlayer(victim).faction == Offworld.Factions.Blue)
				victimColor = Color.blue;

			notification.content = new List<NotificationContent>();
			notification.content.Add(new NotificationContent(teamColor, killerName));
			notification.content.Add(new NotificationContent(Color.black, killMessage));
			notification.content.Add(new NotificationContent(victimColor, victimName));
		}
		else if (killer < 0)
		{
			//other ways of dying

			Color victimColor = Color.black;

			if (GetGamePlayer(victim).faction == Offworld.Factions.Red)
				victimColor = Color.red;

			if (GetGamePlayer(victim).faction == Offworld.Factions.Blue)
				victimColor = Color.blue;

			notification.content = new List<NotificationContent>();

			if (killer == (int)Offworld.Types.PlayerKills.Terrain)
			{
				notification.content.Add(new NotificationContent(victimColor, victimName));
				notification.content.Add(new NotificationContent(Color.black, "flew into a rock"));
			}
			else if (killer == (int)Offworld.Types.PlayerKills.Capital)
			{
				notification.content.Add(new NotificationContent(victimColor, victimName));
				notification.content.Add(new NotificationContent(Color.black, "flew into a capital ship"));
			}
			else if (killer == (int)Offworld.Types.PlayerKills.PlayerCollision)
			{
				notification.content.Add(new NotificationContent(victimColor, victimName));
				notification.content.Add(new NotificationContent(Color.black, "flew into another ship"));
			}
			else if (killer == -4)
			{
				notification.content.Add(new NotificationContent(victimColor, victimName));
				notification.content.Add(new NotificationContent(Color.black, "got killed by a turret"));
			}
		}
		
		killNotifications.Add(notification);
			
		while (killNotifications.Count > 5)
		{
			killNotifications.RemoveAt(0);
		}
	}

	/// <summary>
	/// The master relays each line to all instances, stamping it with its own Time.time so every
	/// instance orders lines by one clock.
	/// </summary>
	[RPC]
	private void SendChatMessage(string content, PhotonMessageInfo info)
	{
		if (!PhotonNetwork.isMasterClient)
			return;

		photonView.RPC("ReceiveChatMessage", PhotonTargets.All, info.sender, content, Time.time);
	}

	/// <summary>
	/// Only lines relayed by the master are shown. The sort compares the second argument with the
	/// first, giving newest first, and trimming from the end drops the oldest: with six kept, a
	/// seventh line pushes out the earliest.
	/// </summary>
	[RPC]
	private void ReceiveChatMessage(PhotonPlayer sender, string content, float timeStamp, PhotonMessageInfo info)
	{
		if (info.sender != PhotonNetwork.masterClient)
			return;

		ChatMessage message = new ChatMessage();
		message.sender = sender.name;
		message.content = content;
		message.timeStamp = timeStamp;
		chatMessages.Add(message);

		// sort on timestamp.. I don't know how long I have to wait for Photon to actually follow the orders of RPC calls, but this is to make sure everything is always in the same order
		chatMessages.Sort((ChatMessage y, ChatMessage x) => x.timeStamp.CompareTo(y.timeStamp));

		while (chatMessages.Count > maxMessages)
		{
			chatMessages.RemoveAt(chatMessages.Count - 1);
		}
	}

	/// <summary>
	/// Singleplayer respawn, refused while the countdown is above zero. With tickets left the ship
	/// spawns at the team's capital ship, and a ticket is spent only after the free-spawn period.
	/// The countdown is reset to 4 for the next death and the cursor is locked.
	/// </summary>
	private void LocalRespawn()
	{
		InterfaceScript uiScript = GameObject.Find("Interface").GetComponent<InterfaceScript>();

		if (respawnCountdownTimer > 0)
			return;

		int f = (int)GetLocalPlayer().faction;
		if (teamResources[f] > 0)
		{
			SpawnPlayerFromCapital(false, GetLocalPlayer().ID, GetLocalPlayer().faction);
			if (spawnCostTimer <= 0)
			{
				teamResources[f]--;
				respawning = false;
				respawnCountdownTimer = 4;
			}
		}

		uiScript.Respawn();
		Screen.lockCursor = true;
		respawnCountdownTimer = 4;
	}

	/// <summary>
	/// Singleplayer scoring. ID -1 and self-kills are ignored. Victim -5 is not a slot: the killer
	/// gains a kill, no death is recorded, and LocalKillNotification reports it as Enemy Cannon. A
	/// kill on the other team adds one, on the same team subtracts one. Example: at 3 kills,
	/// killing a blue NPC as red gives 4; killing a red NPC gives 2.
	/// </summary>
	public void LocalAddPlayerKill(int killer, int victim)
	{
		if (killer == -1)
			return;

		if (victim == -1)
			return;

		if (killer == victim)
			return;

		if (killer >= 0)
		{
			if (victim == -5)
			{
				GetGamePlayer(killer).kills += 1;
			}
			else if (GetGamePlayer(victim).faction != GetGamePlayer(killer).faction)
			{
				GetGamePlayer(killer).kills += 1;
			}
			else if (GetGamePlayer(victim).faction == GetGamePlayer(killer).faction)
			{
				GetGamePlayer(killer).kills -= 1;
			}
		}

		if (victim != -5)
		{
			GetGamePlayer(victim).deaths += 1;
		}

		LocalKillNotification(killer, victim);
	}

	/// <summary>
	/// Singleplayer capital damage, ignored during the 10 seconds of immunity after a restart. At
	/// or below zero, health is clamped to 0 and the team loses all tickets, so CheckTeamSizes can
	/// end the match once its ships are gone. Example: 200 health hit for 300 becomes 0 with 0
	/// tickets.
	/// </summary>
	public void LocalCapitalShipDamage(int faction, float damage)
	{
		if (capitalImmunityTimer > 0)
			return;

		capitalShipHealth[faction] -= damage;

		if (capitalShipHealth[faction] <= 0)
		{
			capitalShipHealth[faction] = 0;
			teamResources[faction] = 0;
		}
	}

	/// <summary>
	/// Singleplayer kill reporting, skipped while the player has no faction. Only kills by the
	/// human while its ship exists reach the interface panel, as the victim's name, prefixed
	/// Betrayed for a teammate, or Enemy Cannon for victim -5. An NPC killer only copies the local
	/// death count into the interface.
	/// </summary>
	public void LocalKillNotification(int killer, int victim)
	{
        //NOTIFICATION MESSAGE STUFF
		if(playerFaction == Offworld.Factions.Neutral)
		{
		    return;
		}
		string victimName = "Player";
		string killerName = string.Empty;
		if(victim != -5)
        {
            if (GetGamePlayer(victim).isNPC)
            {
                victimName = GetGamePlayer(victim).npcName;
            }
            else 
            {
                victimName = PhotonNetwork.player.name;
            }
        }
		if (killer >= 0 && victim >= 0)
		{
			if (GetGamePlayer(killer).faction == GetGamePlayer(victim).faction)
            {
                victimName = "Betrayed " + victimName;
            }
			if (GetGamePlayer(killer).isNPC)
			{
				interfaceScript._deaths = GetLocalPlayer().deaths;
				killerName = GetGamePlayer(killer).npcName;
			}
			else
			{
				if(GetLocalPlayer().player != null)
                {
                    InterfacePanel panel = GameObject.Find("InterfacePanel").GetComponent<InterfacePanel>();
					killerName = PhotonNetwork.player.name;
					panel.UpdateKills(victimName);
					return;
                }
			}
		}
		else if(killer >= 0 && victim == -5)
        {
			if(!GetGamePlayer(killer).isNPC)
            {
				if(GetLocalPlayer().player != null)
                {
					killerName = PhotonNetwork.player.name;
					InterfacePanel panel = GameObject.Find("InterfacePanel").GetComponent<InterfacePanel>();
					panel.UpdateKills("Enemy Cannon");
					return;
				}
			} 
        }
	}

	/// <summary>
	/// Photon calls this on the owner to write and on others to read. Each pass starts with the
	/// dirty flag and carries the rest only when it is set. The reader must take values in the same
	/// order and count: per slot owner, ID, faction, NPC flag, kills, deaths, aircraft; then the
	/// restart flag, respawn countdown, per team the tickets then capital health twice, and last
	/// playerNumber.
	/// </summary>
	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (!Offworld.OffworldData.multiplayer)
			return;

		if (stream.isWriting)
		{

			stream.SendNext(statusChanged);

			if (statusChanged)
			{
				stream.SendNext(gamePlayers.Count);
				for (int i = 0; i < gamePlayers.Count; i++)
				{
					stream.SendNext(gamePlayers[i].owner);
					stream.SendNext(gamePlayers[i].ID);
					stream.SendNext((int)gamePlayers[i].faction);
					stream.SendNext(gamePlayers[i].isNPC);
					stream.SendNext(gamePlayers[i].kills);
					stream.SendNext(gamePlayers[i].deaths);
					stream.SendNext((int)gamePlayers[i].aircraftChoice);
				}

				stream.SendNext(restartClients);
				if (restartClients)
					restartClients = false;

				stream.SendNext(respawnCountdownTimer);

				for (int i = 0; i < 2; i++)
				{
					stream.SendNext(teamResources[i]);

					for (int j = 0; j < 2; j++)
					{
						// The inner loop writes one team's health twice, and the reader reads
						// twice into the same element, so both sides stay in step.
						stream.SendNext(capitalShipHealth[i]);
					}
				}
				
				
				stream.SendNext(playerNumber);
				
				statusChanged = false;
			}
		}
		else
		{
			bool masterStatusChanged = (bool)stream.ReceiveNext();

			if (masterStatusChanged)
			{
				hasUpdatedStream = true;

				int playerCount = (int)stream.ReceiveNext();
				List<GamePlayer> gamePlayerList = new List<GamePlayer>();
				for (int i = 0; i < playerCount; i++)
				{
					PhotonPlayer owner = (PhotonPlayer)stream.ReceiveNext();
					int ID = (int)stream.ReceiveNext();
					Offworld.Factions faction = (Offworld.Factions)(int)stream.ReceiveNext();
					bool isNPC = (bool)stream.ReceiveNext();

					GamePlayer newPlayer = new GamePlayer(owner, faction, isNPC, ID);
					newPlayer.kills = (int)stream.ReceiveNext();
					newPlayer.deaths = (int)stream.ReceiveNext();
					newPlayer.aircraftChoice = (Offworld.Ship)((int)stream.ReceiveNext());

					// Slots are rebuilt from scratch, so only the local human's ship reference
					// carries over; other slots start without a ship.
					if (owner == PhotonNetwork.player)
						if (GetLocalPlayer() != null)
							newPlayer.player = GetLocalPlayer().player;

					gamePlayerList.Add(newPlayer);
				}

				gamePlayers = gamePlayerList;
				bool restarting = (bool)stream.ReceiveNext();
				// A restart flagged by the master resets this client's timers and its own ship.
				if (restarting)
					ClientRestart();
				restartClients = false;

				// The countdown written by the master replaces the local value.
				respawnCountdownTimer = (float)stream.ReceiveNext();

				for (int i = 0; i < 2; i++)
				{
					teamResources[i] = (int)stream.ReceiveNext();

					for (int j = 0; j < 2; j++)
					{
						capitalShipHealth[i] = (float)stream.ReceiveNext();
					}
				}

				// Clients keep playerNumber 5 ahead of the master's value.
				playerNumber = (int)stream.ReceiveNext()+5;

				statusChanged = false;
			}
		}
	}

	public bool HasUpdatedStream()
	{
		return hasUpdatedStream;
	}

	/// <summary>
	/// Multiplayer only: the human slot owned by that connection, or null. Singleplayer logs an
	/// error and returns null.
	/// </summary>
	public GamePlayer GetGamePlayer(PhotonPlayer player)
	{
		if (!Offworld.OffworldData.multiplayer)
		{
			Debug.LogError("GetGamePlayer(PhotonPlayer) is being called, which is a multiplayer only function");
			return null;
		} 

		for (int i = 0; i < gamePlayers.Count; i++)
		{
			if (gamePlayers[i].owner == player && !gamePlayers[i].isNPC)
				return gamePlayers[i];
		}
		return null;
	}

	/// <summary>
	/// Linear search by ID; null when no slot has it.
	/// </summary>
	public GamePlayer GetGamePlayer(int id)
	{
		for (int i = 0; i < gamePlayers.Count; i++)
		{
			if (gamePlayers[i].ID == id)
				return gamePlayers[i];
		}
		return null;
	}

	/// <summary>
	/// Singleplayer treats the first roster slot as the human unless it is an NPC; multiplayer
	/// finds the human slot owned by this connection. Null while no such slot exists, such as
	/// before a faction is picked.
	/// </summary>
	public GamePlayer GetLocalPlayer()
	{
		if (!Offworld.OffworldData.multiplayer)
		{
			if (gamePlayers.Count > 0)
			{
				if (gamePlayers[0].isNPC)
					return null;
				return gamePlayers[0];
			}
			return null;
		}

		for (int i = 0; i < gamePlayers.Count; i++)
		{
			if (gamePlayers[i].owner == PhotonNetwork.player && !gamePlayers[i].isNPC)
				return gamePlayers[i];
		}

		return null;
	}

	/// <summary>
	/// Returns new GamePlayer objects so callers can change their fields without touching the
	/// roster; ship, owner and loadout still refer to the same objects, and npcName and
	/// factionChoice are not copied.
	/// </summary>
	public List<GamePlayer> GetGamePlayerList()
	{
		List<GamePlayer> returnList = new List<GamePlayer>();
		for (int i = 0; i < gamePlayers.Count; i++)
		{
			GamePlayer newGamePlayer = new GamePlayer();
			newGamePlayer.aircraftChoice = gamePlayers[i].aircraftChoice;
			newGamePlayer.deaths = gamePlayers[i].deaths;
			newGamePlayer.faction = gamePlayers[i].faction;
			newGamePlayer.ID = gamePlayers[i].ID;
			newGamePlayer.isNPC = gamePlayers[i].isNPC;
			newGamePlayer.kills = gamePlayers[i].kills;
			newGamePlayer.owner = gamePlayers[i].owner;
			newGamePlayer.player = gamePlayers[i].player;
			newGamePlayer.weaponChoice = gamePlayers[i].weaponChoice;

			returnList.Add(newGamePlayer);
		}
		return returnList;
	}

	/// <summary>
	/// Tickets left for a team; -1 for Neutral.
	/// </summary>
	public int GetTeamResources(Offworld.Factions faction)
	{
		if (faction == Offworld.Factions.Neutral)
			return -1;

		return teamResources[(int)faction];
	}

	/// <summary>
	/// Counts a team's slots that currently have a ship; -1 for Neutral.
	/// </summary>
	public int GetTeamPlayers(Offworld.Factions faction)
	{
		if (faction == Offworld.Factions.Neutral)
			return -1;

		int returnValue = 0;
		for (int i = 0; i < gamePlayers.Count; i++)
		{
			if (gamePlayers[i].faction == faction && gamePlayers[i].player != null)
				returnValue++;
		}
		return returnValue;
	}

	public bool GetCapitalComponentAlive(Offworld.Factions faction, int key)
	{
		return false;
	}

	public float GetCapitalHealth(Offworld.Factions faction)
	{
		if (faction == Offworld.Factions.Neutral)
			return -1;
		return capitalShipHealth[(int)faction];
	}

	/// <summary>
	/// Capital health as a fraction of the 30000 start, so 15000 gives 0.5; -1 for Neutral.
	/// </summary>
	public float GetCapitalHealth01(Offworld.Factions faction)
	{
		if (faction == Offworld.Factions.Neutral)
			return -1;
		return capitalShipHealth[(int)faction]/capitalStartingHealth;
	}

	public float GetKillCamTimer()
	{
		return killCamTimer;
	}

	/// <summary>
	/// Reads the first observed connection's faction. Setting Neutral does nothing; any other value
	/// is sent to the master in multiplayer, then stored locally only while index 0 is still
	/// Neutral. Singleplayer restarts the match so the choice takes effect.
	/// </summary>
	public Offworld.Factions playerFaction
	{
		get { return observedConnections[0].faction; }
		set
		{
			if (value == Offworld.Factions.Neutral)
				return;

			if (Offworld.OffworldData.multiplayer)
				photonView.RPC("FactionSelect", PhotonTargets.MasterClient, (int)value);

			if (observedConnections.Count == 0)
				return;

			if (observedConnections[0].faction != Offworld.Factions.Neutral)
				return;

			observedConnections[0].faction = value;


			if (!Offworld.OffworldData.multiplayer)
				RestartMatch();
		}
	}

	public Offworld.Ship playerShip
	{
		get { return GetLocalPlayer().aircraftChoice; }
		set { GetLocalPlayer().aircraftChoice = value; }
	}

	public Offworld.AircraftWeapons playerPrimaryWeapon
	{
		get { return GetLocalPlayer().weaponChoice.activePrimary; }
		set { if (GetLocalPlayer() != null) GetLocalPlayer().weaponChoice.activePrimary = value; }
	}

	public Offworld.AircraftWeapons playerSecondaryWeapon
	{
		get { return GetLocalPlayer().weaponChoice.activeSecondary; }
		set { GetLocalPlayer().weaponChoice.activeSecondary = value; }
	}

	/// <summary>
	/// One roster slot, human or NPC. ID is the key used by ships, RPCs and the kill feed; player
	/// is the live ship, or null while dead; owner is the controlling Photon connection, the
	/// creating instance's for NPCs.
	/// </summary>
	public class GamePlayer
	{
		public Offworld.Factions factionChoice;
		public PhotonPlayer owner;
		public bool isNPC;
		public Offworld.Factions faction;
		public Player player;
		public int ID;
		public string npcName;
		public int kills;
		public int deaths;
		public Offworld.Ship aircraftChoice;
		public Offworld.AircraftWeapon weaponChoice;
		/// <summary>
		/// Leaves ID at -1, the value treated elsewhere as not assigned.
		/// </summary>
		public GamePlayer()
		{
			ID = -1;
			player = null;
		}
		public GamePlayer(PhotonPlayer owner, Offworld.Factions faction, bool isNPC, int id)
		{
			this.owner = owner;
			this.isNPC = isNPC;
			this.faction = faction;
			player = null;
			ID = id;
		}

		public GamePlayer(Offworld.Factions faction, bool isNPC, int id)
		{
			this.isNPC = isNPC;
			this.faction = faction;
			player = null;
			ID = id;
		}
	}

	/// <summary>
	/// Pairs a Photon connection with the faction it asked for; the faction-only constructor leaves
	/// the connection null, as in the singleplayer entry.
	/// </summary>
	public class ObservedPhotonPlayer
	{
		public PhotonPlayer player;
		public Offworld.Factions faction;

		public ObservedPhotonPlayer(Offworld.Factions faction)
		{
			player = null;
			this.faction = faction;
		}

		public ObservedPhotonPlayer(PhotonPlayer player, Offworld.Factions faction)
		{
			this.player = player;
			this.faction = faction;
		}
	}

	/// <summary>
	/// On the master: start a fresh match, mark state valid, and send the version check buffered so
	/// later joiners get it too.
	/// </summary>
	void OnJoinedRoom()
	{
		if (!Offworld.OffworldData.multiplayer)
			return;

		if (!PhotonNetwork.isMasterClient)
			return;

		RestartMatch();
		hasUpdatedStream = true;
		photonView.RPC("VersionCheck", PhotonTargets.AllBuffered, Offworld.OffworldData.gameVersion);
	}

	/// <summary>
	/// Losing window focus opens the pause panel.
	/// </summary>
	void OnApplicationFocus(bool focusStatus)
	{
		if (focusStatus == false)
		{
			interfaceScript.OnPausePanel();
		}
	}

	/// <summary>
	/// Leaving the room or losing the connection in multiplayer returns to scene 0.
	/// </summary>
	void OnLeftRoom()
	{
		if (!Offworld.OffworldData.multiplayer)
			return;

		Application.LoadLevel(0);
	}

	void OnDisconnectedFromPhoton()
	{
		if (!Offworld.OffworldData.multiplayer)
			return;

		Application.LoadLevel(0);
	}

	/// <summary>
	/// The master repeats the version check to everyone when a player connects.
	/// </summary>
	void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		if (!Offworld.OffworldData.multiplayer)
			return;

		if (!PhotonNetwork.isMasterClient)
			return;

		photonView.RPC("VersionCheck", PhotonTargets.All, Offworld.OffworldData.gameVersion);
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		if (!Offworld.OffworldData.multiplayer)
			return;

		if (!PhotonNetwork.isMasterClient)
			return;
	}

	/// <summary>
	/// One coloured fragment of a kill feed row.
	/// </summary>
	private struct NotificationContent
	{
		public string text;
		public Color color;
		public NotificationContent(Color color, string text)
		{
			this.text = text;
			this.color = color;
		}
	}

	/// <summary>
	/// timeStamp is the master's Time.time when it relayed the line.
	/// </summary>
	private struct ChatMessage
	{
		public float timeStamp;
		public string sender;
		public string content;
	}

	/// <summary>
	/// expiryTime is compared with Time.time in Update.
	/// </summary>
	private struct KillNotification
	{
		public float expiryTime;
		public List<NotificationContent> content;
	}
}
