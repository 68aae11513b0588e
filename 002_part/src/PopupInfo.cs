/*
 * Shows one localized message picked by TextType and destroys its whole GameObject when OK is
 * clicked.
 */
using System;
using Boo.Lang;

[Serializable()]
public class PopupInfo : UnityEngine.MonoBehaviour
{
	public UILabel m_Content;
	
	public virtual  void  SetContent ( TextType textType  ){
		if(m_Content != null)	m_Content.text = ChangeLanguagePack.GetText(textType);
	}
	
	public virtual  void  OnOKBtnClick (){
		UnityEngine.Object.Destroy(this.gameObject);
	}
	
	public virtual 	void	Main 	(	){}		
}
