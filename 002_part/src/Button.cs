using UnityEngine;

/// <summary>
/// Press feedback of a HUD button hit by a raycast: on/off state and a scale relative to the size
/// the button had before its first press.
/// </summary>
[System.Serializable]
public class Button : MonoBehaviour
{
	public bool m_IsOn = false;
	private Vector3 m_OrgScale;
	private bool m_HasOrgScale = false;

	public virtual void ButtonOn()
	{
		m_IsOn = true;
	}

	public virtual void ButtonOff()
	{
		m_IsOn = false;
	}

	public virtual void SetButtonScale(float scale)
	{
		if (!m_HasOrgScale)
		{
			m_OrgScale = transform.localScale;
			m_HasOrgScale = true;
		}
		transform.localScale = m_OrgScale * scale;
	}
}
