/*
 * When a Player-tagged collider enters, sets every FrontEffectRenderer on that car to render. It
 * then plays the optional sound and destroys this item's parent.
 */
using System;
using UnityEngine;

[Serializable]
public class ShieldItemCollision : MonoBehaviour
{

	public AudioClip colSound;
	
	public virtual void  OnTriggerEnter ( Collider col  ){
		
		if(col.gameObject.tag == "Player"){
			// The car root is taken to be the grandparent of the Player collider.
			GameObject carObject = col.gameObject.transform.parent.transform.parent.gameObject;
			Component[] fronts =  carObject.GetComponentsInChildren(typeof(FrontEffectRenderer));
			foreach(FrontEffectRenderer front in fronts ){
				front.isRendered = true;
			}
			if(colSound != null)
				SMUtil.PlayOneTime(carObject, colSound);
			Destroy(this.transform.parent.gameObject);
		}
	}
	
}
