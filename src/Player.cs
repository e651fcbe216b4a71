/*
 * Runs one aircraft as a human or NPC player, either locally or over Photon. Create stores faction
 * and ID and equips weapons. It gives the camera only to the local human. Each frame,
 * UpdateNetwork eases remote copies toward the positions they receive and runs NPC targeting on
 * the master. Update then feeds input into the Aircraft, while NPC AI steering comes from
 * UpdateNetwork. Position and rotation stream from owner to others. Damage lands on the owning
 * client, which reports deaths and kills to the GameManager.
 */
using UnityEngine;
using Offworld;
using Offworld.Types;

public class Player : Photon.MonoBehaviour {
	/// <summary>
	/// Last position received from the owner. Remote copies ease toward it instead of jumping.
	/// </summary>
	private Vector3 correctPlayerPos = Vector3.zero;
	private Factions faction = Factions.Neutral;
	public Aircraft aircraft;
	public GameManager manager;
	public NewCamera cameraScript;
	/// <summary>
	/// NetworkDestroy sets this. When it is false, OnDestroy skips registering the player with the
	/// manager.
	/// </summary>
	private bool callOnDestroy = true;
	private int ID = -1;
	
	private CapsuleCollider collider;
	private float retargetTime = 3.0f;
	private float _pointDistance;
	private bool isNPC;
	
	/// <summary>
	/// Mouse steering builds up from frame to frame, while the joystick value is read fresh each
	/// time.
	/// </summary>
	private Vector2 steerMouse;
	private Vector2 steerJoystick;
	private Vector2 totalSteer;
	private float minDistance = 25.0f;
	private float maxDistance = 700.0f;
	private float minFollowDistance = 50.0f;
	private float maxFollowDistance = 75.0f;
	
	private GameObject npcTarget;
	private bool collisionAlert = false;
	private float retargetCooldown;
	private float mouseSensitivity = 0.04f;
	
	private float randomHorizontal;
	private float randomVertical;
	private float randomTime;
	
	private float immunityTime = 5.0f; //immune from damage incase of player collision

	// Use this for initialization
	public void Start () 
	{
		// In single player the PhotonView is switched off. The checks below pair photonView.isMine
		// with OffworldData.multiplayer, so single-player objects act as locally owned.
		if(!OffworldData.multiplayer)
			GetComponent<PhotonView>().enabled = false;
		
		manager = GameObject.Find("GameController").GetComponent<GameManager>();
		
		// If both components exist, LightAircraft wins because it is checked second.
		if(GetComponent<HeavyAircraft>() != null)
			aircraft = GetComponent<HeavyAircraft>();
		if(GetComponent<LightAircraft>() != null)
			aircraft = GetComponent<LightAircraft>();
		collider = GetComponent<CapsuleCollider>();
	}
	
	public void Create(bool npc, Factions faction, int ID, AircraftWeapon weapons, Ship type)
	{
		this.isNPC = npc;
		this.ID = ID;
		this.faction = faction;
		
		// AllBuffered makes players who join later also receive this player's NPC flag, faction
		// and ID.
		if(OffworldData.multiplayer)
			photonView.RPC("SetPlayer", PhotonTargets.AllBuffered, new object[]{isNPC, (int)faction, ID});
		else
			SetPlayer(isNPC, (int)faction, ID);
		
		if(aircraft == null)
			aircraft = GetComponent<HeavyAircraft>();
		if(aircraft == null)
			aircraft = GetComponent<LightAircraft>();
		
		PrepareWeapons(weapons, type);
			
		//Return if this is not our player
		if(!photonView.isMine && OffworldData.multiplayer)
			return;
		if(isNPC)
			return;
		
		// The aim point sits 100 units ahead of the aircraft.
		_pointDistance = 100.0f;
		SetupCamera();
	}
	
