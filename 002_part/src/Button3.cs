using System.Collections;
using UnityEngine;

/// <summary>
/// One entry of a HUD tuning list: carries its parts row (partsno, partstype, ...), whether it is
/// chosen on the car now (active) and whether it is the part stored for the car (default).
/// </summary>
[System.Serializable]
public class Button3 : MonoBehaviour
{
	public GameObject m_ActiveMark;
	public GameObject m_DefaultMark;
	private Hashtable m_ItemData = new Hashtable();
	private bool m_IsActive = false;
	private bool m_IsDefault = false;

	public virtual void SetItemData(Hashtable data)
	{
		m_ItemData = data;
	}

	public virtual Hashtable GetItemData()
	{
		return m_ItemData;
	}

	public virtual int GetItemID()
	{
		return System.Convert.ToInt32(m_ItemData["partsno"]);
	}

	public virtual void SetActive(bool active)
	{
		m_IsActive = active;
		if (m_ActiveMark != null)
			m_ActiveMark.active = active;
	}

	public virtual bool IsActive()
	{
		return m_IsActive;
	}

	public virtual void SetDefault(bool isDefault)
	{
		m_IsDefault = isDefault;
		if (m_DefaultMark != null)
			m_DefaultMark.active = isDefault;
	}

	public virtual bool IsDefault()
	{
		return m_IsDefault;
	}
}
