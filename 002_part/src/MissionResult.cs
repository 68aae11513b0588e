/*
 * Unity component whose button handlers log each click and swap between two result panels: the OK
 * handler shows the failed panel, the Next handler shows the clear panel.
 */
using System;
using System.Xml.Serialization;
using Mono.Data.Sqlite;

using UnityEngine;

[System.Serializable]
public class MissionResult : MonoBehaviour 
{
	public GameObject m_ClearUI;
	public GameObject m_FailedUI;
	
	public virtual void OnOkBtnClick()
	{
		SMDebug.Log("OnOkBtnClick");
		// SetActiveRecursively also switches every child object of each panel.
		m_ClearUI.SetActiveRecursively(false);
		m_FailedUI.SetActiveRecursively(true);
	}
	
	public virtual void OnNextBtnClick()
	{
		SMDebug.Log("OnNextBtnClick");
		m_ClearUI.SetActiveRecursively(true);
		m_FailedUI.SetActiveRecursively(false);
	}
	
	public virtual void OnReChellengeBtnClick()
	{
		// Only logs the click; neither panel changes.
		SMDebug.Log("OnReChellengeBtnClick");
	}
	public virtual void Main () {}
}
