using UnityEngine;

/// <summary>
/// The upgrade button of one stat on the upgrade screen: red with a cost while levels are pending
/// (active), white when idle, and "MAX" (no further upgrade) at the top level.
/// </summary>
[System.Serializable]
public class ButtonUpgrade : MonoBehaviour
{
	public GameObject m_MaxMark;
	public bool m_IsActive = false;
	public bool m_IsMax = false;

	public virtual void SetActive(bool active)
	{
		m_IsActive = active;
	}

	public virtual void SetMax(bool max)
	{
		m_IsMax = max;
		if (m_MaxMark != null)
			m_MaxMark.active = max;
	}
}
