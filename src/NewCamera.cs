/*
 * Chase camera for one aircraft. InitTarget sets the target and a base offset. Steer, called with
 * the player's stick values each frame, eases the offset toward a goal. LateUpdate places the
 * camera behind the target, aims it at a point ahead and orbits it by the offset.
 */
using UnityEngine;
using Offworld;

public class NewCamera : MonoBehaviour 
{
	public Transform target;
	public Vector3 targetPoint;
	public Aircraft aircraft;
	public Vector3 offset;
	private float maxCameraXOffset;
	private float maxCameraYOffset;
	private float cameraFriction;
	private float distanceToPoint;
	public Vector3 originalOffset;
	private float weaponStandCounter;
	private float turnSpeed;
	private float turnAngle;
	private float introSpeed;
	
	// Use this for initialization
	public void Start () 
	{
		// Integer division, so 1920 by 1080 gives offsets of 15 and 5.
		maxCameraXOffset = Screen.width / 125;
		maxCameraYOffset = Screen.height / 200;
		cameraFriction = 0.5f;
		introSpeed = 0.0f;
		weaponStandCounter = 0.0f;
		turnSpeed = 3.0f;
		turnAngle = 40.0f;
	}
	
	public void InitTarget(Transform target, float distanceToPoint)
	{
		this.target = target;
		this.distanceToPoint = distanceToPoint;
		aircraft = target.GetComponent<Aircraft>();
		originalOffset = new Vector3(0.0f, 2.5f, -17.5f);
		originalOffset -= aircraft.cameraDistance;
		offset = originalOffset;
	}
	
	// Update is called once per frame
	private void LateUpdate () 
	{
		if(!target)
			return;
		
		UpdateTransform();
	}
	
	private void UpdateTransform()
	{
		Vector3 startPoint = target.position + target.forward * offset.z;
		// Rises from 0 to 1 over two seconds, blending the camera in from where it was and phasing
		// in the vertical orbit.
		introSpeed += 0.5f * Time.deltaTime;
		introSpeed = Mathf.Clamp(introSpeed, 0.0f, 1.0f);
		transform.position = Vector3.Lerp(transform.position, startPoint, introSpeed);

		targetPoint = target.position + target.forward * distanceToPoint;
		transform.LookAt(targetPoint, target.TransformDirection(Vector3.up));
		transform.RotateAround(targetPoint, transform.up, offset.x);
		transform.RotateAround(targetPoint, transform.right, offset.y * introSpeed);
		
		if(aircraft.shipType == Ship.Light)
		{
			// Light ships swing the camera 40 degrees per weapon stand step away from stand 1. For
			// example, stand 2 gives 40. The current angle closes on that value at rate 3 per
			// second.
			float startRotation = ((int)aircraft.WeaponStand - 1) * turnAngle;
			weaponStandCounter += (startRotation - weaponStandCounter) * turnSpeed * Time.deltaTime;
			transform.RotateAround(target.position, transform.up, weaponStandCounter);
		}
	}
	
	public void Steer(float x, float y)
	{
		// Normalised speed, 0 at minimumSpeed and 1 at maximumSpeed. It pulls the camera further
		// along z by throttleDistance as the ship speeds up.
		float speed = (aircraft.speed - aircraft.minimumSpeed) / (aircraft.maximumSpeed - aircraft.minimumSpeed);
		float zoom = originalOffset.z * aircraft.throttleDistance * speed;
		float xOffset = originalOffset.x - maxCameraXOffset * x;
		float yOffset = originalOffset.y - maxCameraYOffset * y;
		float zOffset = (originalOffset.z * aircraft.speed / aircraft.maximumSpeed) + zoom;
		offset = Vector3.Slerp(offset, new Vector3(xOffset, yOffset, zOffset), 
		                       cameraFriction * Time.deltaTime);
	}
}
