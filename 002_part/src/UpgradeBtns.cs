/*
 * Reports a click to the upgrade UI with this button's index.
 */
using UnityEngine;
using System;
[Serializable]
public class UpgradeBtns : MonoBehaviour 
{
	public KLounge_UpgradeUI m_UpgradeUI;
	public int index;
	public GameObject temp;
	
	public virtual void OnClick()
	{
		m_UpgradeUI.OnUpgradeBtnClick(index);
	}
}
