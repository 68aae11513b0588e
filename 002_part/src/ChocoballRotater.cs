/*
 * Spins the car about its up axis for a short time after ChocoballZone adds this component, then
 * removes itself. Start caches the car's rigidbody, picks a random spin and turns off drift.
 * FixedUpdate applies torque and low wheel slip while CarControl.RotaterAniStarted is set and time
 * is under rotaterTime; after that it clears the flag and destroys itself.
 */
using System;
using UnityEngine;

public class ChocoballRotater : MonoBehaviour
{
	// 회전각
	public float rotateAngle;

	// 회전지속시간
	public float rotaterTime = 0.5f;

	// 회전 강도
	public float rotateForce = 500f;
	
	private float time;
	
	private Rigidbody myRigidbody;
	private CarControl myCar;

	public virtual void Start ()
	{
		myCar = (CarControl)GetComponent(typeof(CarControl));
		
		// rigidbody를 찾는 것은 항상 Awake(); 입장이 아니므로 여기서 캐시하도록 하겠습니다.
		myRigidbody = myCar.rigidbody ;
		rotateAngle = UnityEngine.Random.value;
		// Maps Random.value from 0..1 to -133..133, and the sign sets the spin direction. For
		// example 0.75 gives 133 × 0.5 = 66.5. Any value set in the inspector is overwritten here.
		rotateAngle = 133 * (rotateAngle*2 - 1);
		
		myCar.driftMode = false;
	}
	
	public virtual void FixedUpdate()
	{
		time += Time.deltaTime;
		if(myCar.RotaterAniStarted && !(time >= rotaterTime))
		{
			myCar.WheelFL.setDriftSlip(0.05f, 0, 0);
			myCar.WheelFR.setDriftSlip(0.05f, 0, 0);
			myCar.WheelRL.setDriftSlip(0.05f, 0, 0);
			myCar.WheelRR.setDriftSlip(0.05f, 0, 0);
			
			
			Vector3 dirVector = myRigidbody.transform.up;
			
			myRigidbody.AddTorque(dirVector*rotateAngle*rotateForce* Time.deltaTime, ForceMode.Acceleration);
		}
		else
		{
			// Clearing the flag lets ChocoballZone attach a new rotater next time.
			myCar.RotaterAniStarted = false;
			UnityEngine.Object.Destroy(this);
		}
	}
}
