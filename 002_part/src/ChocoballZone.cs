/*
 * Tracks whether the player is inside this trigger. When StartEvent is called, it plays a sound
 * and, if the car is inside, attaches a ChocoballRotater that copies this zone's force and time.
 * The car is taken to be the grandparent of the colliding transform.
 */
using UnityEngine;

public class ChocoballZone : MonoBehaviour
{
	public float rotateForce = 1f;
	public float rotaterTime = 1f;
	public AudioClip m_BoomAudio;
	public bool m_IsCol = false;
	
	private float m_StartTime;
      
	private Transform m_Car;
	private CarControl m_Carcontrol;
	private bool m_PlayAnim;

	public virtual void OnTriggerEnter (Collider col)
	{
		if(col.gameObject.tag == "Player")
		{
			m_IsCol = true;
			m_Car = col.transform.parent.transform.parent;
			m_Carcontrol = (CarControl)m_Car.gameObject.GetComponent(typeof(CarControl));
		}
	}
	
	/// <summary>
	/// m_Car is kept after exit; only m_IsCol decides whether StartEvent affects it.
	/// </summary>
	public virtual void OnTriggerExit  (Collider col)
	{
		if(col.gameObject.tag == "Player")
		{
			m_IsCol = false;
		}
	}
	
	public virtual void StartEvent ()
	{
		// The sound plays even when no car is inside.
		SMUtil.PlayOneTime(gameObject,m_BoomAudio,new Vector3(),1);
		if(m_IsCol)
		{
			// 중복호출이 되지 않도록
			if(!m_Carcontrol.RotaterAniStarted)
			{
				// 회전하는 스크립트를 오브젝트에 추가
				ChocoballRotater script = (ChocoballRotater)m_Car.gameObject.AddComponent("ChocoballRotater");
				// Only time and force are passed on, because the rotater picks its own random
				// angle in Start.
				script.rotaterTime = this.rotaterTime;
				script.rotateForce = this.rotateForce;
				
				m_Carcontrol.RotaterAniStarted = true;
			}
			
			SMDebug.Log("StartEvent");
		}
	}
}
