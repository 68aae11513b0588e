/*
 * Maps between a bar's world x span and a value from 0 to 1, moving m_Arrow to match; both
 * directions measure from m_StartPosX, which SetStartPos sets.
 */
using System;
using UnityEngine;

[Serializable]
public class ColorPickupBar : MonoBehaviour
{
	public	GameObject m_Arrow;
	public	float m_ColorVal;
	public	float m_StartPosX;

	public virtual void SetStartPos()
	{
		// Center x minus half the world x-scale.
		m_StartPosX = this.transform.position.x-(this.transform.lossyScale.x)*0.5f;
	}
		
	/// <summary>
	/// Clamps the value: with start 0 and scale 4, x=1 gives 0.25, x=-1 gives 0, and x=5 gives 1
	/// with the arrow held at 4.
	/// </summary>
	public virtual void SetColorPos(float posX)
	{
		float dist = posX - m_StartPosX;
	
		if(dist <= 0)
		{
			m_Arrow.transform.position = new Vector3(m_StartPosX, m_Arrow.transform.position.y, m_Arrow.transform.position.z);
			m_ColorVal = 0;
		}
		else if(dist > (this.transform.lossyScale.x))
		{
			m_Arrow.transform.position = new Vector3(m_StartPosX+(this.transform.lossyScale.x), m_Arrow.transform.position.y, m_Arrow.transform.position.z);
			m_ColorVal = 1.0f;
		}
		else
		{
			m_Arrow.transform.position = new Vector3(posX, m_Arrow.transform.position.y, m_Arrow.transform.position.z);
			m_ColorVal = dist/(this.transform.lossyScale.x);
		}
	}
	
	/// <summary>
	/// The inverse mapping, without clamping.
	/// </summary>
	public virtual void SetColorHVS(float val)
	{
		m_ColorVal = val;
		
		float posX = m_StartPosX+(this.transform.lossyScale.x)*m_ColorVal;
		m_Arrow.transform.position = new Vector3(posX, m_Arrow.transform.position.y, m_Arrow.transform.position.z);
	}
	
	public virtual void Main () {
	
	}
}