	private void PrepareWeapons(AircraftWeapon weapons, Ship type)
	{
		switch(type)
		{
		// Heavy ships mount the secondary weapon in both socket 1 and socket 2.
		case Ship.Heavy:
		{
			aircraft.SetWeapon(weapons.activePrimary, 0);
			aircraft.SetWeapon(weapons.activeSecondary, 1);
			aircraft.SetWeapon(weapons.activeSecondary, 2);
			break;
		}
		case Ship.Light:
		{
			aircraft.SetWeapon(weapons.activePrimary, 0);
			aircraft.SetWeapon(weapons.activeSecondary, 1);
			break;
		}
		}
	}
	
	private void SetupCamera()
	{
		cameraScript = GameObject.Find("Camera").GetComponent<NewCamera>();
		cameraScript.InitTarget(transform, _pointDistance);
	}
	
	/// <summary>
	/// Red for NATO, blue for any other faction.
	/// </summary>
	private void SetColor(Factions faction)
	{
		Transform[] children = GetComponentsInChildren<Transform>();
		
		foreach (Transform child in children)
		{
			if (child.renderer != null)
			{
				for (int i = 0; i < child.renderer.materials.Length; i++)
				{
					if(faction == Factions.NATO)
						child.renderer.materials[i].color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
					else
						child.renderer.materials[i].color = new Color(0.0f, 0.0f, 1.0f, 1.0f);
				}
			}
		}
	}
	
	private void Update () 
	{
		UpdateNetwork();
		
		// In multiplayer, remote copies are moved only by UpdateNetwork.
		if(!photonView.isMine && OffworldData.multiplayer)
		{
			return;
		}
		else
		{
			if(!isNPC)
			{
				UpdateInput();
			}
			
			aircraft.UnitUpdate();
		}
	}
	
	private void UpdateInput()
	{
		if(!Screen.lockCursor)
			return;
		
		// The mouse acts like a held stick. For example, 0.8 from the mouse plus 0.5 from the
		// joystick sums to 1.3, which is clamped to 1.
		steerMouse += new Vector2(Input.GetAxis("Mouse X") * mouseSensitivity, 
		                          Input.GetAxis("Mouse Y") * mouseSensitivity);
		steerMouse = new Vector2(Mathf.Clamp(steerMouse.x, -1.0f, 1.0f), Mathf.Clamp(steerMouse.y, -1.0f, 1.0f));
		steerJoystick = new Vector2(Mathf.Clamp(OffworldInput.GetJoystickAxis("Axis X"), -1.0f, 1.0f),
		                          Mathf.Clamp(OffworldInput.GetJoystickAxis("Axis Y"), -1.0f, 1.0f));
		totalSteer = new Vector2(Mathf.Clamp(steerMouse.x + steerJoystick.x, -1.0f, 1.0f), 
			                         Mathf.Clamp(steerMouse.y + steerJoystick.y, -1.0f, 1.0f));
		
		// Inverting flips only what the aircraft receives. The camera still gets the unflipped y.
		if(OffworldData.yInvert)
			aircraft.Steer(totalSteer.x, totalSteer.y * -1.0f);
		else
			aircraft.Steer(totalSteer.x, totalSteer.y);
		
		cameraScript.Steer(totalSteer.x, totalSteer.y);
		
		// Holding opposite tilt or speed buttons together cancels to zero.
		int tilt = 0;
		if(OffworldInput.GetKeyboardButton("Tilt Left") || OffworldInput.GetJoystickButton("Tilt Left"))
			tilt--;
		if(OffworldInput.GetKeyboardButton("Tilt Right") || OffworldInput.GetJoystickButton("Tilt Right"))
			tilt++;
		aircraft.Roll(tilt);
		
		float acceleration = 0.0f;
		if(OffworldInput.GetKeyboardButton("Accelerate") || OffworldInput.GetJoystickButton("Accelerate"))
			acceleration += 1;
		if(OffworldInput.GetKeyboardButton("Deaccelerate") || OffworldInput.GetJoystickButton("Deaccelerate"))
			acceleration -= 1;
		acceleration = Mathf.Clamp(acceleration, -1, 1);
		aircraft.AlterSpeed(acceleration);
		
		if(OffworldInput.GetKeyboardButton("Fire") || OffworldInput.GetJoystickButton("Fire"))
			aircraft.Fire(WeaponStandV2.primary);
		if(Input.GetMouseButton(1) || OffworldInput.GetJoystickButton("Alt Fire"))
			aircraft.Fire(WeaponStandV2.secondary);
	}
	
