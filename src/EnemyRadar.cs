/*
 * Finds Player-tagged objects near this enemy: Search returns the first one found within
 * _searchRange, not necessarily the nearest, and GetClosestTarget returns the nearest one at any
 * distance.
 */
using UnityEngine;

using Offworld;

public class EnemyRadar : MonoBehaviour {
	public float _searchRange;
	
	void Start() {
		// Start fixes the range at 100. EnemyBase also reads it to drop targets that leave range.
		_searchRange = 100;
	}
	
	void Update() {
		
	}
	
	public GameObject Search() {
		GameObject[] targets = GameObject.FindGameObjectsWithTag("Player");
		
		for (int i = 0; i < targets.Length; i++) {
			if (Vector3.Distance(targets[i].transform.position, transform.position) < _searchRange) {
				return targets[i];
			}
		}
		return null;
	}
	
	public GameObject GetClosestTarget() {
		GameObject[] targets = GameObject.FindGameObjectsWithTag("Player");
		GameObject target = targets[0];
		
		for (int i = 1; i < targets.Length; i++) {
			if (Vector3.Distance(targets[i].transform.position, transform.position) < Vector3.Distance(target.transform.position, transform.position)) {
				target = targets[i];
			}
		}
		
		return target;
	}
}
