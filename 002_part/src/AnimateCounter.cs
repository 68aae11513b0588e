/*
 * Plays one countdown digit as a stepped scale animation. CounterStart zeroes the scale, plays the
 * count sound and runs the Animate coroutine, which lerps the scale through m_StepScales, one step
 * per entry of m_StepTimes, then turns the object to 180 degrees on y and reports to
 * m_Manager.AnimationEnd. Start records the authored scale in m_OrgScale, so it has to run before
 * CounterStart. Disabling the object stops the coroutine, and OnEnable restarts it from the saved
 * step if it had not finished.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class AnimateCounter : MonoBehaviour {
	
	public Vector3 m_OrgScale;
	public float m_AnimateTime;
	public AnimateCounterManager m_Manager;

	protected float m_Time;
	protected bool m_Finish;
	
	public int m_AnimateStep;
	public Vector3 m_SrcScale;
	public Vector3 m_DesScale;
	public float[] m_StepTimes;
	public float[] m_StepScales;
	
	public AudioClip m_CountSound; // count sound
	
	private bool m_ResumeAnimSwitch;
	
	public virtual void  Start ()
	{
		m_OrgScale = transform.localScale;
		transform.localScale = new Vector3(0, 0, 0);
	}
	
	public virtual void  CounterStart ()
	{
		m_Time	 = 0;
		m_AnimateTime	= m_StepTimes[0];
		m_Finish	= false;
		
		transform.localScale = new Vector3(0,0,0);
		Quaternion rotation = transform.localRotation;
		Vector3 angles = rotation.eulerAngles;
		angles.y = 0;
		rotation.eulerAngles = angles;
		transform.localRotation = rotation;
		m_SrcScale = transform.localScale;
		// Each step target is the original x and y scaled by that step's factor, with z fixed at
		// 1; for example m_OrgScale (2,2,1) and a first factor of 1.2 give a target of
		// (2.4,2.4,1).
		m_DesScale = new Vector3(m_OrgScale.x * m_StepScales[0], m_OrgScale.y * m_StepScales[0], 1);
		m_AnimateStep = 0;
		
		SMUtil.PlayOneTime(gameObject, m_CountSound, new Vector3(), 0.2f);
		
		StartCoroutine( "Animate" );
	}
	
	public virtual IEnumerator Animate ()
	{
		while(!m_Finish)
		{
			if(m_AnimateStep < m_StepTimes.Length)
			{
				m_Time	+=	Time.deltaTime;
				transform.localScale	= Vector3.Lerp( m_SrcScale, m_DesScale, m_Time / m_AnimateTime );
				
				if(m_Time >= m_AnimateTime) //init for next part & decide to finish or not
				{
					m_AnimateStep++;
					// The outer check bounds steps by m_StepTimes and this one by m_StepScales, so
					// both arrays are expected to be the same length.
					if(m_AnimateStep < m_StepScales.Length)
					{
						m_Time	 = 0;
						m_AnimateTime	= m_StepTimes[m_AnimateStep];
						m_SrcScale = m_DesScale;
						m_DesScale = new Vector3(m_OrgScale.x * m_StepScales[m_AnimateStep], m_OrgScale.y * m_StepScales[m_AnimateStep], 1);
					}
					else
					{
						m_Finish	= true;
					}
				}
			}
			// WaitForSeconds(0) resumes on the next frame, so m_Time grows by one frame's
			// deltaTime per loop.
			yield return new WaitForSeconds(0);
		}
		
		Quaternion rotation = transform.localRotation;
		Vector3 angles = rotation.eulerAngles;
		angles.y = 180;
		rotation.eulerAngles = angles;
		transform.localRotation = rotation;
		
		m_Manager.AnimationEnd(gameObject);
	}
	
	public virtual  void  OnEnable ()
	{
		if(m_ResumeAnimSwitch && !m_Finish)
		{
			m_ResumeAnimSwitch = false;
			StartCoroutine( "Animate" );
		}
	}
	
	public virtual  void  OnDisable ()
	{
		// This records that the coroutine was cut off so that OnEnable resumes it; m_Time and
		// m_AnimateStep are kept as they were.
		m_ResumeAnimSwitch = true;
	}
}
