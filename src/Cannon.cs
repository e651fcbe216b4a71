/*
 * Runs a two-axis turret that picks the closest visible Player of another faction within bullet
 * range, turns toward it at a capped rate and fires once aimed. It stays idle until SetupTurret
 * gives it a faction and health. In multiplayer only the owner of the photon view aims and fires,
 * while OnPhotonSerializeView streams yaw and pitch to the other clients. InflictDamage routes
 * hits to the master client, counts health down and plays a fire effect when health is low. Death
 * disables the collider, spawns an explosion and removes the gun base.
 */
using UnityEngine;

using Offworld;

public class Cannon : Photon.MonoBehaviour {
	
	/// <summary>
	/// rotateY is turned about the vertical axis and rotateX is pitched. Both must be assigned, or
	/// Update and serialization log an error and stop.
	/// </summary>
	public Transform rotateY, rotateX;
	
	private Transform target;

	public GameManager manager;

	public Factions faction;

	private bool setup;

	private float health, respawnTimer, fireTimer;

	private float respawnTime = 40;

	public bool dead;

	//Cannon settings, don't use in other classes
	private float aimSpeed = 230;

	//Bullet variables
	private string projectile = "Bullet";
	private float bulletDamage = 80, bulletSpeed = 500, bulletMaxDistance = 300;
	private float fireCooldown = 0.4f;

	private ParticleSystem pfxSystem;
	private GameObject pfx;

	void Start () {
		if (OffworldData.multiplayer == false) {
			photonView.enabled = false;
		}
		manager = GameObject.Find("GameController").GetComponent<GameManager>();
		// The fire effect is created once and parented to the cannon so it follows it. It is
		// stopped until damage starts it.
		pfx = (GameObject) Instantiate(Resources.Load("PFX/Fire"));
		pfx.transform.position = transform.position;
		pfx.transform.parent = transform;
		pfxSystem = pfx.GetComponent<ParticleSystem>();
		pfxSystem.Stop();
	}

	public void SetupTurret(Factions faction) {
		setup = true;

		this.faction = faction;
		
		health = 400;
	}
	
	void Update () {
		if (!setup) {
			return;
		}

		if (dead) {
			return;
		}

		if (OffworldData.multiplayer == true && !photonView.isMine) {
			//We will let the master client handle us
			return;
		}

		if (rotateY == null || rotateX == null) {
			Debug.LogError("Cannon transforms are not assigned.");
			return;
		}
		
		// Clamping at zero and then counting down keeps fireTimer from building a large negative
		// debt, so the fire loop below fires again only after the previous cooldown has elapsed.
		if (fireTimer < 0) fireTimer = 0;

		if (fireTimer > 0) fireTimer -= Time.deltaTime;
		
		RaycastHit hit;
		GameObject[] targets = GameObject.FindGameObjectsWithTag("Player");
		
		// Because the best distance starts at bulletMaxDistance, players 300 or more units away
		// are never picked.
		float closestDistance = bulletMaxDistance;
	
		for (int i = 0; i < targets.Length; i++) {
			Player plr = targets[i].GetComponent<Player>();
			if (plr.GetFaction() == faction) continue;

			float distance = Vector3.Distance(transform.position, targets[i].transform.position);
			
			if (distance < closestDistance) {
				// A candidate is skipped when a line from the barrel to the player's root hits
				// another root first. target is not cleared before this loop, so when no new
				// candidate qualifies, the previous one is kept until the range checks below drop
				// it.
				if (Physics.Linecast(rotateX.transform.position, plr.transform.root.position, out hit, (int) LayerMasks.noAlerts)) {
					if (hit.collider.transform.root != plr.transform.root) {
						continue;
					}
				}
				closestDistance = distance;
				target = plr.transform;
			}
		}
		
		if (target != null) {
			if (Vector3.Distance(transform.position, target.position) > bulletMaxDistance) {
				target = null;
			}
		}

		if (target != null) {

			if (Vector3.Distance(rotateX.position, target.position) > bulletMaxDistance) { //Distance
				target = null;
				return;
			}

			//Rotate	
			Vector2 sourcePosition = new Vector2(rotateY.position.x, rotateY.position.z);
			Vector2 targetPosition = new Vector2(target.position.x, target.position.z);

			float x = sourcePosition.x - targetPosition.x;
			float z = sourcePosition.y - targetPosition.y;
			// angle is the bearing from the turret to the target in degrees, so yRotation, wrapped
			// into 0..360, is 180 when the turret already faces the target.
			float angle = Mathf.Atan2(x, z) * 180 / Mathf.PI - 180;

			float yRotation = rotateY.transform.eulerAngles.y - angle + 180;
			while (yRotation > 360) yRotation -= 360;
			while (yRotation < 0) yRotation += 360;

			// The turn rate is ten times the error, capped at 230 degrees per second: a 5 degree
			// error gives 50 per second, and an error of 23 degrees or more hits the cap.
			float yawSpeed = Mathf.Clamp((yRotation-180)*10, -aimSpeed, aimSpeed);

			rotateY.transform.eulerAngles = new Vector3(0, rotateY.transform.eulerAngles.y - yawSpeed * Time.deltaTime, 0);

			float distance = Vector2.Distance(new Vector2(rotateX.position.x, rotateX.position.z), new Vector2(target.position.x, target.position.z));

			x = distance;
			z = target.position.y - rotateX.position.y;
			// Using horizontal distance and height difference, a level target gives atan2(d, 0) =
			// 90, so the angle is 0; a target above gives a negative angle, which pitches the
			// barrel up.
			angle = Mathf.Atan2(x, z) * 180 / Mathf.PI - 90;
			
			float xRotation = rotateX.transform.eulerAngles.x - angle + 180;
			while (xRotation > 360) xRotation -= 360;
			while (xRotation < 0) xRotation += 360;
			
			float pitchSpeed = Mathf.Clamp((xRotation-180)*10, -aimSpeed, aimSpeed);
			
			rotateX.transform.localEulerAngles = new Vector3(rotateX.transform.localEulerAngles.x - pitchSpeed * Time.deltaTime, 0, 0);

			// Firing waits until neither axis is at the speed cap, meaning both errors are under
			// 23 degrees. A ray along the barrel must then first hit an object whose root is the
			// target transform.
			if (yawSpeed > -aimSpeed && yawSpeed < aimSpeed && pitchSpeed > -aimSpeed && pitchSpeed < aimSpeed) {
				if (Physics.Raycast(rotateX.transform.position, rotateX.transform.forward, out hit, Vector3.Distance(rotateX.position, target.position), (int) LayerMasks.noAlerts)) {
					if (hit.collider.transform.root != target) {
						return;
					}

					// Each pass adds one cooldown. With fireTimer at or just below zero, one
					// projectile is fired and about 0.4 seconds remain before the next.
					while (fireTimer <= 0f) {
						fireTimer += fireCooldown;
						GameObject proj;
						if (OffworldData.multiplayer == true) {
							proj = PhotonNetwork.Instantiate("Projectiles/" + projectile, rotateX.transform.position, Quaternion.Euler(rotateX.transform.eulerAngles), 0);
						} else {
							proj = (GameObject) Instantiate(Resources.Load("Projectiles/" + projectile), rotateX.transform.position, Quaternion.Euler(rotateX.transform.eulerAngles));
						}
						// -4 names a turret as the killer in the kill feed.
						proj.GetComponent<BasicBullet>().SetOwner(transform.root.gameObject, -4, bulletSpeed, bulletDamage, bulletMaxDistance);
					}
				}
			}
		}
	}
	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if (OffworldData.multiplayer == false) {
			return;
		}

