/*
 * Checks each playing state of m_Animation every frame and sends m_Message, with this object as
 * the argument, to m_Target, or to this object if there is no target. In CustomTime mode it sends
 * once per loop, when the time within the loop passes m_Time. In EndTime mode it sends when the
 * time passes one full length.
 */
using UnityEngine;
using System;

[Serializable]
public class AnimationMessage : MonoBehaviour {
	
	public Animation		m_Animation;
	public float			m_Time;
	public GameObject		m_Target;
	public string			m_Message;
	
	private bool			m_IsSent;
	public _EventTime		m_EventTime = _EventTime.EndTime;
	
	public virtual void  Update (){
		
		if(m_Animation){
			foreach (AnimationState state in m_Animation) {
				if (m_Animation.IsPlaying(state.name))
				{
					if (state.time % state.length > m_Time &&
						!m_IsSent &&
						m_EventTime == _EventTime.CustomTime) {
						if(m_Target)		m_Target.SendMessage (m_Message, gameObject, SendMessageOptions.DontRequireReceiver);
						else				gameObject.SendMessage	(m_Message, gameObject, SendMessageOptions.DontRequireReceiver);
				    
						m_IsSent = true;
					}
				    
					if (state.time / state.length > 1.0f )
					{
						if (m_EventTime == _EventTime.EndTime)
						{
							if(m_Target)	m_Target.SendMessage (m_Message, gameObject, SendMessageOptions.DontRequireReceiver);
							else			gameObject.SendMessage(m_Message, gameObject, SendMessageOptions.DontRequireReceiver);
						}
						// Subtracting one length restarts the loop and clearing m_IsSent lets the
						// custom-time message fire again; for example length 2 and time 2.1 become
						// 0.1.
						state.time -= state.length;
						m_IsSent = false;
					}
				}
			}
		}
	}
	
}
public enum _EventTime { EndTime, CustomTime };
