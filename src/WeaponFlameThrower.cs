/*
 * A flame weapon built like the arrow cart: Start spawns a stopped flame effect as a child, and
 * Fire restarts it under the cooldown and records the owner. While the effect plays, Update sets
 * fire to what lies ahead.
 */
using UnityEngine;
using Offworld;

public class WeaponFlameThrower : WeaponBase
{
	private ParticleSystem particles;

	void Start()
	{
		string name = "Flamethrower";
		
		GameObject ob = null;
		
		if (OffworldData.multiplayer)
			ob = PhotonNetwork.Instantiate("Projectiles/"+name, this.transform.position, Quaternion.Euler(transform.localEulerAngles), 0);
		else
			ob = (GameObject)Instantiate(Resources.Load("Projectiles/"+name), this.transform.position, this.transform.rotation);
		
		ob.transform.parent = this.transform;
		particles = ob.GetComponent<ParticleSystem>();
		particles.Stop();
		base.Start();
	}

	public override void Fire()
	{
		if (!CanShoot())
			return;
		
		_shootTime = Time.time+shootCooldown;
		particles.Play();
		_ownerID = player.GetID();
		
		if (OffworldData.playAudio && clip != null)
		{
			player.aircraft.audio.pitch = 1 + UnityEngine.Random.Range(-0.25f, 0.25f);
			
			player.aircraft.audio.PlayOneShot(clip, 0.2f*clipVolume);
		}
	}
	
	void Update()
	{
		//if we havent shot we dont need the particles
		if (particles.isPlaying)
		{
			RaycastHit[] hits;
			Ray ray = new Ray(this.transform.position, this.transform.forward);
			// A sphere of radius 7.5 is swept up to 15 units forward.
			hits = Physics.SphereCastAll(ray, 7.5f, 15);
			for (int i = 0; i < hits.Length; i++)
			{
				// Each break below ends the loop, so per frame only the first hit in array order
				// that is a unit, wheat or burnable is set alight.
				Unit unit = hits[i].transform.GetComponent<Unit>();
				if (unit != null)
				{
					// Multiplying by deltaTime makes damage a per-second burn rate.
					unit.SetOnFire(damage * Time.deltaTime, _ownerID);
					break;
				}

				Wheat wheat = hits[i].transform.GetComponent<Wheat>();
				if (wheat != null)
				{
					wheat.SetOnFire();
					break;
				}

				Burn burnScript = hits[i].transform.GetComponent<Burn>();
				if (burnScript != null)
				{
					burnScript.SetOnFire();
					break;
				}
			}
		}
	}
}
