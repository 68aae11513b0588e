/*
 * Shows and hides a titled popup by moving it instead of deactivating it. PopupOn fills the title
 * and text, then moves the popup to x and y zero. PopupOff pushes it down to y -1000.
 */
using System;

[Serializable()]
public class PopupDialog : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject m_PopupText;
	public UnityEngine.GameObject m_PopupTitle;
	private ExText m_popTxt;
	private ExText m_popTitle;
	
	public virtual  void  Start (){		
		if(m_PopupText != null) 	m_popTxt 	= m_PopupText.transform.GetComponent(typeof(ExText)) as ExText;
		if(m_PopupTitle != null) 	m_popTitle 	= m_PopupTitle.transform.GetComponent(typeof(ExText)) as ExText;
	}

	public virtual  void PopupOn ( string title , string txt  ){
		// Uses the ExText components cached in Start, so both GameObjects must have been assigned
		// and Start must have run before the first call.
		m_popTxt.SetText(txt);
		m_popTitle.SetText(title);
		UnityEngine.Vector3 pos = this.transform.position;
		pos.y = 0;
		this.transform.position = pos;
		pos = this.transform.position;
		pos.x = 0;
		this.transform.position = pos;
	}

	public virtual  void PopupOff (){
		UnityEngine.Vector3 pos = this.transform.position;
		pos.y = -1000;
		this.transform.position = pos;
	}	
	
	public virtual 	void	Main 	(	){}	
}
