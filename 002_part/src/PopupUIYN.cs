/*
 * A yes/no popup that forwards each choice to m_Target by method name. m_Yes and m_No hold those
 * names, and a missing receiver is tolerated.
 */
using System;

[Serializable()]
public class PopupUIYN : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject m_UI;
	public UILabel m_Label1;
	public UILabel m_Label2;
	public string  m_No = "OnCancelBtnClick";
	public string  m_Yes = "OnOKBtnClick";
	public UnityEngine.GameObject m_Target;
	
	
	public virtual  void  OnOKBtnClick (){
		if(m_Target)	m_Target.SendMessage( m_Yes, UnityEngine.SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual  void  OnCancelBtnClick (){
		if(m_Target)	m_Target.SendMessage( m_No, UnityEngine.SendMessageOptions.DontRequireReceiver);
		// Only cancel destroys m_UI here. OK leaves it in place.
		UnityEngine.Object.Destroy(m_UI);
	}

	public virtual 	void	Main 	(	){}
}
