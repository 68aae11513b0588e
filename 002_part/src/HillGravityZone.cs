/*
 * Hands hill gravity settings to a car's CarControl while its Player-tagged collider is inside
 * this trigger, and switches the effect off on exit.
 */
using UnityEngine;

public class HillGravityZone : MonoBehaviour {

	public float hillGravityFactor = 10.0f;
	public float hillGravityEntryRadius = 70.0f;
	
	public virtual void  Start (){
		SphereCollider sp = (SphereCollider)gameObject.GetComponent(typeof(SphereCollider));
		// A SphereCollider's radius, when present, replaces the inspector value.
		if(sp) hillGravityEntryRadius = sp.radius;
		// With the centre below y=0, the radius becomes that of the circle where the sphere meets
		// y=0: radius 70 at y=-42 gives sqrt(4900-1764) = 56.
		if(transform.position.y < 0)
		    hillGravityEntryRadius = Mathf.Sqrt(hillGravityEntryRadius * hillGravityEntryRadius - 
		                transform.position.y * transform.position.y);
	}

	public virtual void  OnTriggerEnter ( Collider other  ){
		if(other.tag == "Player")
		{
			// The car root is two levels above the collider, and CarControl must be on it.
			Transform root = other.transform.parent.transform.parent;
			CarControl carObj = (CarControl)root.gameObject.GetComponent(typeof(CarControl));
			carObj.hillGravityOn = true;
			carObj.hillGravityPosition = transform.position;
			carObj.hillGravityFactor = hillGravityFactor;
			carObj.hillGravityEntryRadius = hillGravityEntryRadius;
		}
	}
	
	public virtual void  OnTriggerExit ( Collider other  ){
		if(other.tag == "Player")
		{
			Transform root = other.transform.parent.transform.parent;
			CarControl carObj = (CarControl)root.gameObject.GetComponent(typeof(CarControl));
			carObj.hillGravityOn = false;
		}
	}
}
