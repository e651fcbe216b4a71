/*
 * Fires networked bullets at whatever the EnemyBase on the same object has as its target, with a
 * random 0.5 to 2 second cooldown after each shot.
 */
using UnityEngine;

using Offworld;

public class EnemyWeapon : MonoBehaviour {
	private EnemyBase _base;
	
	private float _fireRange;
	private float _weaponTimer, _weaponCooldownMin, _weaponCooldownMax;
	
	void Start() {
		_base = GetComponent<EnemyBase>();
		_weaponCooldownMin = 0.5f;
		_weaponCooldownMax = 2f;
		// This gives a whole-number fire range from 45 to 54, and bullets get twice that as their
		// maximum distance.
		_fireRange = Random.Range(45,55);
	}
	
	void Update() {
		if (_base.target == null) {
			return;
		}
		
		WeaponUpdate();
	}
	
	void WeaponUpdate() {
		// _weaponTimer starts at zero, so the first frame with the target in range fires at once;
		// out of range, the expired timer waits.
		if (_weaponTimer > 0) {
			_weaponTimer -= Time.deltaTime;
		} else {
			if (Vector3.Distance(_base.target.transform.position, transform.position) < _fireRange) {
				Shoot();
				_weaponTimer = Random.Range(_weaponCooldownMin, _weaponCooldownMax);
			}
		}
	}
	
	void Shoot() {
		var error = new Vector3(Random.Range(-5, 5), Random.Range(-5, 5), Random.Range(-5, 5));
		GameObject bullet = PhotonNetwork.Instantiate("Bullet", transform.position, Quaternion.identity, 0);
		bullet.transform.LookAt(_base.target.transform);
		bullet.transform.Rotate(error);
		bullet.GetComponent<BasicBullet>().SetOwner(gameObject, -4, 200, 10, _fireRange * 2);
	}
}
