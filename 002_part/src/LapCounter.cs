using UnityEngine;

/// <summary>
/// The HUD lap counter ("count" / "maxcount" labels): shows the lap the player is on.
/// </summary>
public class LapCounter : MonoBehaviour
{
	public UILabel m_Count;
	public int m_Lap = 1;

	public virtual void IncreseLapCount()
	{
		m_Lap++;
		if(m_Count == null)
			m_Count = transform.FindChild("count").GetComponent(typeof(UILabel)) as UILabel;
		m_Count.text = m_Lap.ToString();
	}
}
