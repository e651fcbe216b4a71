/*
 * A continuous arrow weapon: Start spawns a stopped particle effect as a child, and Fire restarts
 * it under the shared cooldown and records the owner. While the effect plays, Update sweeps a
 * sphere ahead to hurt units and set off mines.
 */
using UnityEngine;
using Offworld;

public class WeaponArrowCart : WeaponBase
{
	private ParticleSystem particles;

	protected float _damage		= 0;
	
	void Start()
	{
		string name = "Arrows";
		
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
	
	public void Init(int id, float damage)
	{
		_ownerID 					= id;
		_damage 					= damage;
	}
	
	public override void Fire()
	{
		if (!CanShoot())
			return;
		
		_shootTime = Time.time + shootCooldown;
		particles.Play();
		Init(player.GetID(), damage);

		
		if (OffworldData.playAudio && clip != null)
		{
			// Pitch is reset because other weapons randomise the shared aircraft audio source.
			player.aircraft.audio.pitch = 1;
			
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
			// A sphere of radius 4.5 is swept up to 15 units forward, and every hit is handled,
			// not only the nearest.
			hits = Physics.SphereCastAll(ray, 4.5f, 15);
			for (int i = 0; i < hits.Length; i++)
			{
				BulletMine mine = hits[i].transform.root.GetComponent<BulletMine>();
				if (mine != null)
					mine.ExplodeAfterTimer();

				Unit unit = hits[i].transform.GetComponent<Unit>();
				if (unit != null)
				{
					// Scaling by deltaTime makes damage a per-second rate, e.g. 10 at 60 fps is
					// about 0.17 per frame.
					unit.transform.root.GetComponent<Player>().InflictDamage(damage * Time.deltaTime, _ownerID);
					unit.SetOnFire(damage * Time.deltaTime, _ownerID);
				}
			}
		}
	}
}
