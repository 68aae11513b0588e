/*
 * Plays m_ImpactSound once from this object whenever something whose transform is named "Car"
 * collides with it.
 */
using UnityEngine;

public class ImpactSound : MonoBehaviour {
	
	public AudioClip m_ImpactSound;
	public float m_ImpactSoundVolume = 1;
	
	public virtual void  OnCollisionEnter ( Collision collision  ){

		if( ( collision.transform.name ) == "Car" )
		    SMUtil.PlayOneTime( gameObject, m_ImpactSound, new Vector3(0, 0, 0), m_ImpactSoundVolume );
	}
}
