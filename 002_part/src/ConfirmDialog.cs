/*
 * A two-button confirmation: OK sends m_Message and Cancel sends "cancel" to the object named
 * "Main" via SendMessage, and any click closes the dialog.
 */
using System;
using UnityEngine;

[Serializable]
public class ConfirmDialog : MonoBehaviour
{
	public GameObject m_OKBtn;			// Btn - sendMessage
	public GameObject m_CancelBtn;
	public GameObject m_GameMain;		// Target object for OK
	public Camera m_GUICamera;
	public string m_Message;			// Message for OK
	public GameObject m_OldSelectedBtn;
	public AudioClip m_ButtonClickSound;

	// Use this for initialization
	public virtual void  Awake ()
	{
		m_GameMain = GameObject.Find("Main");
		if(m_GameMain == null)
			SMDebug.Log("Cannot Find (Main)");
	}

	public virtual void OnBtnClick(GameObject btn)
	{
		if(btn == m_OKBtn)
		{
			m_GameMain.SendMessage(m_Message);
		}
		else if(btn == m_CancelBtn)
		{
			m_GameMain.SendMessage("cancel");
		}
		
		// Runs for every click, including buttons that are neither OK nor Cancel.
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Sets the method name that OK sends.
	/// </summary>
	public virtual void setMessage(String msg)
	{
		m_Message = msg;
	}

	public virtual void Main () 
	{
	}
}
