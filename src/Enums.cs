namespace Offworld
{
	//Red and Blue index teamResources and the capital ships
	public enum Factions { Red = 0, Blue = 1, Neutral, NATO }

	public enum Ship { Heavy = 0, Light = 1 }

	//Aircraft.SetWeapon loads the prefab "Weapons/<name>"
	public enum AircraftWeapons { None, TriCannon, LongGun, ArrowCart, FloatingMines, Boost }

	public enum WeaponStands { Left, Normal, Right }

	//Left is the old name of the primary stand
	public enum WeaponStandV2 { primary, secondary, Left = primary }

	//Masks of GameObject.layer bits: the alert colliders sit on layers 8 and 9
	public enum LayerMasks
	{
		terrainAlert = 1 << 8,
		collisionAlert = 1 << 9,
		noAlerts = ~(terrainAlert | collisionAlert)
	}
}

namespace Offworld.Types
{
	//ToString() is the tag
	public enum NetworkTags { Player, CapitalShip, CapitalComponent, Environment, TerrainAlert, CollisionAlert }

	//Sent as the killer's id when no player made the kill
	public enum PlayerKills { Terrain = -1, Capital = -2, PlayerCollision = -3 }
}
