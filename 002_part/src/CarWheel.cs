using UnityEngine;

/// <summary>
/// One wheel of CarControl (WheelFL, WheelFR, WheelRL, WheelRR): its collider and the drift slip
/// the spin gimmicks set. Tyre physics is engine work and stays plain.
/// </summary>
public class CarWheel : MonoBehaviour
{
	public float m_ForwardSlip;
	public float m_SidewaysSlip;
	public float m_SlipTime;

	public virtual WheelCollider getWheelCollider()
	{
		return GetComponent(typeof(WheelCollider)) as WheelCollider;
	}

	public virtual void setDriftSlip(float forward, float sideways, float time)
	{
		m_ForwardSlip = forward;
		m_SidewaysSlip = sideways;
		m_SlipTime = time;
	}
}
