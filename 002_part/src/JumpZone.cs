/*
 * Puts a Player car that enters the trigger into CarControl's jump mode with pass and fail arc
 * values. While the jump lasts, Update restores the car's entry speed the first time it drops
 * below it.
 */
using UnityEngine;

public class JumpZone : MonoBehaviour {
	public bool boosterTest = true;
	public float speedLimit = 120.0f;
	public float passTopHeight = 10.0f;
	public float passTopDistance = 50.0f;
	public float failTopHeight = 6.0f;
	public float failTopDistance = 50.0f;
	private bool jumpping;
	private GameObject car;
	private float carSpeed;
	private Vector3 startVelocity;
	
	public virtual void  Start (){
		// A zero inspector value falls back to a default.
		if(passTopHeight == 0) passTopHeight = 10;
		if(passTopDistance == 0) passTopDistance = 50;
		if(failTopHeight == 0) failTopHeight = 5;
		if(failTopDistance == 0) failTopDistance = 25;
	}
	
	public virtual void  Update (){
		// The jump ends once the speed has been restored, or when anything leaves the trigger; the
		// car reference is then cleared.
		if(jumpping && car) {
			if(car.rigidbody.velocity.magnitude < carSpeed) {
				// Keeps the current direction and restores only the magnitude.
				car.rigidbody.velocity = car.rigidbody.velocity.normalized * carSpeed;
				jumpping = false;
			}
		}
		else car = null;
	}
	
	public virtual void  OnTriggerEnter ( Collider other  ){
		if(other.tag == "Player") {
			car = other.transform.parent.transform.parent.gameObject;
			if(car) {
				CarControl carInfo = car.gameObject.GetComponent(typeof(CarControl)) as CarControl;
				carInfo.jumpMode = true;
				// Dividing by 3.6 converts km/h to m/s, so 120 becomes about 33.3.
				carInfo.jumpSpeedLimit = speedLimit / 3.6f;
				// Index 0 holds the pass arc and index 1 the fail arc, so both arrays need at
				// least two entries.
				carInfo.jumpHeight[0] = passTopHeight;
				carInfo.jumpDistance[0] = passTopDistance;
				carInfo.jumpHeight[1] = failTopHeight;
				carInfo.jumpDistance[1] = failTopDistance;
				carInfo.jumpStartVelocity = car.rigidbody.velocity;
				carSpeed = car.rigidbody.velocity.magnitude;
				jumpping = true;
			}
		}
	}
	
	public virtual void  OnTriggerExit ( Collider other  ) { jumpping = false; }
}
