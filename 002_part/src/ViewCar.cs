/*
 * Switches a full view of the current car on and off from the lounge screens. OnClick enters view
 * mode from car selection (mode 0) or tuning (mode 1), hiding that screen and showing the view UI.
 * A second click or OnBackBtnClick leaves view mode and restores the screen. Dragging rotates the
 * displayed car part. Leaving tuning reopens the saved part tab and reselects the remembered item.
 */
using UnityEngine;
using System;
[Serializable]
public class ViewCar : MonoBehaviour 
{
	
	//mode variable
	public GameObject m_MainUI;
	public GameObject m_KLoungeEntryUI;
	public GameObject m_TunningUI;
	public GameObject m_ViewCarUI;
	public GameObject m_TweenPosition;
	private int m_PartType;
	private int m_UIModeNum;
	private int m_ClickedItemIndex;
	private bool m_IsViewMode;
	
	
	public virtual void Start()
	{
		m_UIModeNum = ((KLounge_MainUI)(m_MainUI.GetComponent(typeof(KLounge_MainUI)))).m_UIModeNum;
		m_PartType = ((KLounge_TunningUI)(m_TunningUI.GetComponent(typeof(KLounge_TunningUI)))).m_PartType;
	}
	
	public virtual void Update()
	{
	}
	
	public virtual void OnClick()
	{
		m_UIModeNum = ((KLounge_MainUI)(m_MainUI.GetComponent(typeof(KLounge_MainUI)))).m_UIModeNum;
		//There are 3 modes. 0-Carselction/ 1-Tuning/ 2-Body Selection. Each screen has diffrent behavior.
		if( m_IsViewMode){
			OnBackBtnClick();
		}else{
			//affect to previous screen
			if( m_UIModeNum == 0 ){
				m_IsViewMode = true;
				NGUITools.SetActive(m_ViewCarUI, true);
				NGUITools.SetActive(m_KLoungeEntryUI, false);
				// NGUITools.SetActive deactivates the screen together with its children, and the
				// root alone is then set active again.
				m_KLoungeEntryUI.active = true;
			}else if( m_UIModeNum == 1 ){
				m_IsViewMode = true;
                m_PartType = ((KLounge_TunningUI)(m_TunningUI.GetComponent(typeof(KLounge_TunningUI)))).m_PartType;
				// The selected slot of the current part is kept so that it can be restored when
				// leaving view mode.
				m_ClickedItemIndex = ((KLounge_TunningUI)(m_TunningUI.GetComponent(typeof(KLounge_TunningUI)))).m_ItemSlotRoots[m_PartType].m_ClickedItemIndex;
				NGUITools.SetActive(m_ViewCarUI, true);
				NGUITools.SetActive(m_TunningUI, false);
				m_TunningUI.active = true;
				((KLounge_MainUI)(m_MainUI.GetComponent(typeof(KLounge_MainUI)))).StageMove(0.25f, false);
			}
		}
	}
	
	public virtual void OnDrag(Vector2 delta)
	{
		// Cancels the click for this touch, so a drag does not also switch view mode.
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
		CarParts carPart = ((KLounge_MainUI)(m_MainUI.GetComponent(typeof(KLounge_MainUI)))).m_CurParts;
		// The angle changes by half the horizontal drag, in the opposite direction; for example a
		// drag of -10 adds 5.
		carPart.setAngle(carPart.getAngle() + ( -delta.x / 2));
	}
	
	public virtual void OnBackBtnClick()
	{
		//affect to previous screen
		m_IsViewMode = false;		
		if( m_UIModeNum == 0 ){
			m_KLoungeEntryUI.SendMessage("ActiveObj");
			m_MainUI.SendMessage("UpdateCarType");//only carViewMode
			NGUITools.SetActive(m_ViewCarUI, false);
		}else if( m_UIModeNum == 1 ){
			m_TunningUI.SendMessage("ActiveObj");
			NGUITools.SetActive(m_ViewCarUI, false);
			((KLounge_MainUI)(m_MainUI.GetComponent(typeof(KLounge_MainUI)))).StageMove(0.25f, true);//only tunningUI
			
			//Set for changing item				
			KLounge_TunningUI tunningUI = ((KLounge_TunningUI)(m_TunningUI.GetComponent(typeof(KLounge_TunningUI))));
			int partType = tunningUI.m_PartType;			
			// Reopens the part tab through its button handler; types 0 to 5 are bumper, wheel,
			// muffler, spoiler, color and decal.
			if( partType == 0){
				tunningUI.OnBumperBtnClick();
			}else if( partType == 1){
				tunningUI.OnWheelBtnClick();
			}else if( partType == 2){
				tunningUI.OnMufflerBtnClick();
			}else if( partType == 3){
				tunningUI.OnSpoilerBtnClick();
			}else if( partType == 4){
				tunningUI.OnColorBtnClick();
			}else if( partType == 5){
				tunningUI.OnDecalBtnClick();
			}
				
			int itemID = 0;
			// A saved index of -1 means no item was selected, so nothing is restored.
			if(m_ClickedItemIndex > -1){			
				itemID = tunningUI.m_ItemSlotRoots[m_PartType].m_ItemSlots[m_ClickedItemIndex].GetItemID();
			}
			// The item is clicked again only when the reopened tab's selection differs from the
			// one saved when entering view mode.
			if(tunningUI.m_ItemSlotRoots[m_PartType].m_ClickedItemIndex != m_ClickedItemIndex && m_ClickedItemIndex > -1){
				tunningUI.m_ItemSlotRoots[m_PartType].OnItemClick(itemID);
			}
		}
	}
	
}