	private void SetWeaponStand()
	{
		// Each released switch key moves the stand index by one: left lowers it and right raises
		// it.
		int stand = (int)aircraft.WeaponStand;
		if(OffworldInput.GetKeyboardButtonUp("Switch Weapon Left") || OffworldInput.GetKeyboardButtonUp("Switch Weapon Left"))
			stand--;
		if(OffworldInput.GetKeyboardButtonUp("Switch Weapon Right") || OffworldInput.GetKeyboardButtonUp("Switch Weapon Right"))
			stand++;
		aircraft.SetWeaponStand(stand);
	}

	public void StartRandom()
	{
		// Sets a random steer of -0.4 to 0.4 per axis, held for 2 to 3 seconds before
		// UpdateNetwork hands the NPC to NPCUpdate.
		randomHorizontal = Random.Range(-0.4f, 0.4f);
		randomVertical = Random.Range(-0.4f, 0.4f);
		randomTime = Random.Range(2.0f, 3.0f);
	}
	
	private void UpdateNetwork()
	{
		if(photonView.isMine || !OffworldData.multiplayer)
		{
			if(!isNPC)
			{
				// A local human more than 1200 units from the origin is destroyed without being
				// registered as an NPC.
				if(Vector3.Distance(Vector3.zero, transform.position) > 1200.0f)
				{
					NetworkDestroy(false);
				}
			}
		}
		
		if(!photonView.isMine && OffworldData.multiplayer)
		{
			// Each frame closes 5 times deltaTime of the remaining gap, about 8 percent at 60 fps.
			transform.position = Vector3.Lerp(transform.position, correctPlayerPos, 
			                                    Time.deltaTime * 5);
			return;
		}
		else
		{
			if(immunityTime > 0.0f)
				immunityTime -= Time.deltaTime;
			
			// In multiplayer, NPC AI runs only on the master client, so one machine steers each
			// NPC.
			if(OffworldData.multiplayer && !PhotonNetwork.isMasterClient)
				return;
			
			if(isNPC)
			{
				if(randomTime > 0)
				{
					randomTime -= Time.deltaTime;
					aircraft.Steer(randomHorizontal, randomVertical);
				}
				else
				{
					NPCUpdate();
				}
			}
		}
	}
	
	private void NPCUpdate() 
	{
		Retarget();
		if(npcTarget != null)
			FollowTarget();
	}
	
