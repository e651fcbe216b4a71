/*
 * Sets up the heavy craft. It sets health and flight tuning before the base Start, so Unit records
 * 400 as the maximum health. Before each base UnitUpdate it clamps pitch to ±50 and roll to ±35
 * degrees.
 */
using UnityEngine;

public class HeavyAircraft : Aircraft{
	
	private float maxAcendAngle;
	private float maxDecendAngle;
	private float maximumStrafeAngle;
	
	private float dodgeTime;
	
	void Awake () {	
		cameraDistance = new Vector3 (0,0,2.0f);
	}
		
	protected override void Start () {		
		
		shipType = Offworld.Ship.Heavy;
		
		health = 400;
		
		throttleDistance = 0.0f;
		cameraDistance = Vector3.zero;
				
		//Ship Acceleration
		maximumSpeed = 35.0f;
		minimumSpeed = 10.0f;
		acceleration = 20.0f;
		speed = (maximumSpeed + minimumSpeed)  / 2.0f; //Initial speed
		
		verticalSpeed = 40.0f; //Speed at which it goes down
		horizontalSpeed = 50.0f; //Speed at which it moves left and right

		strafeSpeed = 35.0f;		
		// Each dodge lasts a quarter second; Dodge copies this value into dodgeTo.
		dodgeTime = 0.25f;
		
		maxAcendAngle = 50.0f;
		maxDecendAngle = 50.0f;
		maximumStrafeAngle = 35.0f;
		
		base.Start();
	}
	
	public override void UnitUpdate(){
		
		ConstrainAngles();		
		base.UnitUpdate();
		
	}
	
	private void ConstrainAngles(){
		
		//Constrain our pitch and strafe
		verticalAngle = Mathf.Clamp(verticalAngle, -maxDecendAngle, maxAcendAngle);
		strafeAngle = Mathf.Clamp(strafeAngle,-maximumStrafeAngle, maximumStrafeAngle);
		
	}
	
	public override void Dodge(float input){
		
		dodgeTo = dodgeTime;
		
		base.Dodge(input);
	}
		
	/// <summary>
	/// In the editor, draws a 0.2 radius sphere at each socket. Each local socket offset is added
	/// to the world position without applying the craft's rotation.
	/// </summary>
	private void OnDrawGizmos(){
		
		if (Application.isEditor){
					
			for (int i = 0; i < weaponSockets.Length; i++){					
				Gizmos.DrawSphere(weaponSockets[i].location + transform.position, 0.2f);
			}
		}
	}
	
}