		if (rotateY == null || rotateX == null) {
			Debug.LogError("Cannon transforms are not assigned.");
			return;
		}
		
		// Yaw is written before pitch, and the reading side takes them in the same order.
		if (stream.isWriting) {
			stream.SendNext(rotateY.localEulerAngles.y);
			stream.SendNext(rotateX.localEulerAngles.x);
		} else {
			rotateY.transform.localEulerAngles = new Vector3(0, (float) stream.ReceiveNext(), 0);
			rotateX.transform.localEulerAngles = new Vector3((float) stream.ReceiveNext(), 0, 0);
		}
	}

	/// <summary>
	/// id identifies the attacker. It is compared with the local player's ID to pulse the reticule
	/// and is passed to the kill tally. The call forwarded from non-master clients carries only the
	/// damage.
	/// </summary>
	public void InflictDamage(float damage, int id) {
		if (OffworldData.multiplayer == true) {
			if (PhotonNetwork.isMasterClient == false){
				photonView.RPC("RPC_InflictDamage", PhotonNetwork.masterClient, damage);
				return;
			}
		}

		if (!setup) {
			return;
		}

		if (health <= 0) {
			return;
		}

		if (dead) {
			return;
		}

		respawnTimer = respawnTime;

		health -= damage;

		if (manager.GetLocalPlayer() != null && id == manager.GetLocalPlayer().ID) {
			GameObject.Find("InterfacePanel/Reticule").GetComponent<TweenScale>().Play(true);
		}

		if (health <= 0) {
			health = 0;
			// The kill is credited only when the cannon's faction differs from the local player's.
			if (manager.GetLocalPlayer() != null && faction != manager.GetLocalPlayer().faction) {
				manager.LocalAddPlayerKill(id, -5);
			}
			Death();
		}
		// This check runs after Death, so a killing hit leaves the fire effect playing.
		if (health < 50) {
			if (!pfxSystem.isPlaying) {
				pfxSystem.Play();
			}
		}
	}
	
	/// <summary>
	/// dead is set here, and Update then returns early for good, since nothing shown clears it.
	/// </summary>
	private void Death() {
		if (pfxSystem.isPlaying) pfxSystem.Stop();
		GetComponent<CapsuleCollider>().enabled = false;
		GameObject explosion = (GameObject) Instantiate(Resources.Load("ExpolosionShip"), transform.position, transform.rotation);
		ParticleBase script = explosion.GetComponent<ParticleBase>();
		script.SetTime(1.1f);
		dead = true; 

		DestroyGunBase();
	}
	
	[RPC] //RPC version of 'InflictDamage'
	public void RPC_InflictDamage(float damage) {
		// Runs only on the photon view's owner. Any hit that lands here starts the fire effect,
		// whatever health remains.
		if (photonView.isMine == false) {
			return;
		}

		if (!setup) {
			return;
		}

		if (health <= 0) {
			return;
		}

		respawnTimer = respawnTime;

		health -= damage;
		
		if (health <= 0) {
			health = 0;
			Death();
		}

		if (!pfxSystem.isPlaying) {
			pfxSystem.Play();
		}
	}

	public bool CanRespawn() {
		return false;
	}

	/// <summary>
	/// Health is zero until SetupTurret runs, so a cannon that has not been set up also counts as
	/// dead.
	/// </summary>
	public bool IsDead() {
		return 	health <= 0;
	}

	void DestroyGunBase(){
		// FindChild returns null when there is no child of that name, so the cannon object needs a
		// BigBerthaBase child.
		Destroy(gameObject.transform.FindChild("BigBerthaBase").gameObject);
	}
}
