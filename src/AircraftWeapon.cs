/*
 * Holds the weapon loadouts per ship and the serializable placement records. Weapons.Init builds
 * one loadout for Heavy and one for Light, each offering TriCannon and LongGun as primaries with
 * LongGun active, and the given secondaries with the first active. Prefabs fills WeaponSocket for
 * aircraft sockets and Coordinate for capital ship docks and turrets.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Offworld
{
	public class AircraftWeapon
	{
		public Ship ship;
		public AircraftWeapons activePrimary;
		public AircraftWeapons activeSecondary;
		public AircraftWeapons[] primaryWeapons;
		public AircraftWeapons[] secondaryWeapons;
	}

	//The weapons each ship can carry
	public static class Weapons
	{
		public static List<AircraftWeapon> weapons;

		public static void Init()
		{
			// Init replaces the list, so calling it again does not duplicate loadouts.
			weapons = new List<AircraftWeapon>();
			weapons.Add(Create(Ship.Heavy, AircraftWeapons.ArrowCart, AircraftWeapons.FloatingMines));
			weapons.Add(Create(Ship.Light, AircraftWeapons.FloatingMines, AircraftWeapons.Boost));
		}

		private static AircraftWeapon Create(Ship ship, params AircraftWeapons[] secondaries)
		{
			AircraftWeapon weapon = new AircraftWeapon();
			weapon.ship = ship;
			weapon.primaryWeapons = new AircraftWeapons[] { AircraftWeapons.TriCannon, AircraftWeapons.LongGun };
			weapon.secondaryWeapons = secondaries;
			weapon.activePrimary = AircraftWeapons.LongGun;
			// With no secondaries given, this throws IndexOutOfRangeException.
			weapon.activeSecondary = secondaries[0];
			return weapon;
		}
	}

	[System.Serializable]
	public class WeaponSocket
	{
		public Vector3 location;
		public Vector3 rotation;
		public float scale = 1;
		public GameObject go;
		public WeaponBase weapon;
		public AircraftWeapons aircraftWeapon;
	}

	[System.Serializable]
	public class Coordinate
	{
		public Vector3 position;
		public float rotation; //yaw in degrees
	}
}
