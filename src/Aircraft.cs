/*
 * Flies a craft each frame and manages its mounted weapons. Steer, Roll, AlterSpeed and Dodge only
 * change the stored pitch, yaw, roll, speed and dodge values. UnitUpdate then applies them: it
 * yaws the craft in proportion to its roll, moves the transform forward and sideways, and writes
 * the Euler angles. SetWeapon loads weapon prefabs into the weaponSockets array, and Fire triggers
 * them by socket index. Subclasses set the tuning values in their own Start before calling this
 * Start, and clamp the angles before calling UnitUpdate.
 */
using UnityEngine;

public class Aircraft : Unit{

	public Offworld.Factions faction; 
	public Offworld.Ship shipType; 

	
	public float speed;
	
	protected float verticalSpeed; //Speed at which it goes down
	
	protected float horizontalSpeed; //Speed at which it moves left and right
	
	/// <summary>
	/// Seconds left in the current sideways dodge; subclasses set it and UnitUpdate counts it down.
	/// </summary>
	protected float dodgeTo;
	/// <summary>
	/// Sideways direction and strength of the dodge, multiplied by speed while dodgeTo is above
	/// zero.
	/// </summary>
	private float dodge;
	
	protected Offworld.WeaponStands weaponStand;
	
	protected GameManager manager;
	
	public Offworld.WeaponSocket[] weaponSockets;
	

	protected float acceleration;
	public float maximumSpeed;
	public float minimumSpeed;
	
	public Vector3 cameraDistance;
	public float throttleDistance;

	protected float strafeSpeed;
	protected float maxStrafeAngle;
	
	//Values for our aircraft
	private float xRot;
	/// <summary>
	/// Pitch, yaw and roll in degrees, together with xRot, rebuilt into transform.eulerAngles on
	/// every UnitUpdate.
	/// </summary>
	private float yRot;
	private float zRot;
	
	//Boost
	protected bool boost = false;
	/// <summary>
	/// Length of a boost in seconds; UnitUpdate raises boostCounter from zero up to this value.
	/// </summary>
	private float boostTime = 5.0f;
	private float boostCounter;
	
	protected override void Start () {

		speed = maximumSpeed; //Initial speed
		
		maxStrafeAngle = 20.0f;
		
		weaponStand = Offworld.WeaponStands.Normal;
		
		// Takes the starting yaw from the placed object's heading, so the first UnitUpdate keeps
		// that heading instead of turning the craft to zero.
		yRot = transform.localEulerAngles.y;
		
		// Requires an object named GameController that carries a GameManager.
		manager = GameObject.Find("GameController").GetComponent<GameManager>();
		
		base.Start();
	} 
	
	public Offworld.WeaponStands WeaponStand {
		get	{
			return weaponStand;
		}
	}
	
	 
	/// <summary>
	/// Heavy craft fire socket 0 for Left and sockets 1 and 2 together for any other stand. Light
	/// craft fire socket 0 for Left and socket 1 otherwise. Empty sockets are skipped, but the
	/// array must be long enough for these indices.
	/// </summary>
	public void Fire(Offworld.WeaponStandV2 stand){
		
		switch (shipType){	
			case Offworld.Ship.Heavy:
				if (stand == Offworld.WeaponStandV2.Left){
					if (weaponSockets[0].weapon != null){
						weaponSockets[0].weapon.Fire();
					}
				}else{
					
					if (weaponSockets[1].weapon != null){
						weaponSockets[1].weapon.Fire();
					}
					if (weaponSockets[2].weapon != null){
						weaponSockets[2].weapon.Fire();
					}
					
				}
			break;
			case Offworld.Ship.Light:
				if (stand == Offworld.WeaponStandV2.Left){
					
					if (weaponSockets[0].weapon != null){
						weaponSockets[0].weapon.Fire();
					}
					
				}else{
					if (weaponSockets[1].weapon != null){
						weaponSockets[1].weapon.Fire();
					}
				}
			
			break;
						
		}
		
	}
	public void SetWeaponStand(int stand){
		
		// Only 0 to 2 are cast to a stand; any other value leaves the current stand unchanged.
		if (stand <= 2 && stand >= 0){
			weaponStand  = (Offworld.WeaponStands)stand;
		}
		
	}
	public void SetWeapon(Offworld.AircraftWeapons _weapon, int _slot){
	
		// The prefab path is built from the enum member's name; if no such resource exists, the
		// slot stays as it was.
		Object go = Resources.Load("Weapons/" + _weapon.ToString());
		
		if (go != null){
			
			GameObject obj = (GameObject)Instantiate(go, Vector3.zero , Quaternion.identity);
			
			obj.transform.parent = transform;
			// The weapon already in this slot is destroyed before the new one replaces it.
			if (weaponSockets[_slot].go != null) Destroy(weaponSockets[_slot].go);
			weaponSockets[_slot].go = obj;
					
			// Location, rotation and one uniform scale are applied in local space, so the weapon
			// moves with the aircraft.
			weaponSockets[_slot].go.transform.localPosition = weaponSockets[_slot].location;
			weaponSockets[_slot].go.transform.localEulerAngles = weaponSockets[_slot].rotation;
			weaponSockets[_slot].go.transform.localScale = new Vector3(weaponSockets[_slot].scale,weaponSockets[_slot].scale,weaponSockets[_slot].scale);
			weaponSockets[_slot].weapon = weaponSockets[_slot].go.GetComponent<WeaponBase>();
			weaponSockets[_slot].aircraftWeapon = _weapon;
		
		}
		
	}
	
