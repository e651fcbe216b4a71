/*
 * Drives a simple chaser that flies straight at the nearest object tagged Player and fires
 * networked bullets at it. Each frame, Update first lets SearchTarget refresh the shared _target,
 * at most once per search cooldown. It then runs the weapon timers and moves toward the target.
 * Start must run before Update, because it fills in the ranges, cooldowns and starting timers that
 * the other methods read.
 */
using UnityEngine;

using Offworld;

public class BasicEnemy : MonoBehaviour {
	private GameObject _target;
	private float _speed;
	private float _fireRange, _secondaryRange;
	private float _searchCooldown, _searchTimer;
	private float _weaponTimer, _weaponCooldownMin, _weaponCooldownMax;
	private float _secondaryTimer, _secondaryWeaponCooldownMin, _secondaryWeaponCooldownMax;
	
	void Start() {
		_searchCooldown = 2.5f;
		_searchTimer = 0;
		
		_weaponCooldownMin = 0.5f;
		_weaponCooldownMax = 5f;
		
		_secondaryWeaponCooldownMin = 0.5f;
		_secondaryWeaponCooldownMax = 5f;
		
		// The int overload of Random.Range excludes its max, so the fire range is a whole number
		// from 25 to 29 and the secondary range is from 10 to 14; speed likewise ranges from 15 to
		// 29.
		_fireRange = Random.Range(25, 30);
		_secondaryRange = Random.Range(10, 15);
		
		// Random first delays keep enemies spawned together from all firing on the same frame.
		_weaponTimer = Random.Range(_weaponCooldownMin, _weaponCooldownMax);
		_secondaryTimer = Random.Range(_secondaryWeaponCooldownMin, _secondaryWeaponCooldownMax);
		
		_speed = Random.Range(15, 30);
	}
	
	void Update() {
		SearchTarget();
		// Waits for the next search while no player has been found or the target is gone.
		if (_target == null)
			return;
		WeaponUpdate();
		
		transform.LookAt(_target.transform);
		transform.Translate(Vector3.forward*_speed*Time.deltaTime);
	}
	
	//Search for player or AI, cooldown is created for optimization
	
	void SearchTarget() {
		// Adding the cooldown, instead of setting it, carries any overshoot: a timer at -0.1
		// becomes 2.4, which keeps searches on a steady 2.5 second rhythm.
		if (_searchTimer > 0) {
			_searchTimer -= Time.deltaTime;
			return;
		} else {
			_target = GetClosestTarget();
			_searchTimer += _searchCooldown;
		}
	}
	
	void WeaponUpdate() {
		if (_weaponTimer > 0) {
			_weaponTimer -= Time.deltaTime;
		} else {
			// If the cooldown has expired but the target is out of range, the timer stays at or
			// below zero, so the enemy fires on the first frame the target comes within range.
			if (Vector3.Distance(_target.transform.position, transform.position) < _fireRange) {
				Shoot();
				_weaponTimer = Random.Range(_weaponCooldownMin, _weaponCooldownMax);
			}
		}
		
		if (_secondaryTimer > 0) {
			_secondaryTimer -= Time.deltaTime;
		} else {
			if (Vector3.Distance(_target.transform.position, transform.position) < _secondaryRange) {
				ShootSecondary();
				_secondaryTimer = Random.Range(_secondaryWeaponCooldownMin, _secondaryWeaponCooldownMax);
			}
		}
	}
	
	void Shoot() {
		// Each axis gets a whole-degree offset from -5 to 4. It is applied after aiming, so shots
		// scatter around the target.
		var error = new Vector3(Random.Range(-5, 5), Random.Range(-5, 5), Random.Range(-5, 5));
		GameObject bullet = PhotonNetwork.Instantiate("Bullet", transform.position, Quaternion.identity, 0);
		bullet.transform.LookAt(_target.transform);
		bullet.transform.Rotate(error);
		// The bullet's maximum distance is twice the fire range, for example 54 for a range of 27.
		bullet.GetComponent<BasicBullet>().SetOwner(gameObject, -4, 200, 10, _fireRange * 2);
	}

	void ShootSecondary() {

	}
	
	GameObject GetClosestTarget() {
		GameObject[] targets = GameObject.FindGameObjectsWithTag("Player");
		GameObject target = targets.Length > 0 ? targets[0] : null;
		
		for (int i = 1; i < targets.Length; i++) {
			// The first tagged object is the starting best; with no tagged objects, null is
			// returned, which Update treats as no target.
			if (Vector3.Distance(targets[i].transform.position, transform.position) < Vector3.Distance(target.transform.position, transform.position)) {
				target = targets[i];
			}
		}
		
		return target;
	}
}
