/*
 * Tracks a unit's health, fire effect and destruction. AlterHealth applies damage and RegenHealth
 * heals; both clamp health to the range 0 to maxHealth and start the fire particles at 30 or
 * below. Damage also marks the unit as hit for half a second, and Update holds off passive
 * regeneration until that time passes. SetOnFire starts a ten-second burn that Update drains at
 * burnDamage per second. When health reaches zero, Death spawns an explosion and removes the
 * object over the network.
 */
using UnityEngine;

public class Unit : Photon.MonoBehaviour{

	//Public values
	public AudioClip destroySound;
	
	//Private Values
	private float _health;
	private float _maxHealth;
	public bool hit;
	
	/// <summary>
	/// Hides the inherited name so that an empty value is rejected with a warning.
	/// </summary>
	public new string name {
		get {
			return base.name;
		}
		set {
			if (!string.IsNullOrEmpty(value)) {
				base.name = value;
			}
			else {
				Debug.LogWarning("Object name cannot be empty");
			}
		}
	}
			
	public float health {
		get { 
			return _health;
		}
		protected set {
			_health = value;
		}
	}
	public float maxHealth {
		get {
			return _maxHealth;
		}
		private set {
			_maxHealth = value;
		}
		
	}
	
	//On Fire
	private ParticleSystem fireParticle;
	public bool spawnedFire;	
	
	private float burnEffect;
	private float burnDamage;
	private float hitTimer;
	
	private int _ownerID;
	
	//Bools to keep track if we are burning
	public bool isBurning;
	public float arrowBurn = 0.3f;
	
	protected virtual void Start(){	
			
		//Set our name		
		name = base.name;
				
		//Set our health
		_maxHealth = _health;
		// A value of -1 means no timed burn is running.
		burnEffect = -1;
		burnDamage = 10;
		
		// Needs a PFX/Fire resource; the particles start stopped.
		GameObject fire = (GameObject)Instantiate(Resources.Load("PFX/Fire"), transform.position, transform.rotation);
		fire.transform.parent = transform;
		fireParticle = fire.GetComponent<ParticleSystem>();
		fireParticle.Stop();
		
	} 

	public void SetOnFire(float damage, int id){
		
		if (!spawnedFire){
			
			isBurning = true;
			
			spawnedFire = true;
			fireParticle.Play(); 
			
			// At burnDamage 10 per second, the ten-second burn costs up to about 100 health.
			burnEffect = Time.time + 10.0f;
		
			// At 50 health or below, the initial damage and the arrowBurn reset are skipped, but
			// the timed burn still runs.
			if (health > 50){
				AlterHealth(damage);		
			}else{
				return;			
			}
		
			arrowBurn = 1.0f;
			
		}
		
	}
	
		
	void Update(){
		
		if (burnEffect != -1){
			if (Time.time > burnEffect){
				burnEffect = -1;
				if (health > 30) fireParticle.Stop();
			}else{
				AlterHealth(burnDamage * Time.deltaTime);
			}
		}
		
		if (isBurning){
			
			//If our countdown is done, then stop being on fire
			arrowBurn -= Time.deltaTime;
			
			if (arrowBurn <= 0){
				isBurning	= false;			
			}
			
					
		}
		
		// Regeneration of 0.1 per frame runs only when the unit has not been hit in the last 0.5
		// s.
		if (hit){		
			if (Time.time > hitTimer){			
				hit = false;
			}			
		}else if (health < maxHealth){			
			RegenHealth(0.1f);
		}
		
	}
	
	public bool RegenHealth(float value){
		
		health += value;
		
		health = Mathf.Clamp(health,0, maxHealth);
		
		//If we have spawned fire, then fore it to stop...
		if (health <= 30 && !spawnedFire){
			spawnedFire = true;
			fireParticle.Play(); 
		}else if (health > 30 && burnEffect == -1){
			spawnedFire = false;
			fireParticle.Stop();
		}
		
		return false;
	}
	
	public bool AlterHealth(float value){
		
		health -= value;
		
		health = Mathf.Clamp(health,0, maxHealth);
		
		if (health <= 30 && !spawnedFire){
			spawnedFire = true;
			fireParticle.Play(); 
		}	
		// Returns true only when this damage killed the unit.
		if (health <= 0){
			Death();
			return true;
		}else{
			hit = true;
			hitTimer = Time.time + 0.5f;
			return false;
		}
		
	}
	
	public virtual void Death(){
		
		GameObject obj;	
		
		// Only a unit whose Player is not an NPC starts the death screen coroutine.
		if (!GetComponent<Player>().IsNPC()){
			InterfaceScript script = GameObject.Find("Interface").GetComponent<InterfaceScript>();
			script.StartDeathCoroutine();
		}	
		
		// Only objects whose root is tagged Player or Enemy get an explosion and are destroyed.
		switch (transform.root.tag)	{
		case "Player":
		case "Enemy":
						
			if (Offworld.OffworldData.multiplayer){
				// In multiplayer, the explosion is created through Photon so other clients see it
				// as well.
				obj =  PhotonNetwork.Instantiate("ExpolosionShip", transform.position, transform.rotation,0);
			}else{
				obj = (GameObject)Instantiate(Resources.Load("ExpolosionShip"), transform.position, transform.rotation);
			}

				
			ParticleBase particlescript = obj.GetComponent<ParticleBase>();
			particlescript.SetTime(3);
			
			if (Offworld.OffworldData.playAudio && destroySound != null){
				
				GameObject audioObj = (GameObject)Instantiate(Resources.Load("ExplosionSound"), transform.position, Quaternion.identity);
	
				audioObj.audio.PlayOneShot(destroySound);		
				Destroy(audioObj, destroySound.length);
			}
			
			GetComponent<Player>().NetworkDestroy(false);
			
			break;			
		}
		
		
		
	}

}
