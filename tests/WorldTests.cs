/*
 * Checks burnable scenery and the two drone types, in a match the local player has launched into.
 * The ship is placed by hand, and the game is read through objects found in the scene and the
 * printed dump.
 */
using System.Linq;
using UnityEngine;
using Offworld;
using Xunit;

// Burning scenery and drones.
public class WorldTests
{
	[Fact]
	public void FoliageShotAndWheatFlamedCatchFireAndBlendToBurnt()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		Burn foliage = Play.All<Burn>().First(b => !(b is Wheat));
		// The ship is placed 60 behind the foliage at yaw 0, and Mouse0 fires at it.
		Play.Put(ship, foliage.transform.position - new Vector3(0, 0, 60), 0);
		Play.Do("key Mouse0", "wait 0.1");
		Assert.True(foliage.spawnedFire);

		Wheat wheat = Play.All<Wheat>()[0];
		// The flamethrower prefab is attached 2 ahead of the ship, which sits 12 short of the
		// wheat, so the flame reaches it.
		GameObject flame = (GameObject)Object.Instantiate(Resources.Load("Weapons/FlameThrower"));
		flame.transform.parent = ship.transform;
		flame.transform.localPosition = new Vector3(0, 0, 2);
		Play.Put(ship, wheat.transform.position - new Vector3(0, 0, 12), 0);
		Play.Do("wait 0.02");
		flame.GetComponent<WeaponFlameThrower>().Fire();
		Play.Do("wait 0.02");
		// The ship is moved out of the way after the burst.
		Play.Put(ship, Play.aloft, 0);
		Assert.True(wheat.spawnedFire);
		Assert.Contains(foliage.name + " burning, blend", Play.Show());

		Play.Do("wait 10.5");
		// After 10.5 s the foliage's blend has reached 1.00, and both burners have disabled
		// themselves.
		Assert.Contains(foliage.name + " burning, blend 1.00", Play.Show());
		Assert.False(foliage.enabled || wheat.enabled);
	}

	[Fact]
	public void ADronePatrolsAttacksAPlayerInRangeFiresAndRetreats()
	{
		Player ship = Play.Fly("RoyalSelectButton");
		Play.Put(ship, Play.aloft, 0);
		Play.Do("place Drones/EnemyBase 0 1100 -90");
		EnemyBase drone = Play.Find<EnemyBase>();
		// Holding the ship near the drone for 6 s must cost it health.
		Assert.True(Play.Hold(ship, Play.aloft, 6) > 0);
		Assert.Equal(EnemyBase.BehaviourStates.Attack, drone.behaviour);
		Assert.Equal(new Color(255, 0, 0), drone.renderer.material.color);
		// Moving the ship to the centre takes it out of the drone's range.
		Play.Put(ship, new Vector3(0, 0, 0), 0);
		Play.Do("wait 0.1");
		Assert.Equal(EnemyBase.BehaviourStates.Retreat, drone.behaviour);
		Play.Do("wait 10");
		// Ten seconds of retreat return the drone to patrolling.
		Assert.Equal(EnemyBase.BehaviourStates.Patrol, drone.behaviour);
	}

	[Fact]
	public void ABasicEnemyFliesAtTheNearestPlayerAndShoots()
	{
		Play.Start();
		// Placed in the menu with no players, a BasicEnemy must not throw.
		Play.Do("place Drones/BasicEnemy 0 0 0", "wait 0.1");
		Assert.DoesNotContain(Play.output, l => l.Contains("Exception"));

		Player ship = Play.Fly("RoyalSelectButton");
		Play.Put(ship, Play.aloft, 0);
		Play.Do("place Drones/BasicEnemy 0 1100 60");
		BasicEnemy enemy = Play.Find<BasicEnemy>();
		bool shot = false;
		// 400 steps of 0.02 s give the enemy 8 s to close in and shoot near the held ship.
		for (int i = 0; i < 400; i++)
		{
			Play.Put(ship, Play.aloft, 0);
			Play.Do("wait 0.02");
			shot |= Play.All<BasicBullet>().Any(b => Vector3.Distance(b.transform.position, Play.aloft) < 40);
		}
		Assert.True(shot);
		Assert.InRange(Vector3.Distance(enemy.transform.position, Play.aloft), 0, 5);
		Object.Destroy(enemy.gameObject);
		Play.Do("wait 1");
		// Once the enemy is destroyed, its bullets near the ship are gone within a second.
		Assert.DoesNotContain(Play.All<BasicBullet>(), b => Vector3.Distance(b.transform.position, Play.aloft) < 100);
	}
}
