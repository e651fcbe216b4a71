/*
 * Sets up the lighter, faster craft with 100 health and wider limits: pitch is clamped to ±70 and
 * roll to ±55 before each base UnitUpdate. It overrides ActivateBoost to set boost, which turns on
 * the temporary speed bonus and health regeneration in Aircraft.
 */
using UnityEngine;

public class LightAircraft : Aircraft{
	
	private float dodgeTime;
	
	private float maxAcendAngle;
	private float maxDecendAngle;
	private float maximumStrafeAngle;
	
	void Awake () {		
		
	}	
	
	protected override void Start () {		
		
		shipType = Offworld.Ship.Light;
		
		// Must be set before base.Start, which copies it into maxHealth.
		health = 100;
		
		throttleDistance = 0.5f;
		
		//Ship values
		maximumSpeed = 50.0f;
		minimumSpeed = 30.0f;
		acceleration = 30.0f;
		
		speed = (maximumSpeed + minimumSpeed)  / 2.0f; //Initial speed
		dodgeTime = 0.25f;	
		
		verticalSpeed = 60.0f; //Speed at which it goes down
		horizontalSpeed = 60.0f; //Speed at which it moves left and right

		strafeSpeed = 50.0f;
		
		maxAcendAngle = 70.0f;
		maxDecendAngle = 70.0f;
		maximumStrafeAngle = 55.0f;
		
		base.Start();
	}
			
	
	private void ConstrainAngles(){
		
		//Constrain our pitch and strafe		
		verticalAngle = Mathf.Clamp(verticalAngle, -maxDecendAngle, maxAcendAngle);
		strafeAngle = Mathf.Clamp(strafeAngle,-maximumStrafeAngle, maximumStrafeAngle);
				
	}
	
	public override void UnitUpdate(){
		
		ConstrainAngles();		
		base.UnitUpdate();
		
	}
	public override void Dodge(float input){
		
		// Starts a 0.25 s dodge; base.Dodge stores its direction.
		dodgeTo = dodgeTime;
		
		base.Dodge(input);
	}
	
	public override void ActivateBoost(){
		
		boost = true;
		
	}
	
	private void OnDrawGizmos(){
		
		if (Application.isEditor){
					
			for (int i = 0; i < weaponSockets.Length; i++){					
				Gizmos.DrawSphere(weaponSockets[i].location + transform.position, 0.2f);
			}
		}
		
	}
	
}
