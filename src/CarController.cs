/*
 * Drives a car with wheel colliders and moves it one lane sideways each time an arrow key is
 * released. A shift sets a target x one laneWidth from the last target and steers fully toward it.
 * Update then waits until the car reaches or passes that x, counter-steers at half angle until the
 * yaw is near zero, and snaps the car straight. FixedUpdate eases the steering toward zero, sends
 * torque and steering to the wheel colliders and copies each wheel's pose onto its mesh. The
 * shifting and balancingCar flags and the steering value carry the state between the two loops.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AxleInfo
{
	public WheelCollider leftWheel;
	public WheelCollider rightWheel;
	public bool motor;
	public bool steering;
	public Transform leftWheelTrans;
	public Transform rightWheelTrans;
}
public class CarController : MonoBehaviour
{
	public Rigidbody car;
	public List<AxleInfo> axleInfos;
	public float maxMotorTorque;
	public float maxSteeringAngle;
	public float laneWidth = 1.5f;

	public float initialposition;
	float finalPosition;

	bool shifting;
	bool balancingCar;

	float steering;


	// Use this for initialization
	void Start()
	{
		car = GetComponent<Rigidbody>();

		
	}

	private void Update()
	{
		// car shifting logic
		if (Input.GetKeyUp("left"))
		{
			Shift(-1);
		}
		if (Input.GetKeyUp("right"))
		{
			Shift(1);
		}

		if (shifting)
		{
			// the target lane is reached or passed in the direction of the shift
			if ((transform.position.x - finalPosition) * (finalPosition - initialposition) >= 0)
			{
				balanceCar();
			}
		}
		else if (balancingCar)
		{
            
			// eulerAngles.y is reported in the range 0 to 360, so this passes only for a small
			// positive yaw such as 1.2, not for 359.
			if (Mathf.Abs(transform.rotation.eulerAngles.y) < 1.5f)
			{
				balancingCar = false;
				steering = 0;
				transform.rotation =Quaternion.Euler( 0,0,0);
			}

		}
		else{
			transform.rotation = Quaternion.Euler(0,0,0);
		}
		
		
	}

	public void FixedUpdate()
	{
		// A full Vertical input of 1 with maxMotorTorque 2 gives a torque of 2000.
		float motor = maxMotorTorque *  Input.GetAxis("Vertical")*1000;
		
		if (shifting)
		{
			
			// Inside FixedUpdate, Time.deltaTime is the fixed step, so each step removes that
			// fraction of the remaining steering angle.
			steering = Mathf.Lerp(steering,0, Time.deltaTime);

		}
		if (balancingCar)
		{
			
			steering = Mathf.Lerp(steering,0, Time.deltaTime);

		}
		foreach (AxleInfo axleInfo in axleInfos)
		{
			if (axleInfo.steering)
			{
				axleInfo.leftWheel.steerAngle = steering;
				axleInfo.rightWheel.steerAngle = steering;
			}
			if (axleInfo.motor)
			{
				axleInfo.leftWheel.motorTorque = motor;
				axleInfo.rightWheel.motorTorque = motor;
			}
			ApplyLocalPositionToVisuals(axleInfo.leftWheel, axleInfo.leftWheelTrans);
			ApplyLocalPositionToVisuals(axleInfo.rightWheel, axleInfo.rightWheelTrans);
		}
		Debug.Log("speed: " + car.velocity);

		
	}

	public void Shift(int direction)
	{
		//move sideways
		initialposition = finalPosition;
		// The new target is measured from the previous target, not from the car's current x, so
		// targets stay on the lane grid; finalPosition starts at 0.
		finalPosition = initialposition + direction * laneWidth;
		shifting = true;
		balancingCar = false;

		steering = maxSteeringAngle * direction;
	}

	public void balanceCar()
	{

		balancingCar = true;
		shifting = false;

		// A yaw under 180 means the car has turned right, so it steers left at half the maximum
		// angle to turn back.
		if (transform.rotation.eulerAngles.y < 180)
		{
			steering = (maxSteeringAngle/2) * -1;
		}
		else
		{
			steering = (maxSteeringAngle / 2) * 1;
		}
	}
	public void ApplyLocalPositionToVisuals(WheelCollider collider, Transform visualWheel)
	{
		Vector3 position;
		Quaternion rotation;
		collider.GetWorldPose(out position, out rotation);

		visualWheel.transform.position = position;
		visualWheel.transform.rotation = rotation;
	}
}
