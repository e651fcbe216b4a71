using System;
using UnityEngine;

/// <summary>
/// A smoke weapon: after the cooldown, Fire spawns the named prefab as a child of the weapon and
/// removes it after 10 seconds, and no owner or damage is passed on.
/// </summary>
public class WeaponSmoke : WeaponBase
{
	public void Start()
	{
		_shootTime = 0;
		player = this.transform.root.GetComponent<Player>();
	}
	
	public override void Fire()
	{
		if (!CanShoot() && projectile != null)
			return;
		
		_shootTime = Time.time+shootCooldown;
		GameObject obj;

		if (Offworld.OffworldData.multiplayer)
			obj = PhotonNetwork.Instantiate("Projectiles/"+projectile, this.transform.position, Quaternion.Euler(transform.root.localEulerAngles), 0);
		else
			obj = (GameObject)Instantiate(Resources.Load("Projectiles/"+projectile), this.transform.position, Quaternion.Euler(transform.root.localEulerAngles));

		// Parenting makes the smoke follow the aircraft.
		obj.transform.parent = this.transform;

		if (Offworld.OffworldData.playAudio && clip != null)
		{
			player.aircraft.audio.pitch = 1 + UnityEngine.Random.Range(-0.25f, 0.25f);
			
			// Volume stays at 0.5 here, not scaled by clipVolume.
			player.aircraft.audio.PlayOneShot(clip, 0.5f);
		}
		
		Destroy(obj, 10);
	}

	//check if we can shoot
	private bool CanShoot()
	{
		return (Time.time >= _shootTime);
	}
}
