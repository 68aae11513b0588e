/*
 * Chains the counters in m_Counter: StartCounter starts the first one, and each AnimationEnd
 * report starts the next. When the second-to-last counter finishes, it starts the last one and
 * sends StartCounterEnd to the object named Main, with m_CounterEnd making sure this is sent only
 * once.
 */
using UnityEngine;
using System;

[Serializable]
public class AnimateCounterManager : MonoBehaviour
{
	public GameObject[]	m_Counter;
	public GameObject m_GameMain;
	public bool m_CounterEnd;
	
	public virtual void  Awake ()
	{
		m_GameMain = GameObject.Find("Main");
		if(m_GameMain == null) SMDebug.Log("Cannot Find (Main)");	
	}

	
	public virtual  void StartCounter (){ m_Counter[0].SendMessage("CounterStart"); }

	public virtual  void  AnimationEnd ( GameObject counter )
	{
		
		for(int i = 0; i < m_Counter.Length; i++)
		{
			if(m_Counter[i] == counter)
			{
				if(i < m_Counter.Length -2)
				{
					m_Counter[i + 1].SendMessage("CounterStart");	
					break;
				}
				else if(!m_CounterEnd)
				{
				    m_CounterEnd = true;
					m_Counter[i + 1].SendMessage("CounterStart");
					m_GameMain.SendMessage("StartCounterEnd");
				}
			}
		}
	}
}
