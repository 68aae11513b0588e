/*
 * Added to a car by HumpZone, it lifts the car slightly on physics steps where any wheel touches
 * ground, in shrinking steps, and removes itself after humpTime seconds.
 */
using UnityEngine;

public class Hump : MonoBehaviour {
	public float humpV = 0.0f;
	public float humpTime = 2.0f;
	public float bounceRate = 1.5f;
	
	private float startTime;
	private float deltaTime;
	private float time;
	private bool isVelocitySave = false;
	private Vector3 savedVelocity;

	private Rigidbody myRigidbody;
	
	private int bounceCount = 5; 
	
	public virtual void  Start (){
		// HumpZone sets humpTime right after AddComponent, and Start runs later, so the zone's
		// value is used here.
		Destroy (this, humpTime);
		startTime = 0;
		bounceCount = 3;
	}
	
	
	public virtual void  FixedUpdate (){
	    CarControl carInfo = GetComponent(typeof(CarControl)) as CarControl;
	    WheelHit wheelHit;
	    // wheelHit is overwritten by each call; only the grounded results matter.
	    bool groundedFL = carInfo.WheelFL.getWheelCollider().GetGroundHit(out wheelHit);
	    bool groundedFR = carInfo.WheelFR.getWheelCollider().GetGroundHit(out wheelHit);
	    bool groundedRL = carInfo.WheelRL.getWheelCollider().GetGroundHit(out wheelHit);
	    bool groundedRR = carInfo.WheelRR.getWheelCollider().GetGroundHit(out wheelHit);
	    
		if( groundedFL || groundedFR || groundedRL || groundedRR )
		{
			// Starting from 3, the lifts are 0.3, 0.2 and 0.1 units, then nothing until the
			// component is destroyed.
			if (bounceCount > 0)
			{
				float y = rigidbody.position.y + bounceCount * 0.1f;
				Vector3 position = rigidbody.position;
				position.y = y;
				rigidbody.position = position;
    	    	bounceCount--;
			}
		}
	}
}
