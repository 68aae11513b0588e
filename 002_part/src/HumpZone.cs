/*
 * Attaches a new Hump to a Player car entering this trigger and passes on this zone's time and
 * bounce values.
 */
using UnityEngine;

public class HumpZone : MonoBehaviour {
	
	public float bounceRate = 1.5f;
	public float humpTime = 2.0f;
	
	public virtual void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			Transform root = other.transform.parent.transform.parent;
			CarControl carObj = (CarControl)root.gameObject.GetComponent(typeof(CarControl));
			// Every entry adds another Hump component.
			Hump humpObj = root.gameObject.AddComponent("Hump") as Hump;
			humpObj.humpTime = humpTime;
			humpObj.bounceRate = bounceRate;
		}
	}
}
