/*
 * Manages a faction's capital ship. SetupCapital, which can also be called as an RPC, sets the
 * faction and places the ship; Update waits for it. Each frame the master client, or an offline
 * game, spawns a Cannon at every empty turret point and sets it up for the ship's faction. For a
 * local player of the same faction who has no ship in play, a preview of the chosen aircraft is
 * shown at a random dock and the camera flies there; GetSpawnPoint later hands out that same
 * chosenDock. Damage goes to the GameManager on the master, and the networked ship is destroyed
 * once its capital health reaches zero.
 */
using UnityEngine;

using Offworld;

public class CapitalShip : Photon.MonoBehaviour {

	private bool setup;

	public Factions faction;

	/// <summary>
	/// Each Coordinate is a position local to the ship plus a yaw in degrees.
	/// </summary>
	public Coordinate[] spawnPoints, turretPoints;

	public Cannon[] cannons;

	private GameObject previewShip;

	/// <summary>
	/// preview holds the aircraft choice the current preview was built for, with -1 meaning none. A
	/// new preview is built whenever the choice changes or after the player leaves play. chosenDock
	/// indexes spawnPoints.
	/// </summary>
	private int preview, chosenDock;

	private Vector3 cameraFromPosition;
	/// <summary>
	/// heightAdd is the arc lift added to the camera on the last frame.
	/// </summary>
	private float heightAdd;

	private CapitalComponent[] capitalComponents;

	private GameManager manager;
	private Camera camera;

	void Start() {
		if (OffworldData.multiplayer == false) {
			photonView.enabled = false;
		}

		manager = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
		camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

		preview = -1;

		// cannons takes its length from turretPoints, so turretPoints must be filled before Start
		// and Start must run before Update.
		cannons = new Cannon[turretPoints.Length];
		capitalComponents = new CapitalComponent[5];
	}

	[RPC]
	public void SetupCapital(int fact) {
		faction = (Factions) fact;

		name = "CapitalShip(" + faction + ")";

		// Red spawns at z = -600 and Blue at z = 700, on opposite sides of the origin.
		if (faction == Factions.Red) {
			transform.position = new Vector3(0, 0, -600);
		} else {
			transform.position = new Vector3(0, 0, 700);
		}

		setup = true;
	}

