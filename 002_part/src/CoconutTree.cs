/*
 * When the object named "Car" hits the tree and its coconut delay is off, it spawns a coconut
 * prefab above the car that is already falling. The delay is raised only when a coconut lands, so
 * repeated hits before that can spawn several coconuts.
 */
using UnityEngine;

public class CoconutTree : MonoBehaviour {
		
	public float m_CoconutSpawnOffsetY ;
	public float m_CoconutSpeed;
	
	/// <summary>
	/// Defaults of 6 units above the car and −10 units/s; values serialized in the inspector
	/// replace them.
	/// </summary>
	public CoconutTree() {
        m_CoconutSpawnOffsetY = 6;
        m_CoconutSpeed = -10;
    }
	
	
	public virtual void  OnCollisionEnter ( Collision  collision  ){
		if( collision.transform.name == "Car" )
		{
			Transform obj_Car=collision.transform;
			
			CarGameLogic gameLogic = (CarGameLogic)obj_Car.gameObject.GetComponent(typeof(CarGameLogic));
			
			if( gameLogic.m_CoconutDelay == false )
			{
				Vector3 CoconutPos = collision.transform.position;
				CoconutPos.y += m_CoconutSpawnOffsetY;
				GameObject Coconut_Insert= (GameObject)Instantiate( Resources.Load("DesertRally_Coconut"),	CoconutPos,		collision.transform.rotation	);
				Coconut_Insert.rigidbody.velocity = new Vector3(0,m_CoconutSpeed,0);
			}
		}
	}
}
