using UnityEngine;

/// <summary>
/// The drift gauge: fills while the drift button is held and the player's car drifts.
/// </summary>
public class BoosterGauge : MonoBehaviour
{
	public CarControl m_CarControl;
	public float m_Gauge;				// 0 to 1
	public float m_FillPerSecond = 0.5f;
	public bool m_Touch;

	public virtual void TouchDown()
	{
		m_Touch = true;
	}

	public virtual void TouchUp()
	{
		m_Touch = false;
	}

	public virtual void Update()
	{
		if(m_Touch && m_CarControl != null && m_CarControl.driftMode)
			m_Gauge = Mathf.Min(1, m_Gauge + Time.deltaTime * m_FillPerSecond);
	}
}
