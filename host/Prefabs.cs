// The prefabs the scripts load from Resources, with blank placeholder art. The values (speeds,
// damage, ranges, socket places, docks, turret points) are the designer's, kept plain.
using System;
using UnityEngine;
using Offworld;

/// <summary>
/// Register binds each Resources path to a builder delegate through Engine.AddPrefab. The helpers
/// above it build blank objects with the components, tags, layers, colliders and numbers the
/// scripts read.
/// </summary>
public static class Prefabs
{
	static GameObject Make(string name, GameObject parent, params Type[] components)
	{
		return Scenes.Make(name, parent, components);
	}

	/// <summary>
	/// Adds a collider of type T with the given radius. A trigger collider reports overlaps instead
	/// of blocking movement.
	/// </summary>
	static T Collider<T>(GameObject go, float radius, bool trigger) where T : Collider, new()
	{
		T c = go.AddComponent<T>();
		c.radius = radius;
		c.isTrigger = trigger;
		return c;
	}

	/// <summary>
	/// Adds an alert child that is named and tagged after tag, sits on layer, and has a trigger
	/// sphere. Aircraft get a CollisionAlert of radius 3 and rocks a TerrainAlert of radius 50.
	/// </summary>
	static GameObject Alert(GameObject parent, string tag, int layer, float radius)
	{
		GameObject alert = Make(tag, parent);
		alert.tag = tag;
		alert.layer = layer;
		Collider<SphereCollider>(alert, radius, true);
		return alert;
	}

	// Effects, with the PhotonView that lets a networked game instantiate them.
	static GameObject Particles(string name, bool loop)
	{
		GameObject go = Make(name, null, typeof(PhotonView));
		go.AddComponent<ParticleSystem>().loop = loop;
		return go;
	}

	/// <summary>
	/// The rotation is a yaw in degrees, as Coordinate documents.
	/// </summary>
	static Coordinate Point(float x, float y, float z, float rotation)
	{
		Coordinate c = new Coordinate();
		c.position = new Vector3(x, y, z);
		c.rotation = rotation;
		return c;
	}

	static WeaponSocket Socket(float x, float y, float z)
	{
		WeaponSocket s = new WeaponSocket();
		s.location = new Vector3(x, y, z);
		return s;
	}

	static GameObject Weapon(Type type, string projectile, float damage, float speed, float distance, float cooldown)
	{
		// type must be WeaponBase or derive from it, or the cast on the next line throws
		// InvalidCastException.
		GameObject go = Make(type.Name, null, type);
		WeaponBase w = (WeaponBase)go.GetComponent(type);
		w.projectile = projectile;
		w.damage = damage;
		w.speed = speed;
		w.distance = distance;
		w.shootCooldown = cooldown;
		w.clip = new AudioClip();
		return go;
	}

	static GameObject Bullet()
	{
		GameObject go = Make("Bullet", null, typeof(BasicBullet), typeof(PhotonView));
		// The PhotonView observes the bullet script, and the Trail child becomes its PFX.
		go.GetComponent<PhotonView>().observed = go.GetComponent<BasicBullet>();
		go.GetComponent<BasicBullet>().PFX = Make("Trail", go, typeof(ParticleSystem));
		return go;
	}

	static GameObject Capital(string side, float dockZ, float dockYaw)
	{
		GameObject go = Make(side + "_CapitalShip", null, typeof(CapitalShip), typeof(Rigidbody), typeof(PhotonView));
		go.tag = "CapitalShip";
		go.GetComponent<PhotonView>().observed = go.GetComponent<CapitalShip>();
		Collider<SphereCollider>(go, 45, false);
		CapitalShip ship = go.GetComponent<CapitalShip>();
		// Three docks sit at the given z. For the red ship, dockZ 60 and yaw 0 give docks at z 60.
		// The side turrets face outward at x ±55, and the third turret sits at -dockZ facing
		// dockYaw+180: z -60, yaw 180 for red.
		ship.spawnPoints = new[] { Point(-30, 10, dockZ, dockYaw), Point(30, 10, dockZ, dockYaw), Point(0, 25, dockZ, dockYaw) };
		ship.turretPoints = new[] { Point(-55, 5, 0, 90), Point(55, 5, 0, -90), Point(0, 5, -dockZ, dockYaw + 180) };
		return go;
	}

