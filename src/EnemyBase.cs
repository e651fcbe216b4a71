/*
 * Steers an enemy through three states, Patrol, Attack and Retreat, with Update calling the
 * handler for the current state. Patrol polls the radar and switches to Attack when it returns a
 * target. Attack chases that target until it is lost, leaves radar range or a 20 second window
 * ends. Retreat then flies a random heading for 10 seconds before patrolling again. EnemyWeapon
 * also reads the public target field and fires only while it is set.
 */
using UnityEngine;

using Offworld;

[RequireComponent(typeof (EnemyRadar))]
[RequireComponent(typeof (EnemyWeapon))]
public class EnemyBase : MonoBehaviour {
	private EnemyRadar _radar;
	
	public GameObject target;
	
	public BehaviourStates behaviour; 
	public enum BehaviourStates {Patrol, Attack, Retreat};
	
	//Movement
	private float _rotationSpeed, _moveSpeed;
	private float _patrolTime, _changeDirection;
	private Vector3 _patrolRotation;
	
	private Vector3 _retreatRotation;
	private float _retreatTime;
	
	//Preference
	private float _aggresiveTime;
	
	void Start() {
		_radar = GetComponent<EnemyRadar>();
		
		behaviour = BehaviourStates.Patrol;
		
		_rotationSpeed = 0.25f;
		_moveSpeed = 25f;
	}
	
	void Update() {
		switch (behaviour) {
		case BehaviourStates.Patrol:
			Patrol();
			break;
			
		case BehaviourStates.Attack:
			Attack();
			break;
			
		case BehaviourStates.Retreat:
			Retreat();
			break;
		}
	}
	
	void Patrol() {
		target = _radar.Search();
		if (target != null) {
			behaviour = BehaviourStates.Attack;
			transform.renderer.material.color = new Color(255, 0, 0);
			return;
		}
		if (Time.time > _changeDirection) {
			// The int Random.Range gives a yaw from -500 to 499 degrees, which Quaternion.Euler
			// wraps; a new heading is picked every 5 seconds.
			_patrolRotation = new Vector3(0, Random.Range(-500, 500), 0);
			_changeDirection = Time.time + 5;
		}
		
		// At 0.25*deltaTime per frame, the Slerp turns gradually toward the heading.
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(_patrolRotation), _rotationSpeed*Time.deltaTime);
		transform.Translate(Vector3.forward*_moveSpeed*Time.deltaTime);
	}
	
	void Attack() {
		// 0 means unset: the first Attack frame sets the deadline 20 seconds ahead, and it goes
		// back to 0 on leaving Attack.
		if (_aggresiveTime == 0) {
			_aggresiveTime = Time.time+20;
		}
		if (target == null || Time.time > _aggresiveTime || Vector3.Distance(transform.position, target.transform.position) > _radar._searchRange) {
			target = null;
		}
		
		if (target == null) {
			_aggresiveTime = 0;
			transform.renderer.material.color = new Color(255, 255, 255);
			behaviour = BehaviourStates.Retreat;
			return;
		}
		
		// Attack turns twice as fast and moves at 1.25 times the speed, 31.25 units per second.
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(target.transform.position-transform.position), _rotationSpeed*2*Time.deltaTime);
		transform.Translate(Vector3.forward*(_moveSpeed*1.25f)*Time.deltaTime);
	}
	
	void Retreat() {
		// As in Attack, 0 means unset. The first Retreat frame sets a 10 second deadline and picks
		// a heading, which stays fixed for the whole retreat.
		if (_retreatTime == 0) {
			_retreatTime = Time.time+10;
			_retreatRotation = new Vector3(0, Random.Range(-500, 500), 0);
		}
		
		if (Time.time > _retreatTime) {
			_retreatTime = 0;
			behaviour = BehaviourStates.Patrol;
		}
		
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(_retreatRotation), _rotationSpeed*Time.deltaTime);
		transform.Translate(Vector3.forward*_moveSpeed*Time.deltaTime);
	}
}
