/*
 * Fills the UILabel with the localized text for m_TextType on Awake. OnPasswd masks the label
 * unless it still shows that text. OnReset unmasks it only when it does.
 */
using System;
using UnityEngine;

[Serializable]
public class SetTextType : MonoBehaviour
{

	public TextType m_TextType;
	
	// Use this for initialization
	public virtual void  Awake (){
		UILabel label = (UILabel)GetComponent(typeof(UILabel));
		if(label!=null)
			label.text = ChangeLanguagePack.GetText(m_TextType);
		else
			SMDebug.Log("Cannot Get Component(UILabel)");
	}
	
	public virtual void OnReset (){
		UILabel label = (UILabel)GetComponent(typeof(UILabel));
		if(label!=null)
			if(label.text.Equals(ChangeLanguagePack.GetText(m_TextType)))
				label.password = false;
	}
	
	public virtual void OnPasswd (){
		UILabel label = (UILabel)GetComponent(typeof(UILabel));
		if(label!=null)
			if(label.text.Equals(ChangeLanguagePack.GetText(m_TextType)))
				label.password = false;
			else
				label.password = true;
				
	}
	
}