	static GameObject Cannon(string name)
	{
		GameObject go = Make(name, null, typeof(Cannon), typeof(PhotonView));
		go.tag = "Cannon";
		go.GetComponent<PhotonView>().observed = go.GetComponent<Cannon>();
		Collider<CapsuleCollider>(go, 4, false);
		GameObject pivotY = Make("RotateY", go);
		// RotateX is a child of RotateY, raised 3 units, so the X pivot turns with the Y pivot.
		// Cannon gets both transforms.
		GameObject pivotX = Make("RotateX", pivotY);
		pivotX.transform.localPosition = new Vector3(0, 3, 0);
		Make("BigBerthaBase", go);
		go.GetComponent<Cannon>().rotateY = pivotY.transform;
		go.GetComponent<Cannon>().rotateX = pivotX.transform;
		return go;
	}

	static GameObject Aircraft(string side, string ship)
	{
		// Any ship name other than "Heavy" builds a LightAircraft.
		Type type = ship == "Heavy" ? typeof(HeavyAircraft) : typeof(LightAircraft);
		GameObject go = Make(side + "_" + ship + "Aircraft", null, typeof(Player), type, typeof(Rigidbody), typeof(PhotonView), typeof(AudioSource));
		go.tag = "Player";
		go.GetComponent<PhotonView>().observed = go.GetComponent<Player>();
		Collider<CapsuleCollider>(go, 2.5f, true);
		Alert(go, "CollisionAlert", Scenes.collisionAlertLayer, 3);
		Aircraft aircraft = (Aircraft)go.GetComponent(type);
		aircraft.destroySound = new AudioClip();
		// Heavy ships get three sockets (front, left, right), the others two (front and below).
		aircraft.weaponSockets = ship == "Heavy"
			? new[] { Socket(0, 0, 2), Socket(-2, 0, 0), Socket(2, 0, 0) }
			: new[] { Socket(0, 0, 2), Socket(0, -1, 0) };
		return go;
	}

	static GameObject Explosion(string name)
	{
		GameObject go = Particles(name, false);
		go.AddComponent<ParticleBase>();
		return go;
	}

	static GameObject Scenery(string name, GameObject level, Vector3 position, float radius, string tag)
	{
		GameObject go = Make(name, level);
		go.transform.position = position;
		go.tag = tag;
		Collider<SphereCollider>(go, radius, false);
		return go;
	}

	// Rocks, foliage and wheat between the two capital ships; all of it is terrain to fly into.
	static GameObject Level()
	{
		GameObject level = Make("Level", null);
		level.tag = "Environment";
		Vector3[] rocks = { new Vector3(-250, 0, 50), new Vector3(250, 20, -50), new Vector3(0, -40, 150), new Vector3(120, 60, -250) };
		foreach (Vector3 p in rocks)
			Alert(Scenery("Rock", level, p, 25, "Environment"), "TerrainAlert", Scenes.terrainAlertLayer, 50);
		for (int i = 0; i < 3; i++)
		{
			GameObject tree = Scenery("Foliage", level, new Vector3(-60 + 60 * i, -60, 0), 300, "Foliage");
			// In Unity a sphere collider's radius scales with the transform, so the radius of 300
			// at scale 0.01 acts as 3.
			tree.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			tree.AddComponent<Renderer>();
			tree.AddComponent<Burn>();
			// Wheat sits 40 units along z from each tree. The chained call returns to the wheat
			// object to add Wheat.
			Scenery("Wheat", level, new Vector3(-60 + 60 * i, -60, 40), 4, "Wheat").AddComponent<Renderer>().gameObject.AddComponent<Wheat>();
		}
		return level;
	}