	void Update() {
		if (!setup) {
			return;
		}

			//Only master client will spawn ships
			if (PhotonNetwork.isMasterClient || OffworldData.multiplayer == false) {
				//Check if cannons can be spawned, if they can, spawn new cannon or override them.
				for (int i = 0; i < cannons.Length; i++) {
					// An empty slot is filled on the next frame. Offline, Blue uses the
					// CannonNinja prefab, while networked games always use Cannon. The turret
					// point's yaw is negated to build the rotation.
					if (cannons[i] == null) {
						GameObject cannon;
						if (OffworldData.multiplayer == false) {
							if (faction == Factions.Blue) {
								cannon = (GameObject) Instantiate(Resources.Load("CannonNinja"), transform.TransformPoint(turretPoints[i].position), Quaternion.Euler(new Vector3(0, -turretPoints[i].rotation, 0)));
							} else {
								cannon = (GameObject) Instantiate(Resources.Load("Cannon"), transform.TransformPoint(turretPoints[i].position), Quaternion.Euler(new Vector3(0, -turretPoints[i].rotation, 0)));
							}
						} else {
							cannon = PhotonNetwork.Instantiate("Cannon", transform.TransformPoint(turretPoints[i].position), Quaternion.Euler(new Vector3(0, -turretPoints[i].rotation, 0)), 0);
						}
						cannons[i] = cannon.GetComponent<Cannon>();
						cannons[i].SetupTurret(faction);
					} else if (cannons[i].IsDead() && cannons[i].CanRespawn()) {
						cannons[i].SetupTurret(faction);
					}
				}
			}
		
		//Clientside preview ship functions with camera and everything. 
		if (spawnPoints.Length <= 0) {
			Debug.LogError("Spawnpoints havent been set up on Capital Ship.");
			return;
		}

		if (manager.GetLocalPlayer() != null && manager.GetLocalPlayer().faction == faction) {
			if (manager.GetLocalPlayer().player == null) {
				if (preview != (int) manager.GetLocalPlayer().aircraftChoice) {

					// With more than one dock, the loop rerolls until the dock differs from the
					// previous one, so each new preview moves to another dock; with one dock the
					// index is always 0.
					int newDock = Random.Range(0, spawnPoints.Length);

					if (spawnPoints.Length > 1) {
						while (newDock == chosenDock) {
							newDock = Random.Range(0, spawnPoints.Length);
						}

						chosenDock = newDock;
					} else {
						chosenDock = newDock;
					}

					// The camera's position when the preview changes marks the start of the flight
					// and is used to measure progress along it.
					cameraFromPosition = camera.transform.position;

					preview = (int) manager.GetLocalPlayer().aircraftChoice;

					if (previewShip != null) {
						Destroy(previewShip);
					}

					Vector3 spawnPosition = transform.TransformPoint(spawnPoints[chosenDock].position);
					Quaternion spawnRotation = Quaternion.Euler(transform.TransformDirection(0, spawnPoints[chosenDock].rotation + transform.eulerAngles.y, 0));
					
					// The prefab path joins the faction's team suffix and the aircraft name, for
					// example a suffix and name give ShipPreviews/suffix_namePreview.
					previewShip = (GameObject) Instantiate(Resources.Load("ShipPreviews/" + OffworldData.teamSuffix[(int) manager.GetLocalPlayer().faction] + "_" + OffworldData.availableAircrafts[(int) manager.GetLocalPlayer().aircraftChoice] + "Preview"), spawnPosition, spawnRotation);
				}

				if (manager.GetKillCamTimer() <= 0) {
					Vector3 dockPosition = transform.TransformPoint(spawnPoints[chosenDock].position);
					// dockOffset points outward from the ship's centre to the dock, and
					// offsetScale is 20 divided by its length. position therefore lies 20 units
					// beyond the dock: a dock 80 units from the centre gives a scale of 0.25.
					Vector3 dockOffset = transform.TransformPoint(spawnPoints[chosenDock].position) - transform.position;


					float offsetScale = 20/Vector3.Distance(dockPosition, dockPosition+dockOffset);
					
					Vector3 position = dockPosition + dockOffset*offsetScale;
					
					
					float x = dockPosition.x - transform.position.x;
					float z = dockPosition.z - transform.position.z;
					// angle is the dock's bearing from the ship's centre, and the camera yaw of
					// angle-180 looks back toward the dock. height_angle is 0 when the camera is
					// level with the dock and positive, looking down, when it is above.
					float angle = Mathf.Atan2(x, z) * 180 / Mathf.PI;
					
					x = Vector3.Distance(position, dockPosition);
					z = position.y - dockPosition.y;
					float height_angle = Mathf.Atan2(x, z) * 180 / Mathf.PI * -1 + 90;
					
					Vector3 rotation = new Vector3(height_angle, angle-180, 0);
					
					float distance = Vector2.Distance(new Vector2(position.x, position.z), new Vector2(cameraFromPosition.x, cameraFromPosition.z));
					
					float remainingDistance = Vector2.Distance(new Vector2(position.x, position.z), new Vector2(camera.transform.position.x, camera.transform.position.z));
					
					// remainingFraction runs from 1 at the start of the flight to 0 at the end, so
					// sin(fraction*pi) is 0 at both ends and peaks halfway. The lift is a tenth of
					// the flight distance: 10 units at the midpoint of a 100 unit flight.
					float remainingFraction = remainingDistance/distance;
					
					
					// Last frame's lift is removed before the lerp and the new lift is added after
					// it, so the lerp always works on the unlifted path and the lift never
					// accumulates.
					camera.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y - heightAdd, camera.transform.position.z);
					
					heightAdd = (Mathf.Sin(remainingFraction*Mathf.PI)*distance)/10;
					
					// Each frame closes 3*deltaTime of the remaining gap, which gives an approach
					// that slows near the end.
					camera.transform.position = Vector3.Lerp(camera.transform.position, position, 3*Time.deltaTime);
					camera.transform.rotation = Quaternion.Lerp(camera.transform.rotation, Quaternion.Euler(rotation), 3*Time.deltaTime);


					camera.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y + heightAdd, camera.transform.position.z);
				}
			} else {
				// Once the player is in play, the preview is removed and preview is reset to -1,
				// so returning to the dock builds a fresh one.
				if (manager.GetLocalPlayer().player != null) {
					if (previewShip != null) {
						Destroy(previewShip);
					}
					
					preview = -1;
				}
			}
		}

		// Offline, reaching zero capital health leaves the ship in place.
		if (manager.GetCapitalHealth(faction) <= 0) {
			if (OffworldData.multiplayer) {
				PhotonNetwork.RemoveRPCs(this.photonView);
				PhotonNetwork.Destroy(this.gameObject);
			}
		}
	}

	void OnDestroy() {
		if (previewShip != null) {
			Destroy(previewShip);
		}
	}

	/// <summary>
	/// Players get the dock shown in the preview, and NPCs get a random dock. The returned yaw adds
	/// the ship's yaw to the dock's, and with no spawn points the origin with zero yaw is returned.
	/// </summary>
	public Coordinate GetSpawnPoint(bool isNPC) {
		Coordinate spawnPoint = new Coordinate();
		
		if (spawnPoints.Length <= 0) {
			spawnPoint.position = Vector3.zero;
			spawnPoint.rotation = 0;
		} else {
			Coordinate p;
				
			if (!isNPC) {
				p = spawnPoints[chosenDock];
			} else {
				p = spawnPoints[Random.Range(0, spawnPoints.Length)];
			}
			
			spawnPoint.position = transform.TransformPoint(p.position);
			spawnPoint.rotation = p.rotation + transform.eulerAngles.y;
		}
		
		return spawnPoint;
	}
	
	/// <summary>
	/// Non-master clients pass the damage to the master; the master, or an offline game, applies it.
	/// </summary>
	public void InflictDamage(float damage) {
		if (OffworldData.multiplayer == true) {
			if (PhotonNetwork.isMasterClient == false){
				photonView.RPC("RPC_InflictDamage", PhotonNetwork.masterClient, damage);
				return;
			}
		}

		manager.LocalCapitalShipDamage((int) faction, damage);
	}

	[RPC] //RPC version of 'InflictDamage'
	public void RPC_InflictDamage(float damage) {
		// Only the master applies forwarded damage, and only after SetupCapital has run there.
		if (!PhotonNetwork.isMasterClient) {
			return;
		}
		
		if (!setup) {
			return;
		}

		manager.LocalCapitalShipDamage((int) faction, damage);
	}

	void OnDrawGizmosSelected() {
		for (int i = 0; i < spawnPoints.Length; i++) {
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(transform.TransformPoint(spawnPoints[i].position), 1);
			Gizmos.color = Color.red;
			// Each point gets a sphere at its world position. A unit-length heading line is drawn
			// from the point's stored position.
			Gizmos.DrawLine(spawnPoints[i].position, new Vector3(spawnPoints[i].position.x+Mathf.Cos((spawnPoints[i].rotation+transform.eulerAngles.y-90)*-1*Mathf.Deg2Rad), spawnPoints[i].position.y, 
			                                                     spawnPoints[i].position.z+Mathf.Sin((spawnPoints[i].rotation+transform.eulerAngles.y-90)*-1*Mathf.Deg2Rad)));
		}

		for (int i = 0; i < turretPoints.Length; i++) {
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(transform.TransformPoint(turretPoints[i].position), 1);
			Gizmos.color = Color.green;
			Gizmos.DrawLine(turretPoints[i].position, new Vector3(turretPoints[i].position.x+Mathf.Cos((turretPoints[i].rotation+transform.eulerAngles.y-90)*-1*Mathf.Deg2Rad), turretPoints[i].position.y, 
			                                                      turretPoints[i].position.z+Mathf.Sin((turretPoints[i].rotation+transform.eulerAngles.y-90)*-1*Mathf.Deg2Rad)));
		}
	}

	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {

	}
}