	private void Retarget()
	{
		GameObject[] possibleTargets = GameObject.FindGameObjectsWithTag("Player");
		float distance;
		GameObject closestEnemy = null;
		GameObject closestEnemyInfront = null;
		float closestDistance = maxDistance;
		collisionAlert = false;
		
		foreach(GameObject other in possibleTargets)
		{
			if(Vector3.Distance(Vector3.zero, other.transform.position) > 1000)
				continue;
			
			// This bearing method is also used in CheckForCollision and FollowTarget. It flattens
			// positions to XZ, compares the heading angle with the angle to the other object, and
			// wraps bearing minus target plus 180 into 0 to 360, so 180 means dead ahead. An
			// object 30 degrees off the heading gives 150 or 210.
			Vector2 A = new Vector2(transform.position.x, transform.position.z);
			Vector3 tmp = transform.TransformPoint(Vector3.forward);
			Vector2 B = new Vector2(tmp.x, tmp.z);
			Vector2 C = new Vector2(other.transform.position.x, other.transform.position.z);
			float dist_x = A.x - B.x;
			float dist_y = A.y - B.y;
			float bearing = Mathf.Atan2(dist_x, dist_y) * 360 / 2 / Mathf.PI - 180;
			
			dist_x = A.x - C.x;
			dist_y = A.y - C.y;
			float target = Mathf.Atan2(dist_x, dist_y) * 360 / 2 / Mathf.PI - 180;
			
			float deltaBearing = bearing - target + 180;
			while (deltaBearing > 360)
				deltaBearing -= 360;
			while (deltaBearing < 0)
				deltaBearing += 360;
			
			//Check if this object is closest
			distance = Vector3.Distance(transform.position, other.transform.position);
			//Check if this is an enemy
			if(distance >= minDistance && distance <= maxDistance)
			{
				// Players 25 to 700 units away are enemy candidates. The front zone is 135 to 225,
				// within 45 degrees of the heading. Both kinds share closestDistance, so a
				// candidate is kept only if it is nearer than every earlier candidate of either
				// kind.
				if(other.GetComponent<Player>().GetFaction() == faction)
					continue;
				
				//He is in front of us
				if(deltaBearing > 135 && deltaBearing < 225)
				{
					if(distance < closestDistance)
					{
						closestEnemyInfront = other;
						closestDistance = distance;
					}
				}
				//He is not in front of us
				else
				{
					if(distance < closestDistance)
					{
						closestEnemy = other;
						closestDistance = distance;
					}
				}
			}
			else if(distance < minDistance)
			{
				// A player closer than 25 units, allied or not, is a collision risk if it is
				// within two collider radii in height and anywhere in the forward half. It also
				// becomes the front candidate.
				if(other.gameObject == this.gameObject)
					continue;
				
				if(other.transform.position.y < transform.position.y - collider.radius * 2 
				   || other.transform.position.y > transform.position.y + collider.radius * 2)
				{ 
					continue;
				}
				
				if(deltaBearing > 90 && deltaBearing < 270)
				{
					collisionAlert = true;
					if(distance < closestDistance)
					{
						closestEnemyInfront = other;
						closestDistance = distance;
					}
				}
	
			}

		}
		
		// A front candidate replaces the current target. Otherwise an existing target is kept,
		// then the nearest other enemy is used. If no player qualifies, the first capital ship of
		// another faction is chosen.
		if(closestEnemyInfront != null)
		{
			npcTarget = closestEnemyInfront;
		}
		else if(npcTarget == null && closestEnemy != null)
		{
			npcTarget = closestEnemy;
		}
		else if(npcTarget == null)
		{
			GameObject[] ships = GameObject.FindGameObjectsWithTag(NetworkTags.CapitalShip.ToString());
			foreach(GameObject ship in ships)
			{
				if(ship.GetComponent<CapitalShip>().faction != faction)
				{
					npcTarget = ship;
					break;
				}
			}
			return;
		}
	}
	
	private bool CheckForCollision()
	{
		RaycastHit hit;
		// The sphere-cast's radius and range are both 15 collider radii. On a hit it steers with
		// magnitude 3, first sideways and then vertically, signed by the side and height of the
		// hit. It returns true so callers skip their own steering.
		if(Physics.SphereCast(transform.position, (collider.radius * 15), transform.forward, out hit, 
		                      collider.radius * 15, (int)LayerMasks.terrainAlert))
		{
			Vector2 A = new Vector2(transform.position.x, transform.position.z);
			Vector3 tmp = transform.TransformPoint(Vector3.forward);
			Vector2 B = new Vector2(tmp.x, tmp.z);
			Vector2 C = new Vector2(hit.point.x, hit.point.z);
			float dist_x = A.x - B.x;
			float dist_y = A.y - B.y;
			float bearing = Mathf.Atan2(dist_x, dist_y) * 360 / 2 / Mathf.PI - 180;
			
			dist_x = A.x - C.x;
			dist_y = A.y - C.y;
			float target = Mathf.Atan2(dist_x, dist_y) * 360 / 2 / Mathf.PI - 180;
			
			float deltaBearing = bearing - target + 180;
			while (deltaBearing > 360)
				deltaBearing -= 360;
			while (deltaBearing < 0)
				deltaBearing += 360;
			
			if(deltaBearing > 180)
				aircraft.Steer(3.0f, 0.0f);
			else
				aircraft.Steer(-3.0f, 0.0f);
			
			if(hit.point.y > transform.position.y)
				aircraft.Steer(0.0f, 3.0f);
			else
				aircraft.Steer(0.0f, -3.0f);

			return true;
		}
		
		return false;
	}
	
