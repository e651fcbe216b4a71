using UnityEngine;
using Offworld;

public class BasicBullet : Photon.MonoBehaviour
{	
	private GameObject _owner 		= null;
	protected int _ownerID			= -1;
	
	private float _projectileSpeed 	= 0;	//the distance moved every second
	private float _travelDistance 	= 0;	//how far the projectile has travelled so far
	private float _maxTravelDistance 	= 0;
	protected float _damage			= 0;	//how much damage can be inflicted to objects

	public GameObject PFX; //Trail effect when bullet fires
	
	public void Start()
	{
		if (!OffworldData.multiplayer)
			this.GetComponent<PhotonView>().enabled = false;
	}
	
	void Update()
	{
		// Only the owner's copy runs hit checks and despawns; remote copies in a networked match
		// just fly forward.
		if (!photonView.isMine && OffworldData.multiplayer)
		{
			Move();
			return;
		}
		
		//how far did this bullet travel
		_travelDistance += _projectileSpeed * Time.deltaTime;

		//once the pre-defined travel max is reached remove the bullet
		if (_travelDistance > _maxTravelDistance) {
			DestroyBullet(false);
			return;
		}

		RaycastHit hit;
		//check if the projectile will collide with a unit, so that the unit can take damage
		//we are checking based on distance so that the model will not move into the obj
		float travelDist = _projectileSpeed*Time.deltaTime;
		// Zero distance this frame means nothing to cast against, so the bullet holds still.
		if (travelDist == 0)
			return;
		// The ray spans only this frame's travel, so a hit is caught before the model moves into
		// the object.
		bool isHit = Physics.Raycast(this.transform.position, this.transform.forward, out hit, travelDist, (int)LayerMasks.noAlerts);
		if (isHit) 
		{
			// With no owner set yet the bullet cannot tell its shooter from a target, so it passes
			// through.
			if (_owner == null) {
				Move();
				return;
			}

			// Hits on the shooter or on a mine's range trigger are ignored so the bullet keeps
			// going.
			if (hit.transform.gameObject == _owner || hit.transform.tag == "MineCol")
			{
				Move();
				return;
			}
			
			if (hit.transform.root.tag == "Player" || hit.transform.root.tag == "Enemy")
				hit.transform.root.GetComponent<Player>().InflictDamage(_damage, _ownerID);

			if (hit.transform.root.tag == "Cannon")
				hit.transform.root.GetComponent<Cannon>().InflictDamage(_damage, _ownerID);

			if (hit.transform.GetComponent<BulletMine>() != null)
			{
				BulletMine mine = hit.transform.GetComponent<BulletMine>();
				if (mine != null)
					mine.ExplodeAfterTimer();
			}

			// Igniting foliage or wheat returns early, leaving the bullet alive; once they already
			// burn, the bullet explodes on them instead.
			if (hit.transform.tag == "Foliage")
			{
				Burn burnScript = hit.transform.GetComponent<Burn>();

				if (burnScript != null && !burnScript.spawnedFire)
				{	
					burnScript.SetOnFire();
					return;
				}
			} 

			if (hit.transform.GetComponent<Wheat>() != null)
			{
				Wheat burnScript = hit.transform.GetComponent<Wheat>();
				
				if (burnScript != null && !burnScript.spawnedFire)
				{	
					burnScript.SetOnFire();
					return;
				}
			} 

			DestroyBullet(true);
		}
		//if nothing is found then the projectile continues its path until despawned
		else
			Move();
	}
	
	void Move()
	{
		transform.Translate(Vector3.forward * _projectileSpeed * Time.deltaTime);
	}
	
	public void SetOwner(GameObject owner, int id, float speed, float dmg, float maxTravelDistance)
	{
		_owner 				= owner;
		_ownerID 			= id;
		_maxTravelDistance 	= maxTravelDistance;
		_damage 			= dmg;
		
		//Can't have 0 speed, causes raycast issue in while firing
		_projectileSpeed = speed;
		// A speed of 0 would make the per-frame raycast zero length, so it is raised to 1.
		if (_projectileSpeed == 0) 
			_projectileSpeed = 1;
	}

	//Call this method anytime a projectile hits something
	//as well as any other time something should be despawned
	public void DestroyBullet(bool _explosion)
	{
		if (PFX != null)
		{
			// The trail is detached before the bullet goes so it can fade out over 2 seconds
			// instead of vanishing with it.
			PFX.transform.parent = null;
			PFX.GetComponent<ParticleSystem>().Stop();
			Destroy(PFX, 2);
		}

		if (_explosion) {
			GameObject e;
			
			if (Offworld.OffworldData.multiplayer)
				e = PhotonNetwork.Instantiate("ExplosionV1", transform.position, transform.rotation, 0);
			else
				e = (GameObject)Instantiate(Resources.Load("ExplosionV1"), this.transform.position, this.transform.rotation);

			ParticleBase explosion = e.GetComponent<ParticleBase>();
			explosion.SetTime(0.7f);
		}

		// Networked bullets must be removed through Photon so every client drops its copy.
		if (Offworld.OffworldData.multiplayer)
			PhotonNetwork.Destroy(this.gameObject);
		else
			Destroy(this.gameObject);
	}

	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		
	}
}
