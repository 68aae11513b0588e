/*
 * Briefly stalls a car. The component turns off drift at Start and removes itself after DelayTime
 * plus FreezeTime seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class WrongAnswerStop : MonoBehaviour {
	public float FreezeTime;
	public float DelayTime;
	public bool RotateOnly;
	private float startTime;
	public WrongAnswerStop () {
		FreezeTime = 1.0f;
		DelayTime = 1.0f;
	}
	public virtual void Start(){
		Destroy(this, FreezeTime + DelayTime);
		startTime = 0;
		var car = ( this.GetComponent(typeof(CarControl)) as CarControl );
		car.driftMode = false;
	}
	public virtual void FixedUpdate(){
		startTime += Time.deltaTime;
		var car = ( this.GetComponent(typeof(CarControl)) as CarControl );
		if(!RotateOnly){
			// Each fixed step removes 5% of the car's velocity.
			car.rigidbody.AddForce(-car.rigidbody.velocity*0.05f, ForceMode.VelocityChange);
		}
		// The car spins only inside this window. With both values at their default of 1, torque
		// applies between 1 and 2 seconds.
		if(startTime > DelayTime && 
		   startTime < FreezeTime + DelayTime){
			car.rigidbody.AddRelativeTorque(Vector3.up*10.0f, ForceMode.VelocityChange);
			
		}
	    
	}
}
