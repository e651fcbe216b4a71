/*
 * Stores a faction number and a component number from SetupComponent and looks up the scene's
 * GameManager on Start; InflictDamage returns early until SetupComponent has run.
 */
using UnityEngine;

using Offworld;

public class CapitalComponent : Photon.MonoBehaviour {

	private int faction;
	private int componentID;

	private bool setup;

	private GameManager manager;

	private void Start() {
		manager = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
	}
	
	public void SetupComponent(int faction, int number) {
		this.faction = faction;

		componentID = number;

		setup = true;
	}

	public void InflictDamage(float damage) {
		if (!setup) {
			return;
		}
	}
}
