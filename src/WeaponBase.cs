using System;
using UnityEngine;

/// <summary>
/// A base projectile weapon: Start finds the Player at the root. Fire spawns the prefab named by
/// projectile from Projectiles/, plays sound and muzzle particles, then passes the root object to
/// SetOwner so BasicBullet skips hits on the firing ship. Subclasses reuse CanShoot and _shootTime
/// for their cooldowns.
/// </summary>
public class WeaponBase : MonoBehaviour 
{
	public float shootCooldown;
	
	public float damage;
	public float speed;
	public float distance;
	
	public string projectile;

	public AudioClip clip;
	public float clipVolume = 1;

	public GameObject particleEffect;

	protected Player player;

	protected int _ownerID = -1;

	protected float _shootTime;
	
	private ParticleSystem pSystem;

	public void Start()
	{
		// Zero lets the first shot through at once.
		_shootTime = 0;
		player = this.transform.root.GetComponent<Player>();

		if (particleEffect != null)
		{
			pSystem = particleEffect.GetComponent<ParticleSystem>();
		}
	}
	
	public virtual void Fire()
	{
		if (!CanShoot() && projectile != null)
			return;
		
		_shootTime = Time.time+shootCooldown;
		GameObject obj;
		
		if (Offworld.OffworldData.multiplayer)
			obj = PhotonNetwork.Instantiate("Projectiles/"+projectile, this.transform.position, Quaternion.Euler(transform.root.localEulerAngles), 0);
		else
			obj = (GameObject)Instantiate(Resources.Load("Projectiles/"+projectile), this.transform.position, Quaternion.Euler(transform.root.localEulerAngles));
		
		if (Offworld.OffworldData.playAudio && clip != null)
		{
			player.aircraft.audio.pitch = 1 + UnityEngine.Random.Range(-0.25f, 0.25f);
			
			player.aircraft.audio.PlayOneShot(clip, 0.5f*clipVolume);
		}

		if (pSystem != null)
			pSystem.Play();
		
		//We need the ID of the player or AI
		obj.GetComponent<BasicBullet>().SetOwner(this.transform.root.gameObject, player.GetID(), speed, damage, distance);
	}
	
	//check if we can shoot
	protected bool CanShoot()
	{
		// _shootTime holds the earliest time the next shot is allowed, and each Fire sets it to
		// now plus shootCooldown.
		return (Time.time >= _shootTime);
	}
}
