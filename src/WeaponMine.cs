/*
 * Drops mines in bursts: Fire arms a burst under the cooldown, and Update spawns one mine every
 * 0.2 seconds behind the aircraft until five are out, handing each to BulletMine.Init.
 */
using System;
using UnityEngine;

public class WeaponMine : WeaponBase
{
	public float radius;

	private bool firing;
	private float dropCounter = 0;
	private int dropCount = 0;

	public void Start()
	{
		firing = false;
		_shootTime = 0;
		// Sets player itself without calling base.Start, so particleEffect is not looked up.
		player = this.transform.root.GetComponent<Player>();
	}

	public override void Fire()
	{
		if (!CanShoot() && projectile != null)
			return;
		
		_shootTime = Time.time+shootCooldown;
		firing = true;
		// Firing during a burst resets the count, so a fresh five follow.
		dropCount = 0;
	}

	void Update()
	{
		if (firing)
		{
			if (Time.time > dropCounter)
			{
				dropCounter = Time.time + 0.2f;
				dropCount++;

				float offset = 1;

				// The spawn point jitters up to 1 unit along up and right.
				Vector3 _position = (transform.up * UnityEngine.Random.Range(-offset, offset)) + (transform.right * UnityEngine.Random.Range(-offset, offset));
				GameObject obj;
			
				if (Offworld.OffworldData.multiplayer)
					obj = PhotonNetwork.Instantiate("Projectiles/"+projectile, this.transform.position + _position, Quaternion.Euler(transform.root.localEulerAngles), 0);
				else
					obj = (GameObject)Instantiate(Resources.Load("Projectiles/"+projectile), this.transform.position + _position, Quaternion.Euler(transform.root.localEulerAngles));

				Vector3 dir = -transform.forward + (transform.up*UnityEngine.Random.Range(-2.5f,2.5f)) + (transform.right*UnityEngine.Random.Range(-2.5f,2.5f));
				// Int arguments give 5 to 14, so if dir were -forward alone, a mine at speed 10
				// would ease toward a point 10 units behind.
				float _speed = UnityEngine.Random.Range(5,15);

				obj.GetComponent<BulletMine>().Init(player.GetID(), damage, dir, _speed, 1);

				if (Offworld.OffworldData.playAudio && clip != null)
				{
					player.aircraft.audio.pitch = 1 + UnityEngine.Random.Range(-0.25f, 0.25f);
					
					player.aircraft.audio.PlayOneShot(clip, 0.2f*clipVolume);
				}

				if (dropCount >= 5)
					firing = false;
			}
		}
	}

	//check if we can shoot
	private bool CanShoot()
	{
		return (Time.time >= _shootTime);
	}
}