	private void FollowTarget()
	{
		// A target that shares this faction, such as an ally picked up as a collision risk, is
		// dropped and chosen again on the next Retarget.
		if(npcTarget.GetComponent<Player>() != null)
		{
			if(npcTarget.GetComponent<Player>().faction == faction)
			{
				npcTarget = null;
				return;
			}
		}
		else if(npcTarget.GetComponent<CapitalShip>() != null)
		{
			if(npcTarget.GetComponent<CapitalShip>().faction == faction)
			{
				npcTarget = null;
				return;
			}
		}
		
		Vector2 A = new Vector2(transform.position.x, transform.position.z);
		Vector3 tmp = transform.TransformPoint(Vector3.forward);
		Vector2 B = new Vector2(tmp.x, tmp.z);
		Vector2 C = new Vector2(npcTarget.transform.position.x, npcTarget.transform.position.z);
		float dist_x = A.x - B.x;
		float dist_y = A.y - B.y;
		float bearing = Mathf.Atan2(dist_x, dist_y) * 360 / 2 / Mathf.PI - 180;
		
		dist_x = A.x - C.x;
		dist_y = A.y - C.y;
		float target = Mathf.Atan2(dist_x, dist_y) * 360 / 2 / Mathf.PI - 180;
		
		float actualBearing = bearing - target + 180;
		while (actualBearing > 360)
			actualBearing -= 360;
		while (actualBearing < 0)
			actualBearing += 360;
		
		// The horizontal error in degrees is clamped to plus or minus 10 and scaled to -1 to 1. A
		// target 5 degrees off gives 0.5.
		float bearingXDegree = Mathf.Clamp((actualBearing - 180), -10.0f, 10.0f) / 10; 
		
		float originY = transform.position.y;
		float tmpY = tmp.y;
		float distance = Vector2.Distance(A, B);
		// Pitch uses the same wrap, with the angle from height difference over horizontal distance
		// to the forward point and to the target.
		bearing = (Mathf.Atan((tmpY - originY) / distance)) * 360 / 2 / Mathf.PI - 180;
		
		originY = transform.position.y;
		tmpY = npcTarget.transform.position.y;
		distance = Vector2.Distance(A, C);
		target = (Mathf.Atan((tmpY - originY) / distance)) * 360 / 2 / Mathf.PI - 180;
		
		actualBearing = bearing - target + 180;
		while (actualBearing > 360)
			actualBearing -= 360;
		while (actualBearing < 0)
			actualBearing += 360;

		float bearingY = Mathf.Clamp((actualBearing - 180), -10.0f, 10.0f) / 10;
		distance = Vector3.Distance(transform.position, npcTarget.transform.position);
		
		// With a collision alert the NPC slows at full rate and steers with both signs flipped
		// compared with the chase branch, unless CheckForCollision has already steered.
		if(collisionAlert)
		{
			if(!CheckForCollision())
				aircraft.Steer(bearingXDegree, -bearingY);
			
			aircraft.AlterSpeed(-1.0f);
		}
		else
		{
			bool alliedInfront = false;
			bool enemyInfront = false;
			
			RaycastHit hit;
			// A forward ray on the collisionAlert layer decides whether an ally or an enemy sits
			// in the line of fire.
			if(Physics.Raycast(transform.position, transform.forward, out hit, maxDistance, (int)LayerMasks.collisionAlert) && 
			   hit.collider.transform.root.tag == NetworkTags.Player.ToString())
			{
				if(hit.collider.transform.root.GetComponent<Player>().GetFaction() == faction)
				{
					alliedInfront = true;
				}
				else if(hit.collider.transform.root.GetComponent<Player>().GetFaction() != faction)
				{
					enemyInfront = true;
				}
				else
				{
					enemyInfront = false;
				}
			}

			if(!alliedInfront)
			{
				if(!CheckForCollision())
				{
					aircraft.Steer(-bearingXDegree, bearingY);
			
					// The speed nudges keep the target between 50 and 75 units away.
					if(distance < minFollowDistance)
					{
						aircraft.AlterSpeed(-0.3f);
					}
					else if(distance > maxFollowDistance)
					{
						aircraft.AlterSpeed(0.3f);
					}

				}
				
				if( (bearingXDegree / 2.0f < 1.7f && bearingXDegree / 2.0f > -1.7f) &&
				   (bearingY / 2.0f < 1.7f && bearingY / 2.0f > -1.7f) )
				{
					// These weapons fire only with an enemy on the ray: TriCannon at 5 to 200
					// units, LongGun at 5 to 500 and ArrowCart at 5 to 30.
					if(enemyInfront) 
					{
						if(aircraft.weaponSockets[0].aircraftWeapon == AircraftWeapons.TriCannon &&
						   distance > 5.0f && distance < 200.0f)
							aircraft.Fire(WeaponStandV2.primary);
						if(aircraft.weaponSockets[0].aircraftWeapon == AircraftWeapons.LongGun &&
						   distance > 5.0f && distance < 500.0f)
							aircraft.Fire(WeaponStandV2.primary);
						if(aircraft.weaponSockets[1].weapon != null)
						{
							if(aircraft.weaponSockets[1].aircraftWeapon == AircraftWeapons.ArrowCart &&
						   		distance > 5.0f && distance < 30.0f)
								aircraft.Fire(WeaponStandV2.secondary);
						}
					}

					
					// Boost fires below 30 health, and FloatingMines at 15 to 30 units, whether or
					// not an enemy is on the ray.
					if(aircraft.weaponSockets[1].weapon != null)
					{
						if(aircraft.weaponSockets[1].aircraftWeapon == AircraftWeapons.Boost &&
						   aircraft.health < 30.0f)
							aircraft.Fire(WeaponStandV2.secondary);
						if(aircraft.weaponSockets[1].aircraftWeapon == AircraftWeapons.FloatingMines &&
						   distance > 15.0f && distance < 30.0f)
							aircraft.Fire(WeaponStandV2.secondary);
					}

				}
			}
			else
			{
				// When an ally blocks the shot, the NPC drifts on its last random steer.
				if(!CheckForCollision())
				{
					aircraft.Steer(randomHorizontal, randomVertical);
				}
			}
		}
	}

	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if(!OffworldData.multiplayer)
			return;
		
