/*
 * A falling coconut. When it hits the object named "Car" while that car's coconut delay is off, it
 * freezes the car's rotation through WrongAnswerStop, raises the delay, shows a star and starts
 * two 1-second timers on the car. It destroys itself on any car hit and on hitting layer 8.
 */
using UnityEngine;

public class Coconut : MonoBehaviour {
	
	public virtual void  OnCollisionEnter ( Collision  collision  ){
		if( collision.transform.name == "Car" )
		{
			Transform obj_Car=collision.transform;
			
			CarGameLogic gameLogic = (CarGameLogic)obj_Car.gameObject.GetComponent(typeof(CarGameLogic));
			
			// The delay flag stops a second hit from stacking another freeze within the timer
			// window.
			if( gameLogic.m_CoconutDelay == false )
			{
				WrongAnswerStop wrongScript = (WrongAnswerStop)obj_Car.gameObject.AddComponent("WrongAnswerStop");
				wrongScript.FreezeTime = 0.6f;
				wrongScript.DelayTime = 0;
				wrongScript.RotateOnly = true;
		
				gameLogic.m_CoconutDelay = true;
				gameLogic.showStar(7);

				
				SMUtil.MakeTimer(obj_Car.gameObject, 1.0f, "CoconutStarOut", null);
				SMUtil.MakeTimer(obj_Car.gameObject, 1.0f, "CoconutDelayOff", null);
			}
			
			// Removed even when the delay blocked the effect.
			Destroy(this.gameObject);
		}
		else if(collision.gameObject.layer == 8 )
		{
			Destroy(this.gameObject);
		}
	}
}