	public static void Register()
	{
		foreach (string side in OffworldData.teamSuffix)
		{
			string s = side;
			// A side is red when it equals teamSuffix[Factions.Red], index 0. So "Royal" is red,
			// with docks at z 60 and yaw 0, and "Ninja" is blue, with z -60 and yaw 180.
			bool red = s == OffworldData.teamSuffix[(int)Factions.Red];
			Engine.AddPrefab("CapitalShips/" + s + "_CapitalShip", () => Capital(s, red ? 60 : -60, red ? 0 : 180));
			foreach (string ship in OffworldData.availableAircrafts)
			{
				string sh = ship;
				Engine.AddPrefab("Ships/" + s + "_" + sh + "Aircraft", () => Aircraft(s, sh));
				Engine.AddPrefab("ShipPreviews/" + s + "_" + sh + "Preview", () => Make(s + "_" + sh + "Preview", null, typeof(Renderer)));
			}
		}
		Engine.AddPrefab("Cannon", () => Cannon("Cannon"));
		Engine.AddPrefab("CannonNinja", () => Cannon("CannonNinja"));

		// Arguments are projectile, damage, speed, distance and cooldown in seconds. The TriCannon
		// fires often and weakly (10 damage every 0.15 s); the LongGun hits harder and further (40
		// damage, range 500, every 0.6 s).
		Engine.AddPrefab("Weapons/TriCannon", () => Weapon(typeof(WeaponBase), "Bullet", 10, 300, 200, 0.15f));
		Engine.AddPrefab("Weapons/LongGun", () => Weapon(typeof(WeaponBase), "Bullet", 40, 600, 500, 0.6f));
		Engine.AddPrefab("Weapons/ArrowCart", () => Weapon(typeof(WeaponArrowCart), null, 100, 0, 0, 2));
		Engine.AddPrefab("Weapons/FloatingMines", () => Weapon(typeof(WeaponMine), "Mine", 60, 0, 0, 4));
		Engine.AddPrefab("Weapons/Boost", () => Weapon(typeof(WeaponBoost), null, 0, 0, 0, 10));
		Engine.AddPrefab("Weapons/FlameThrower", () => Weapon(typeof(WeaponFlameThrower), null, 20, 0, 0, 1));
		Engine.AddPrefab("Weapons/Smoke", () => Weapon(typeof(WeaponSmoke), "Smoke", 0, 0, 0, 5));

		Engine.AddPrefab("Projectiles/Bullet", Bullet);
		// The same bullet builder answers under both paths.
		Engine.AddPrefab("Bullet", Bullet);
		Engine.AddPrefab("Projectiles/Mine", () =>
		{
			GameObject mine = Make("Mine", null, typeof(BulletMine), typeof(PhotonView));
			Collider<SphereCollider>(mine, 1, true);
			GameObject range = Make("MineRange", mine, typeof(MineRangeCollision));
			range.tag = "MineCol";
			// The mine body is a 1-unit trigger. Its MineRange child, tagged "MineCol", is a
			// 6-unit trigger.
			Collider<SphereCollider>(range, 6, true);
			return mine;
		});
		Engine.AddPrefab("Projectiles/Arrows", () => Particles("Arrows", false));
		Engine.AddPrefab("Projectiles/Flamethrower", () => Particles("Flamethrower", false));
		Engine.AddPrefab("Projectiles/Smoke", () => Particles("Smoke", true));
		Engine.AddPrefab("DebugSphere", () => Make("DebugSphere", null, typeof(PhotonView)));

		Engine.AddPrefab("PFX/Fire", () => Particles("Fire", true));
		Engine.AddPrefab("PFX/FireHuge", () => Particles("FireHuge", true));
		Engine.AddPrefab("ExpolosionShip", () => Explosion("ExpolosionShip"));
		Engine.AddPrefab("ExplosionV1", () => Explosion("ExplosionV1"));
		Engine.AddPrefab("ExplosionMine", () => Explosion("ExplosionMine"));
		Engine.AddPrefab("ExplosionSound", () => Make("ExplosionSound", null, typeof(AudioSource)));

		Engine.AddPrefab("Levels/game", Level);
		Engine.AddPrefab("Drones/EnemyBase", () => Make("EnemyBase", null, typeof(Renderer), typeof(EnemyBase)));
		Engine.AddPrefab("Drones/BasicEnemy", () => Make("BasicEnemy", null, typeof(Renderer), typeof(BasicEnemy)));
	}
}