		if(aircraft == null)
			aircraft = GetComponent<HeavyAircraft>();
		if(aircraft == null)
			aircraft = GetComponent<LightAircraft>();

		// The read order must match the write order: position, then rotation. Receivers apply the
		// rotation at once but ease toward the position.
		if (stream.isWriting)
		{
			stream.SendNext(transform.position);
			stream.SendNext(aircraft.GetRotation());
		}
		else
		{
			correctPlayerPos = (Vector3)stream.ReceiveNext();
			aircraft.SetRotation((Vector3)stream.ReceiveNext());
			transform.eulerAngles = aircraft.GetRotation();
		}
	}
	
	public void InflictDamage(float damage, int id)
	{
		// The hit is forwarded to the owning client, which applies it in RPC_InflictDamage.
		if(OffworldData.multiplayer)
			photonView.RPC ("RPC_InflictDamage", photonView.owner, new object[]{damage, id});
		else
		{
			// Hits are ignored if either ID is unset, the aircraft is already dead, or immunity is
			// running.
			if(ID == -1 || id == -1)
				return;
			
			if(aircraft.health <= 0.0f)
				return;
			
			if(immunityTime > 0.0f)
				return;
			
			// When the local player is the attacker, this player becomes the targeted player and
			// the reticule tween plays.
			if(manager.GetLocalPlayer() != null && id == manager.GetLocalPlayer().ID)
			{
				manager.targetedPlayer = aircraft.GetComponent<Player>();
				GameObject.Find("InterfacePanel/Reticule").GetComponent<TweenScale>().Play(true);
				aircraft.AlterHealth(damage);
			}
			else
			{
				aircraft.AlterHealth(damage);
			}

			// The kill is reported as the attacker id, then the victim ID.
			if(aircraft.health <= 0.0f)
			{
				manager.LocalAddPlayerKill(id, ID);
			}
		}
	}
	
	[RPC]
	private void RPC_InflictDamage(float damage, int id, PhotonMessageInfo info)
	{

		if(!OffworldData.multiplayer)
			return;
		
		if(ID == -1 || id == -1)
			return;
		
		if(!photonView.isMine)
			return;
		
		if(aircraft.health <= 0)
			return;
		
		if(immunityTime > 0.0f)
			return;
		
		aircraft.AlterHealth(damage);
		
		if(aircraft.health <= 0.0f)
		{
			// The kill goes to the master client as the attacker id, then the victim ID.
			manager.photonView.RPC("AddPlayerKill", PhotonTargets.MasterClient, new object[]{id, ID});
		}
	}
	
	private void ExternalDeath(int reason)
	{
		if(OffworldData.multiplayer && !photonView.isMine)
			return;
		// The reason code fills the attacker slot of the report.
		if (OffworldData.multiplayer)
			manager.photonView.RPC("AddPlayerDeath", PhotonTargets.MasterClient, new object[]{ID, reason});
		else
			manager.LocalAddPlayerKill(reason, ID);
		aircraft.AlterHealth(aircraft.maxHealth);
	}
	
	private void CollisionDamage(float damage)
	{
		if(OffworldData.multiplayer && !photonView.isMine)
			return;
		if(aircraft.health <= 0)
			return;
		if(immunityTime > 0.0f)
			return;

		// OnTriggerStay passes 25 per second times frame time, about 0.42 per frame at 60 fps.
		aircraft.AlterHealth(damage);
		if(aircraft.health <= 0)
		{
			if (OffworldData.multiplayer)
				manager.photonView.RPC("AddPlayerDeath", PhotonTargets.MasterClient, new object[]{ID, (int)PlayerKills.PlayerCollision});
			else
				manager.LocalAddPlayerKill((int)PlayerKills.PlayerCollision, ID);
		}
	}

	
	[RPC]
	public void SetPlayer(bool npc, int faction, int ID)
	{
		// Runs on every client through the buffered RPC from Create, or directly in single player.
		isNPC = npc;
		this.faction = (Factions)faction;
		this.ID = ID;
	}
	
	public bool IsNPC()
	{
		return isNPC;
	}
	
	public int GetID()
	{
		return ID;
	}
	
	public Factions GetFaction()
	{
		return faction;
	}
	
	private void OnDestroy()
	{	
		if(!callOnDestroy)
			return;
		
		// Only the master client, or single player, hands this player's ID, faction, position and
		// rotation to the manager.
		if(!PhotonNetwork.isMasterClient && OffworldData.multiplayer)
			return;

		manager.RegisterNPC(ID, faction, transform.position, aircraft.GetRotation());
	}
	
	public void NetworkDestroy(bool callOnDestroy)
	{
		this.callOnDestroy = callOnDestroy;
		if(OffworldData.multiplayer)
		{
			// Buffered RPCs such as SetPlayer are cleared first, so later joiners receive no calls
			// for an object that is gone.
			PhotonNetwork.RemoveRPCs(photonView);
			PhotonNetwork.Destroy(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	private void OnTriggerEnter(Collider other)
	{	
		if(other.tag == NetworkTags.TerrainAlert.ToString() || other.tag == NetworkTags.CollisionAlert.ToString())
			return;
		
		// The root tag decides the cause of death: Environment means Terrain, and a capital ship
		// or its component means Capital.
		if(other.transform.root.tag == NetworkTags.Environment.ToString())
			ExternalDeath((int)PlayerKills.Terrain);
		else if(other.transform.root.tag == NetworkTags.CapitalShip.ToString() || 
		        other.transform.root.tag == NetworkTags.CapitalComponent.ToString())
		{
			ExternalDeath((int)PlayerKills.Capital);
		}
	}
	
	private void OnTriggerStay(Collider other)
	{
		if(other.tag == NetworkTags.TerrainAlert.ToString() || other.tag == NetworkTags.CollisionAlert.ToString())
			return;
		
		// Overlapping another player drains health gradually through CollisionDamage instead of
		// killing outright.
		if(other.transform.root.tag == NetworkTags.Player.ToString())
		{
			CollisionDamage((25.0f * Time.deltaTime));
		}
	}
}