	#region Aircaft 
	
	public virtual void Steer(float horizontal = 0, float vertical = 0){
		// This only adds to the angles; the transform changes when UnitUpdate writes them.
		xRot += verticalSpeed * vertical * Time.deltaTime;      
		yRot += horizontalSpeed * horizontal * Time.deltaTime;  		
	}
	
	
	public virtual void AlterSpeed(float input){
		
		if (input != 0)	{
			speed += acceleration * input * Time.deltaTime;
		}else{
			//If we have no input, we regain to the target speed of the craft
			speed += ((maximumSpeed + minimumSpeed)  / 2.0f - speed) * Time.deltaTime;
		}
		
		speed = Mathf.Clamp(speed, minimumSpeed, maximumSpeed);
		
		
		
		// The boost is added after the clamp, so speed can rise above maximumSpeed until the next
		// call clamps it again. The bonus shrinks as boostCounter rises: at 0 s it doubles speed,
		// and at 2.5 of 5 s it adds half.
		if (boost){
			
			speed += speed * (1.0f - boostCounter / boostTime);
			
			RegenHealth(0.3f);
		}
		
	}
	
	public virtual void Roll(float roll){
		
		if (roll != 0){
			
			zRot -= strafeSpeed * roll * Time.deltaTime;  
			zRot = Mathf.Clamp(zRot, -maxStrafeAngle, maxStrafeAngle);
			
		}else{
			// With no input, the roll eases back toward level by 1 percent per call.
			zRot *= 0.99f;
		}
		
		
	}
	//Update our ship 
	public virtual void UnitUpdate(){
		//Force the plane to be turned when rolling		
		yRot -= strafeSpeed * (zRot / maxStrafeAngle) * Time.deltaTime; //When we strafe left, turn left a small bit. etc, etc.
		//Move our ship forward
		transform.Translate(Vector3.forward * speed * Time.deltaTime);
		
		//Set our aircraft roation
		transform.eulerAngles = GetRotation();		
		
		// Example: a dodge of 1 at speed 40 lasting 0.25 s slides the craft about 10 units
		// sideways.
		if (dodgeTo > 0.0f){
			
			transform.Translate(Vector3.right * dodge * speed * Time.deltaTime);	
			dodgeTo -= Time.deltaTime;	
		}
		
		//If we are boosting, keeping countering upwards until we are at a max time
		if (boost){
			
			boostCounter += Time.deltaTime;
			
			// When the time runs out, the counter resets so the next boost starts at full
			// strength.
			if (boostCounter >= boostTime){
				
				//Set our boost to false...
				boostCounter = 0;
				boost = false;
			}	
		}
	
	}
	
	private int GetWeaponIndex(){
		
		if (shipType == Offworld.Ship.Heavy){
			switch (weaponStand){
				case Offworld.WeaponStands.Normal: return 0;
				case Offworld.WeaponStands.Left: return 1;
				case Offworld.WeaponStands.Right: return 2;
			}
		}
		return 0;
	}
	
	#endregion
	
	#region Aircaft Functions
	
	/// <summary>
	/// Sets all three angles and applies them at once, without waiting for UnitUpdate.
	/// </summary>
	public void SetRotation(Vector3 rotation ) {
		xRot = rotation.x;
		yRot = rotation.y;
		zRot = rotation.z;
		
		transform.eulerAngles = GetRotation();
	}
	

	//Return the rotation of our unit;	
	public Vector3 GetRotation() {
		return new Vector3(xRot, yRot, zRot);
	}

	public virtual void Dodge(float input){
			
		dodge = input;		
		
	}
		
	public virtual void ActivateBoost(){
				
		
	} 
	#endregion

	/// <summary>
	/// Lets subclasses read and clamp the private angles.
	/// </summary>
	protected float verticalAngle { 
		get {
			return xRot;
		} 
		set {
			xRot = value;
		}
	}

	protected float horizontalAngle { 
		get {
			return yRot;
		} 
		set {
			yRot = value;
		}
	}
	protected float strafeAngle {
		get {
			return zRot;
		} 
		set {
			zRot = value;
		}
	}

}
