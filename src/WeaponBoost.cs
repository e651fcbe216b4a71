/*
 * A boost weapon: after the shared cooldown, Fire triggers the aircraft's boost and plays its
 * sound, and no projectile is spawned.
 */
using UnityEngine;

public class WeaponBoost : WeaponBase
{
	public override void Fire()
	{
		if (!CanShoot())
			return;
		
		_shootTime = Time.time+shootCooldown;

		player.aircraft.ActivateBoost();

		if (Offworld.OffworldData.playAudio && clip != null)
		{
			player.aircraft.audio.pitch = 1 + UnityEngine.Random.Range(-0.25f, 0.25f);
			
			player.aircraft.audio.PlayOneShot(clip, 0.2f*clipVolume);
		}
	}
}
