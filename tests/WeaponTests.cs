/*
 * Checks the weapon table that Weapons.Init builds, and how firing uses the sockets of a launched
 * ship.
 */
using System.Linq;
using UnityEngine;
using Offworld;
using Xunit;

public class WeaponTests
{
	[Fact]
	public void EachShipGetsItsPrimariesAndSecondaries()
	{
		Weapons.Init();
		AircraftWeapon heavy = Weapons.weapons.Find(w => w.ship == Ship.Heavy);
		AircraftWeapon light = Weapons.weapons.Find(w => w.ship == Ship.Light);
		Assert.Equal(new[] { AircraftWeapons.TriCannon, AircraftWeapons.LongGun }, heavy.primaryWeapons);
		Assert.Equal(new[] { AircraftWeapons.ArrowCart, AircraftWeapons.FloatingMines }, heavy.secondaryWeapons);
		Assert.Equal(new[] { AircraftWeapons.FloatingMines, AircraftWeapons.Boost }, light.secondaryWeapons);
		// The light ship starts with LongGun as its primary.
		Assert.Equal(AircraftWeapons.LongGun, light.activePrimary);
	}

	[Fact]
	public void PrimaryFiresSocketZeroAndSecondaryBothHeavySockets()
	{
		Play.Match("RoyalSelectButton");
		Play.Do("wait 6", "key Space", "wait 0.1");
		Player ship = Play.You;
		int bullets = Play.All<BasicBullet>().Count;

		ship.aircraft.Fire(WeaponStandV2.primary);
		// A primary shot adds exactly one bullet, and the secondary sockets' particles stay idle.
		Assert.Equal(bullets + 1, Play.All<BasicBullet>().Count);
		Assert.All(ship.aircraft.weaponSockets.Skip(1), s => Assert.False(s.go.GetComponentsInChildren<ParticleSystem>()[0].isPlaying));

		ship.aircraft.Fire(WeaponStandV2.secondary);
		// A secondary shot starts the particles of every socket after the first.
		Assert.All(ship.aircraft.weaponSockets.Skip(1), s => Assert.True(s.go.GetComponentsInChildren<ParticleSystem>()[0].isPlaying));
	}
}
