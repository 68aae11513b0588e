/*
 * Fills one friend row with a name and phone number, and passes the click on its invite button to
 * whichever screen component the target object carries.
 */
using UnityEngine;

[System.Serializable]
public partial class FriendItem : MonoBehaviour {

	public GameObject  m_Target;
	public UIImageButton m_InviteBtn;
	public UISprite    m_InviteImage;
	public UILabel 		m_FriendName;
	public UILabel 		m_PhoneNo;
	public bool doneInvite;
	
	public void SetItem(string mName, string mPhoneNo, string done){
		m_FriendName.text = mName;
		m_PhoneNo.text = mPhoneNo;

		// Only the exact text "true" marks the row as already invited.
		if(done.Equals("true")){
			SetInviteDone();
		}
		
		// Any other language keeps the current atlas of the sprite, and MakePixelPerfect then
		// resizes the sprite to its pixel size.
		if(ChangeLanguagePack.language == Language.KOR){
			m_InviteImage.atlas = ChangeLanguagePack.m_LangKOR;
		}else if(ChangeLanguagePack.language == Language.ENG){
			m_InviteImage.atlas = ChangeLanguagePack.m_LangENG;
		}
		m_InviteImage.MakePixelPerfect();
		
	}

	public void OnBtnClick(){
		KLounge_MainUI mKLounge = (KLounge_MainUI)m_Target.GetComponent(typeof(KLounge_MainUI));
		// Both checks run, so a target carrying both screens gets two calls, and each call
		// receives this row.
		if(mKLounge != null){
			mKLounge.OnInviteClick(m_FriendName.text, m_PhoneNo.text, this);
		}

		ModeSelectMain mModeSelect = (ModeSelectMain)m_Target.GetComponent(typeof(ModeSelectMain));
		if(mModeSelect != null){
			mModeSelect.OnInviteClick(m_FriendName.text, m_PhoneNo.text, this);
		}
	}
}
