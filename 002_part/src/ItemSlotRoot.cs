/*
 * Drives a paged shop-and-equip grid for one category of car part. LoadDB reads the user, their
 * car and owned parts, and the category's catalogue from the shared database, and SetItems builds
 * the pages of ItemSlot objects in level order. OnItemClick previews a slot and
 * ReloadRightBottomBtn shows the matching Buy, Set, Locked, Color or Decal button. EquipItem and
 * BuyItem write changes back and then rebuild the grid. The HSB helpers convert between the custom
 * colour sliders and RGB for the car preview.
 */
using UnityEngine; using System.Collections; [System.Serializable]
public class ItemSlotRoot : MonoBehaviour{

	//ui
	public GameObject m_MainUI;
	public GameObject m_TunningUI;
	public UILabel m_BarKpoint;
	public GameObject m_DragablePanel;
	public GameObject m_ColorUI;
	public GameObject m_CustomColorUI;
	public GameObject m_CustomColorBtn;
	public UISlider m_CustomHColorBar;
	public UISlider m_CustomSColorBar;
	public UISlider m_CustomBColorBar;
	public GameObject m_BuyBtn;
	public AudioClip m_BuyAudio;
	public GameObject m_SetItemBtn;
	public GameObject m_SetColorBtn;
	public GameObject m_SetDecalBtn;
	public GameObject m_LockedBtn;
	public UISprite m_BuyItemSprite;
	public UILabel m_BuyItemLabel;
	public UILabel m_LockedLabel;
	
	/// <summary>
	/// Category shown: 0 to 3 are items with ability, level and price, 4 is colours and 5 is
	/// decals, following the branches in SetItems, ReloadRightBottomBtn and EquipItem.
	/// </summary>
	public int m_PartNum = 0;
	public int m_MaxPartNum = 6;
	public CarParts m_CurParts;
	
	public GameObject m_ItemSlotTblPrefab;
	private GameObject m_CurItemSlotTbl;
	public GameObject m_ItemSlotPrefab;
	public GameObject[] m_ItemSlotTbl;
	public ItemSlot[] m_ItemSlots;
	public int m_ItemSlotMaxNum;
	/// <summary>
	/// Index into m_ItemSlots of the slot the user last clicked, or -1 when none; every method that
	/// indexes m_ItemSlots with it needs it to be 0 or more.
	/// </summary>
	public int m_ClickedItemIndex = -1;
	/// <summary>
	/// Part ID of the clicked slot, 0 when none; OnItemClick compares against it to spot a second
	/// click on the same item.
	/// </summary>
	public int m_ClickedItemID = 0;
	/// <summary>
	/// Part ID of the slot marked as equipped, 0 when none.
	/// </summary>
	public int m_SelectedItemID = 0;
	/// <summary>
	/// While this box is active and m_IsReachTargetPage is false, Update keeps stepping the panel
	/// with MovePage.
	/// </summary>
	public GameObject m_AvoidEventBox;
	public GameObject m_LeftArrowBtn;
	public GameObject m_RightArrowBtn;
	public int m_ItemSlotPerPage = 6;
	public int m_ItemSlotPerRow = 3;
	/// <summary>
	/// Set once from literals, so it does not follow changes to m_ItemSlotPerPage or
	/// m_ItemSlotPerRow made in the inspector.
	/// </summary>
	public int m_ItemSlotPerCol = (6 / 3);// 6 / 3
	
	public int m_ItemSlotCurPage;
	public int m_ItemSlotTargetPage;
	public int m_ItemSlotMaxPage;
	
	public bool m_IsReachTargetPage = true;
	public int m_ReachDirection;
	public float m_StartTime;
	public float m_MoveSpeed = 2.0f;
	bool m_IsMovePanel;
	float m_StartX;
	float m_TargetX;
	float m_AddX;
	
	/// <summary>
	/// Spacing between slot centres; SetItems uses it to place columns at -152, 0 and 152 and rows
	/// at 75 and -75.
	/// </summary>
	public float m_ItemPosOffsetX = 152.0f;
	public float m_ItemPosOffsetY = 150.0f;
	
	public SharedData m_SharedData;
	public kRacingDB m_Database;
	
	private ArrayList m_MyCarInfoTbl;
	private ArrayList m_PartsInfoTbl;
	private ArrayList m_MyInfoTbl;
	private ArrayList m_MyPartsInfoTbl;
	private Hashtable m_MyInfo;
			public string userid="";
		public int m_CurSelectedCar;
	
	string [] colAbility = "add_speed|add_handling|add_accel|add_armor".Split("|"[0]);
	/// <summary>
	/// Indexed by an item's ability value in ReloadRightBottomBtn, so ability 0 uses MESSAGE39, 1
	/// MESSAGE37, 2 MESSAGE38 and 3 MESSAGE36, each formatted with the item speed.
	/// </summary>
	UnityScript.Lang.Array strAbility = new UnityScript.Lang.Array(
		ChangeLanguagePack.GetText(TextType.MESSAGE39),
		ChangeLanguagePack.GetText(TextType.MESSAGE37),
		ChangeLanguagePack.GetText(TextType.MESSAGE38),
		ChangeLanguagePack.GetText(TextType.MESSAGE36)
	);
	
	public void Start () {
		LoadDB();
	}
	
	public void Update () {
		// Page tracking and arrows are paused while the custom colour button is shown, because
		// OnItemClick hides both arrows for that mode.
		if(m_ItemSlotMaxPage>1 && !m_CustomColorBtn.active){
			GetItemSlotCurPage();
			SetArrowBtn();
		}
	
		if(!m_IsReachTargetPage && m_AvoidEventBox.active == true){
			// The spring is turned off so it does not pull the panel back while MovePage moves it
			// by script.
			SpringPanel sp = (SpringPanel)m_DragablePanel.GetComponent(typeof(SpringPanel));
			if(sp)sp.enabled = false;
			MovePage(3);
		}
	}
	
	public void LoadDB(){
		
				GameObject shareData = GameObject.Find("/SharedData");
				m_SharedData = (SharedData)shareData.GetComponent(typeof(SharedData));
				m_Database = (kRacingDB)shareData.GetComponent(typeof(kRacingDB));
				userid = (string)m_SharedData.getData("Name");
				m_MyInfoTbl = m_Database.GetUserInfo(userid);
				// Only the first row of the user info is kept; it must exist, and later level and
				// kpoint checks read from this cached Hashtable.
				m_MyInfo = ((Hashtable)m_MyInfoTbl[0]);
				m_MyCarInfoTbl = m_Database.GetCarInfo(userid);
				m_MyPartsInfoTbl = m_Database.GetPartInfo(userid);

		// The catalogue depends on m_PartNum and m_CurSelectedCar, so SetItems assigns both before
		// calling LoadDB.
		m_PartsInfoTbl = m_Database.GetParts(m_PartNum, m_CurSelectedCar);
		m_CurParts = ((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).m_CurParts;
	}
	
	void SetItemSlotMaxNum(){
		m_ItemSlotMaxNum = m_PartsInfoTbl.Count;
	}
	
	int GetItemSlotCurPage(){
		// Works out the current page from the panel offset: a page counts only when the offset is
		// within 50 of a multiple of 500. An offset of -480 gives 480, which is page 1, while an
		// offset of -300 matches no page and leaves the old value. The callers shown read the
		// field and ignore the return value.
		float posX = -m_DragablePanel.gameObject.transform.localPosition.x;
		float offsetX = 50;
		float pagePos = 500;
		for(int i = 0; i < m_ItemSlotMaxPage; i++){
			if(pagePos  * i - offsetX < posX && posX < pagePos * i + offsetX){m_ItemSlotCurPage = i;}
		}
		return 0;
	}
	
	void SetItemSlotMaxPage(){
		// Rounds up: 7 items at 6 per page gives 2 pages, 12 gives 2, and 0 gives 0.
		if(m_ItemSlotMaxNum % m_ItemSlotPerPage != 0)m_ItemSlotMaxPage = (m_ItemSlotMaxNum / m_ItemSlotPerPage)+1;
		else m_ItemSlotMaxPage = m_ItemSlotMaxNum / m_ItemSlotPerPage;
	}
	
	void SetItemSlot(){
		// Destroys the old page objects at once so that the new ones created in SetItems do not
		// share the scene with them.
		for(int i = 0; i < m_ItemSlotTbl.Length; i++)DestroyImmediate(m_ItemSlotTbl[i]);
		m_ItemSlotTbl = new GameObject[m_ItemSlotMaxPage];
		m_ItemSlots = new ItemSlot[m_ItemSlotMaxNum];
	}
	
	public void SetColor(UISprite sprite, string colorStr){
		Color col = new Color();
		// colorStr is three space-separated floats for red, green and blue. A negative component
		// marks a slot with no fixed colour: it is drawn grey, its select-colour object is shown
		// and its sprite is hidden.
		string [] colArr = colorStr.Split(" "[0]);
		col.a = 1.0f;
		col.r = UnityScript.Lang.UnityBuiltins.parseFloat(colArr[0]);
		col.g = UnityScript.Lang.UnityBuiltins.parseFloat(colArr[1]);
		col.b = UnityScript.Lang.UnityBuiltins.parseFloat(colArr[2]);
	
		if(col.r<0 || col.g<0 || col.b<0){
			col.r = 0.5f;col.g = 0.5f;col.b = 0.5f;
				sprite.color = col;
				NGUITools.SetActive(((ItemSlot)sprite.transform.parent.gameObject.GetComponent(typeof(ItemSlot))).GetSelectColorObj(),true);
				NGUITools.SetActive(sprite.gameObject, false);
			return;
		}
		sprite.color = col;
	}
	
	public void SetItems (int partNum, int curSelectedCar) {
		m_PartNum = partNum;
		m_CurSelectedCar = curSelectedCar;
		// The order matters: LoadDB fills m_PartsInfoTbl, the count and page count come from it,
		// and SetItemSlot sizes the arrays before any slot is created.
		LoadDB();
		SetItemSlotMaxNum();
		SetItemSlotMaxPage();
		SetItemSlot();
		m_ClickedItemIndex = -1;
		m_ClickedItemID = 0;
		m_SelectedItemID = 0;
		Hashtable itemTbl = null;
		
		//SORT
		for(int i = 1; i< m_PartsInfoTbl.Count; i++){
			for(int j = 0; j< m_PartsInfoTbl.Count - 1; j++){
				itemTbl = (Hashtable)m_PartsInfoTbl[j];
				int selItemLv = System.Convert.ToInt32(itemTbl[("level")]);
				itemTbl = (Hashtable)m_PartsInfoTbl[j+1];
				int nextItemLv = System.Convert.ToInt32(itemTbl[("level")]);
				if( selItemLv > nextItemLv){
					m_PartsInfoTbl[j+1] = m_PartsInfoTbl[j];
					m_PartsInfoTbl[j] = itemTbl;
				}
			}
		}
		
		int pageNum = -1;
		for(int i = 0; i < m_ItemSlotMaxNum; i++){
			// A new page container is created every m_ItemSlotPerPage slots, so slots 0 to 5 go on
			// ItemSlotTbl0 and slot 6 starts ItemSlotTbl1.
			if(i % m_ItemSlotPerPage == 0){
				pageNum ++;
				m_ItemSlotTbl[pageNum]= NGUITools.AddChild(this.gameObject, m_ItemSlotTblPrefab);
				m_ItemSlotTbl[pageNum].name = "ItemSlotTbl" + (i/m_ItemSlotPerPage);
			}
			// Centres the columns around 0: with 3 per row, column 0, 1 and 2 give factors -2, 0
			// and 2, so x is -152, 0 or 152.
			float x = (2 * (i % m_ItemSlotPerRow) - m_ItemSlotPerRow+1)* m_ItemPosOffsetX / 2;
			// Centres the rows around 0: row 0 of a page gives factor 1, so y is 75, and row 1
			// gives -1, so y is -75.
			float y = (-2 * ((i % m_ItemSlotPerPage)/m_ItemSlotPerRow) + m_ItemSlotPerCol-1)* m_ItemPosOffsetY / 2;
			GameObject curItemSlot = NGUITools.AddChild(m_ItemSlotTbl[pageNum], m_ItemSlotPrefab);
			curItemSlot.name = "ItemSlot"+i;
			curItemSlot.transform.localPosition = new Vector3(
				x,
				y,
				curItemSlot.transform.localPosition.z
			);
			string itemName;
			string[] itemArr;
			string [] colorTagArr;
			m_ItemSlots[i] = ((ItemSlot)curItemSlot.GetComponent(typeof(ItemSlot)));
			itemTbl = (Hashtable)m_PartsInfoTbl[i];
			itemName = (string)itemTbl[("name")];
			// The name is colon-separated: field 0 is a tag (an image name, or a colour tag for
			// part 4) and field language+1 is the localized display name.
			itemArr = itemName.Split(":"[0]);
			
			m_ItemSlots[i].SetItemID(System.Convert.ToInt32(itemTbl[("partsno")]));
			m_ItemSlots[i].SetItemName(itemArr[(int)ChangeLanguagePack.language + 1]);
			m_ItemSlots[i].GetSelectColorObj().active = false;
			if(m_PartNum == 4){
				m_ItemSlots[i].SetItemTag(itemArr[0]);
				m_ItemSlots[i].SetItemImage("color_slot_pic");
				Vector3 spriteScale = m_ItemSlots[i].GetItemSprite().gameObject.transform.localScale;
				spriteScale.x = 136;
				m_ItemSlots[i].GetItemSprite().gameObject.transform.localScale = spriteScale;
				// For colours the "pathname" column holds the RGB string that SetColor parses.
				SetColor(m_ItemSlots[i].GetItemSprite(), (string)itemTbl[("pathname")]);
				colorTagArr = itemArr[0].Split(" "[0]);
				// A tag of the form "USER n" marks a user-editable colour, and n is the custom
				// colour index used by UpdateUserColor.
				if(colorTagArr[0] == "USER"){
					m_ItemSlots[i].SetCustomColor(true);
					m_ItemSlots[i].SetCustomColorIndex(UnityScript.Lang.UnityBuiltins.parseInt(colorTagArr[1]));
				}
			}
			else{
				m_ItemSlots[i].SetItemTag(itemArr[0]);
				m_ItemSlots[i].SetItemImage(itemArr[0]);
			}
			m_ItemSlots[i].SetItemLevel(System.Convert.ToInt32(itemTbl[("level")]));
			m_ItemSlots[i].SetItemKpoint(System.Convert.ToInt32(itemTbl[("kpoint")]));
			m_ItemSlots[i].SetItemAbility(System.Convert.ToInt32(itemTbl[("ability")]));
			m_ItemSlots[i].SetItemSpeed(System.Convert.ToSingle(itemTbl[("speed")]));
			if(m_PartNum==4)m_ItemSlots[i].SetDefaultFrame(false);
			else m_ItemSlots[i].SetColorFrame(false);
			
			// The slot matching the car's current default part starts both clicked and selected,
			// so the buttons and the equipped marker reflect what the car has now.
			if(((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).GetDefaultPartsID(m_PartNum) == m_ItemSlots[i].GetItemID()){
				m_ItemSlots[i].SetClicked(true);
				m_ItemSlots[i].SetSelected(true);
				m_ClickedItemIndex = i;
				m_SelectedItemID = m_ItemSlots[i].GetItemID();
				m_ClickedItemID = m_ItemSlots[i].GetItemID();
			}
			else {
				m_ItemSlots[i].SetClicked(false);
				m_ItemSlots[i].SetSelected(false);
			}
		
		}
		GetItemSlotCurPage();
		SetArrowBtn();
		ReloadRightBottomBtn();
		// Asks any component on this object that has a Reposition method to lay out the new
		// children; no error if none does.
		gameObject.SendMessage("Reposition", true, SendMessageOptions.DontRequireReceiver);
	}
	
	public void SetArrowBtn(){
		int maxpage = m_ItemSlotMaxPage;
		int curpage = m_ItemSlotCurPage;
		// With fewer than two pages both arrows are hidden; otherwise the first page hides Left
		// and the last hides Right.
		if(maxpage < 2){
			NGUITools.SetActive(m_LeftArrowBtn, false);
			NGUITools.SetActive(m_RightArrowBtn, false);
		}		
		else if(curpage == 0){
			NGUITools.SetActive(m_LeftArrowBtn, false);
			NGUITools.SetActive(m_RightArrowBtn, true);
		}
		else if(0<curpage && curpage < maxpage - 1){
			NGUITools.SetActive(m_LeftArrowBtn, true);
			NGUITools.SetActive(m_RightArrowBtn, true);
		}
		else if(curpage == maxpage - 1){
			NGUITools.SetActive(m_LeftArrowBtn, true);
			NGUITools.SetActive(m_RightArrowBtn, false);
		}
	}
	
	public void OnItemClick(int pid){
		// Clears every click mark and finds the slot whose ID equals pid; if no slot matches,
		// m_ClickedItemIndex keeps its earlier value.
		for(int i =0; i < m_ItemSlotMaxNum; i++){
			m_ItemSlots[i].SetClicked(false);
			if(m_ItemSlots[i].itemID == pid)
				m_ClickedItemIndex = i;
		}
		// Called before the branches so the buttons follow the new index, even though the second
		// branch then clears it and reloads again.
		ReloadRightBottomBtn();
		
		// A custom colour slot opens the HSB editor: the sliders are loaded from the stored
		// colour, the arrows and preset colour UI are hidden, and the method returns without the
		// usual buttons.
		if(m_ItemSlots[m_ClickedItemIndex].isCustomColor){
			Color curColor = GetDBColor(m_ItemSlots[m_ClickedItemIndex].GetItemID());
			SetHSBBarValue(curColor);
			m_ItemSlots[m_ClickedItemIndex].SetClicked(true);
			((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).SwitchPart(m_ItemSlots[m_ClickedItemIndex].GetItemID(), m_PartNum);
			m_ClickedItemID = pid;
			NGUITools.SetActive(m_CustomColorUI, true);
			NGUITools.SetActive(m_CustomColorBtn, true);
			NGUITools.SetActive(m_ColorUI, false);
			NGUITools.SetActive(m_SetColorBtn, false);
			NGUITools.SetActive(m_LeftArrowBtn, false);
			NGUITools.SetActive(m_RightArrowBtn, false);
			m_TunningUI.SendMessage("SetNonePartLabel");
			return;
		}
		else if(pid ==m_ClickedItemID && m_PartNum < 4){   //SELECT none_parts
			m_ItemSlots[m_ClickedItemIndex].SetClicked(false);
			((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).SwitchPart(m_ItemSlots[m_ClickedItemIndex].GetItemID(), m_PartNum);
			m_ClickedItemIndex = -1;
			m_ClickedItemID = 0;
			ReloadRightBottomBtn();
			SetParts(pid, false);
		}
		else{
			// Any other click just marks the slot and previews it on the car through SwitchPart.
			m_ItemSlots[m_ClickedItemIndex].SetClicked(true);
			((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).SwitchPart(m_ItemSlots[m_ClickedItemIndex].GetItemID(), m_PartNum);
			m_ClickedItemID = pid;	
		}
	}
	
	public void ReloadRightBottomBtn(){
		NGUITools.SetActive(m_BuyBtn, false);
		NGUITools.SetActive(m_SetItemBtn, false);
		NGUITools.SetActive(m_LockedBtn, false);
		NGUITools.SetActive(m_SetColorBtn, false);
		NGUITools.SetActive(m_SetDecalBtn, false);
		m_TunningUI.SendMessage("SetDefaultPartLabel");
		// The buttons stay hidden and only the default label shows when nothing is clicked.
		if(m_ClickedItemIndex < 0) return;
		switch(m_PartNum){
			case 0: case 1: case 2: case 3:
				int ability = m_ItemSlots[m_ClickedItemIndex].GetItemAbility();
				m_TunningUI.SendMessage("SetPartLabel2", string.Format(strAbility[ability].ToString(), m_ItemSlots[m_ClickedItemIndex].GetItemSpeed()));
				int level = System.Convert.ToInt32(m_MyInfo[("level")]);
				// Items above the user's level are locked; otherwise owned items offer Set and
				// unowned ones offer Buy showing their kpoint price.
				if(m_ItemSlots[m_ClickedItemIndex].GetItemLevel() > level){
					int lv = m_ItemSlots[m_ClickedItemIndex].GetItemLevel();
					m_LockedLabel.text = string.Format(ChangeLanguagePack.GetText(TextType.MESSAGE56), lv, ChangeLanguagePack.GetLevelString(lv));
					NGUITools.SetActive(m_LockedBtn, true);
				}
				else if(IsBoughtPart(m_ItemSlots[m_ClickedItemIndex].GetItemID())){
					NGUITools.SetActive(m_SetItemBtn, true);
				}
				else{
					m_BuyItemSprite.spriteName = m_ItemSlots[m_ClickedItemIndex].itemSprite.spriteName;
					m_BuyItemLabel.text = string.Format("{0}",m_ItemSlots[m_ClickedItemIndex].GetItemKpoint());
					NGUITools.SetActive(m_BuyBtn, true);
				}
			break;
			case 4:
				NGUITools.SetActive(m_SetColorBtn,true);
				break;
			case 5:
				NGUITools.SetActive(m_SetDecalBtn,true);
				break;
		}
		
		
	}
	
	public void ClearPartKeys(int pid){
		m_CurParts.ClearPartKeys(pid);
	}
	
	public void SetParts(int pid, bool active){
		m_CurParts.SetParts(m_CurSelectedCar, pid, active);
	}
	
	public void SavePrevParts(int pid){
		m_CurParts.SavePrevParts(m_CurSelectedCar, pid);
	}
	
	public bool IsBoughtPart(int pid){
		// Linear scan of the owned-parts list as it was read by the last LoadDB.
		for(int i = 0; i < m_MyPartsInfoTbl.Count; i++){
			Hashtable curPartInfo = ((Hashtable)m_MyPartsInfoTbl[i]);
			if(pid == System.Convert.ToInt32(curPartInfo[("partsno")])){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The panel moves by stepX and its clip range moves by -stepX, so the visible window stays fixed
	/// while the content slides. A positive m_ReachDirection moves toward higher pages.
	/// </summary>
	public void MovePage(float moveSpeed){
		UIDraggablePanel draggablePanel = (UIDraggablePanel)m_DragablePanel.GetComponent(typeof(UIDraggablePanel));
		float stepX = -m_ReachDirection*moveSpeed*10;
		float newX = m_DragablePanel.transform.localPosition.x + stepX;
		m_DragablePanel.transform.localPosition = new Vector3	(
			newX,
			m_DragablePanel.transform.localPosition.y,
			m_DragablePanel.transform.localPosition.z
		);
		
		UIPanel panel = (UIPanel)m_DragablePanel.GetComponent(typeof(UIPanel));
		Vector4 clipRange = panel.clipRange;
		clipRange.x = clipRange.x - stepX;
		panel.clipRange = clipRange;
		
		// Snaps at the target: moving forward, once x passes -500 times the target page it is
		// clamped there and the clip centre is set to 270 plus 500 times the page. For page 1 that
		// gives x -500 and clip 770, then the move ends and the event box is hidden.
		if(m_ReachDirection > 0) {
			if(m_DragablePanel.transform.localPosition.x < -m_ItemSlotTargetPage * 500){
				float targetXx = -m_ItemSlotTargetPage * 500;
				m_DragablePanel.transform.localPosition = new Vector3	(
					targetXx,
					m_DragablePanel.transform.localPosition.y,
					m_DragablePanel.transform.localPosition.z
				);
				float rangeTargetXx = 270+m_ItemSlotTargetPage * 500;
				clipRange = panel.clipRange;
				clipRange.x = rangeTargetXx;
				panel.clipRange = clipRange;
				m_IsReachTargetPage = true;
				m_AvoidEventBox.active = false;
			}
		}
		else if(m_DragablePanel.transform.localPosition.x > -m_ItemSlotTargetPage * 500){
			float targetXx = -m_ItemSlotTargetPage * 500;
			m_DragablePanel.transform.localPosition = new Vector3	(
				targetXx,
				m_DragablePanel.transform.localPosition.y,
				m_DragablePanel.transform.localPosition.z
			);
			float rangeTargetXx = 270+m_ItemSlotTargetPage * 500;
			clipRange = panel.clipRange;
			clipRange.x = rangeTargetXx;
			panel.clipRange = clipRange;
			m_IsReachTargetPage = true;
			m_AvoidEventBox.active = false;
		}
	}
	
	public void EquipItem(bool equip){
		// Needs a clicked slot; m_ClickedItemIndex must be 0 or more on entry.
		int itemPid= m_ItemSlots[m_ClickedItemIndex].GetItemID();
		string itemSpeed= m_ItemSlots[m_ClickedItemIndex].GetItemSpeed().ToString();
		int ability = m_ItemSlots[m_ClickedItemIndex].GetItemAbility();
		
		if(equip){
			// Equipping the already equipped item does nothing, unless it is a custom colour,
			// whose stored colour may have changed.
			if(m_SelectedItemID == itemPid){
				if(!m_ItemSlots[m_ClickedItemIndex].isCustomColor){
					return;
				}
			}
		
			for (int i =0; i < m_ItemSlotMaxNum; i++){
				m_ItemSlots[i].SetSelected(!equip);
			}
			m_ItemSlots[m_ClickedItemIndex].SetSelected(equip);
			m_SelectedItemID = itemPid;
		}
		else{
			// Unequipping the equipped item clears click and selection; unequipping only a clicked
			// item clears the click, and then the method returns unless the category is decals.
			if(m_SelectedItemID == itemPid){
				m_ItemSlots[m_ClickedItemIndex].SetClicked(equip);
				m_ItemSlots[m_ClickedItemIndex].SetSelected(equip);
				SetParts(itemPid, equip);
				m_TunningUI.SendMessage("SetDefaultPartLabel");
				m_ClickedItemIndex = -1;
				m_ClickedItemID = 0;
				m_SelectedItemID = 0;
				
				NGUITools.SetActive(m_BuyBtn, equip);
			}			
			else{
				m_ItemSlots[m_ClickedItemIndex].SetClicked(equip);
				SetParts(itemPid, equip);
				m_TunningUI.SendMessage("SetDefaultPartLabel");
				m_ClickedItemIndex = -1;
				m_ClickedItemID = 0;
				NGUITools.SetActive(m_BuyBtn, equip);
				ReloadRightBottomBtn();
				if(m_PartNum !=5)return;
			}
		}
		
		string colorStr =null;
		string decalStr = null;
		// For decals, after an unequip m_ClickedItemIndex is already -1, so SetCarDecal stores -1.
		// For colours, the custom colour is written before the preset tag.
		switch(m_PartNum){
			case 4: 
				if(!equip) break;
				if(m_ItemSlots[m_ClickedItemIndex].isCustomColor){
			 		SetCarCustomColor();
			 	}
				SetCarColor();
				SetParts(m_SelectedItemID, equip);
				break;
			case 5:
				SetCarDecal();
				break;
		}
		// After the database update the main UI reloads the car and its default parts, and
		// SetItems rebuilds the grid from them, so the final button refresh follows the part that
		// is default after the change.
		m_Database.UpdateCarInfo(itemPid, userid, m_CurSelectedCar, equip);
		((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).ReloadMyCarInfo();
		((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).SetDefaultParts();
		SetItems(m_PartNum, m_CurSelectedCar);
		ReloadRightBottomBtn();
	}
	
	public void BuyItem(){
		GameObject popupBox = ((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).m_PopupBox;
		int itemPid= m_ItemSlots[m_ClickedItemIndex].GetItemID();
		string itemName= m_ItemSlots[m_ClickedItemIndex].GetItemName();
		string itemSpeed= m_ItemSlots[m_ClickedItemIndex].GetItemSpeed().ToString();
		int ability = m_ItemSlots[m_ClickedItemIndex].GetItemAbility();
		
		int curLevel = System.Convert.ToInt32(m_MyInfo[("level")]);
		int itemLevel = m_ItemSlots[m_ClickedItemIndex].GetItemLevel();
		
		int ownKpoint = System.Convert.ToInt32(m_MyInfo[("kpoint")]);
		int itemKpoint = m_ItemSlots[m_ClickedItemIndex].GetItemKpoint();
		// Only the kpoint balance is checked here; the level rule lives in ReloadRightBottomBtn,
		// which shows Locked in place of Buy.
		if(ownKpoint < itemKpoint){
			((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).PopupBox(popupBox, ChangeLanguagePack.GetText(TextType.MESSAGE21));
			return;
		}
		else{
			//Update Kpoint
			SMUtil.PlayOneTime(m_MainUI, m_BuyAudio);
			// Deducts the price and keeps the database, the cached m_MyInfo and the top bar label
			// in step: 1000 kpoints minus a 300 price stores and shows 700.
			int remainKpoint = ownKpoint - itemKpoint;
			m_Database.UpdateKPoint(userid, remainKpoint);
			m_MyInfo[("kpoint")] = remainKpoint;
			string newKpoint = string.Format("{0}", remainKpoint);
			m_BarKpoint.text = newKpoint;
			//Add New Parts Info and Update CarInfo
			m_Database.UpdateCarInfo(itemPid, userid, m_CurSelectedCar, true);
			m_Database.AddToPart(userid, itemPid, m_PartNum, SMUtil.getField(itemName, ":", 0));
			((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).PopupBox(popupBox, string.Format("[FFB922]{0}[-]\n{1}" , itemName , ChangeLanguagePack.GetText(TextType.MESSAGE114)));
			// Records the purchase as "id:category:tag" in the main UI list and flags that parts
			// changed.
			string buyString = string.Format("{0}:{1}:{2}", itemPid, m_PartNum, SMUtil.getField(itemName, ":", 0));
			((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).m_BuyPartsArray.Add(buyString);
			((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).m_ChangedPartsInfo = true;
			// Equips the new item at once; m_MyPartsInfoTbl is reloaded by the SetItems calls in
			// EquipItem and here.
			EquipItem(true);
			SetItems(m_PartNum, m_CurSelectedCar);
		}
	}
	
	public void SetCarDefaultColor(){
		// Clicks slot 0, which after the level sort is the lowest-level colour.
		OnItemClick(m_ItemSlots[0].GetItemID());
	}
	
	public void SetCarColor(){
		m_Database.UpdateCarColor(userid.ToString(), m_CurSelectedCar, m_ItemSlots[m_ClickedItemIndex].GetItemTag());
	}
	
	public void SetCarCustomColor(){
		// The sliders run from 0 to 1 and are scaled to hue 0 to 360 and saturation and brightness
		// 0 to 100, the ranges ConvertHSBRGB expects.
		Color colorVal = ConvertHSBRGB((
			m_CustomHColorBar.sliderValue*360)
			, (m_CustomSColorBar.sliderValue)*100
			, (m_CustomBColorBar.sliderValue)*100);
		m_ItemSlots[m_ClickedItemIndex].GetItemSprite().color = colorVal;
		// Stores the colour under the slot's custom index, then closes the editor and flags the
		// colour as changed for the main UI.
		m_Database.UpdateUserColor(m_CurSelectedCar, m_ItemSlots[m_ClickedItemIndex].GetCustomColorIndex(), colorVal);
		((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).m_CurParts.ClearPartKeys(m_ItemSlots[m_ClickedItemIndex].GetItemID());
		NGUITools.SetActive(m_ColorUI, true);
		NGUITools.SetActive(m_CustomColorUI, false);
		NGUITools.SetActive(m_CustomColorBtn, false);
		((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).m_ChangedColorInfo = true;
	}
	
	public void SetCarDefaultDecal(){
		m_ClickedItemIndex = -1;
		m_ClickedItemID = 0;
		m_SelectedItemID = 0;
		((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).ReloadMyCarInfo();
		((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).SetDefaultParts();
		SetItems(m_PartNum, m_CurSelectedCar);
	}
	
	public void SetCarDecal(){
		// Stores the clicked slot's position in the sorted list, not its part ID.
		m_Database.UpdateCarDecal(userid.ToString(), m_CurSelectedCar.ToString(), m_ClickedItemIndex);
	}
	
	public void SetHSBBarValue(Color color){
		string hsb = ConvertRGBHSB(color.r, color.g, color.b);
		string [] hsbArr = hsb.Split(":"[0]);
		float hValue = UnityScript.Lang.UnityBuiltins.parseFloat(hsbArr[0]);
		float sValue = UnityScript.Lang.UnityBuiltins.parseFloat(hsbArr[1]);
		float bValue = UnityScript.Lang.UnityBuiltins.parseFloat(hsbArr[2]);
		// Reverses the scaling in SetCarCustomColor: hue 90, saturation 50 and brightness 80 give
		// slider values 0.25, 0.5 and 0.8.
		m_CustomHColorBar.sliderValue = (hValue / 360);
		m_CustomSColorBar.sliderValue = (sValue / 100);
		m_CustomBColorBar.sliderValue = (bValue / 100);
	}
	
	public void SetHSBBar(float h, float s, float b){
		Color color = ConvertHSBRGB(h, s, b);
		GameObject CarBody = GameObject.FindWithTag("CarBody");
		// Live preview only: tints the materials whose names contain "Body" on the first object
		// tagged CarBody, then the "Pa_" materials on tagged children of the parts' parent,
		// starting at list index 1. Nothing is saved.
		for(int i = 0; i< CarBody.renderer.materials.Length; i++){
			if(CarBody.renderer.materials[i].name.Contains("Body")){
				CarBody.renderer.materials[i].SetColor("_Color", color);
			}
		}
		ArrayList  bodyList = SMUtil.findChildArrayWithTag("CarBody" ,((KLounge_MainUI)m_MainUI.GetComponent(typeof(KLounge_MainUI))).m_CurParts.transform.parent.gameObject) ;
		for(int j = 1; j< bodyList.Count; j++){
			CarBody = bodyList[j] as GameObject;
			for(int i = 0; i< CarBody.renderer.materials.Length; i++){
				if(CarBody.renderer.materials[i].name.Contains("Pa_")){
					CarBody.renderer.materials[i].SetColor("_Color", color);
				}
			}
		}
	}
	
	public void SetDefaultCustomColor(){
		// Restores both the sliders and the car preview to the colour stored in the database.
		Color color = GetDBColor(m_ItemSlots[m_ClickedItemIndex].GetItemID());
		string hsb = ConvertRGBHSB(color.r, color.g, color.b);
		string [] hsbArr = hsb.Split(":"[0]);
		SetHSBBarValue(color);
		SetHSBBar(UnityScript.Lang.UnityBuiltins.parseFloat(hsbArr[0]), UnityScript.Lang.UnityBuiltins.parseFloat(hsbArr[1]), UnityScript.Lang.UnityBuiltins.parseFloat(hsbArr[2]));
	}
	
	public Color GetDBColor(int pid){
		string decalStr = m_Database.GetDecalStr(pid);
		// The stored string is three space-separated floats for red, green and blue; alpha is
		// always set to 1.
		string [] colorArr = decalStr.Split(" "[0]);
		Color color = new Color();
		color.a = 1.0f;
		color.r = UnityScript.Lang.UnityBuiltins.parseFloat(colorArr[0]);
		color.g = UnityScript.Lang.UnityBuiltins.parseFloat(colorArr[1]);
		color.b = UnityScript.Lang.UnityBuiltins.parseFloat(colorArr[2]);
		return color;
	}
	
	public Color ConvertHSBRGB(float h, float s, float b){
		Color rgb = new Color();
		rgb.a = 1.0f;
		float f;
		// Hue in degrees picks a pure colour by 60-degree sector, saturation blends it toward
		// white, and brightness scales it. For h 90, s 50 and b 80: f is 0.5 and the pure colour
		// is 0.5, 1, 0; at 50% saturation it becomes 0.75, 1, 0.5; at 80% brightness it ends as
		// 0.6, 0.8, 0.4.
		f = (h % 60)/60.0f;
		if(h >= 0 && h <= 60 || h >=300 && h <=360 )rgb.r = 1;
		else if(h > 60 && h < 120) rgb.r = 1-f;
		else if(h > 240 && h < 300)rgb.r = f;
		else rgb.r = 0;
		if(h >= 60 && h <= 180) rgb.g = 1;
		else if(h > 180 && h < 240) rgb.g = 1-f;
		else if(h > 0 && h < 60) rgb.g = f;
		else rgb.g = 0;
		if(h >= 180 && h <= 300) rgb.b= 1;
		else if(h > 300 && h < 360) rgb.b = 1-f;
		else if(h > 120 && h < 180) rgb.b = f;
		else rgb.b = 0;
		rgb.r = rgb.r + (1 - rgb.r) * (100 - s) / 100.0f;
		rgb.g = rgb.g + (1 - rgb.g) * (100 - s) / 100.0f;
		rgb.b = rgb.b + (1 - rgb.b) * (100 - s) / 100.0f;
		rgb.r = rgb.r * b / 100.0f;
		rgb.g = rgb.g * b / 100.0f;
		rgb.b = rgb.b * b / 100.0f;
		return rgb;
	}
	
	public string ConvertRGBHSB(float r, float g, float b){
		float h;
		float s;
		float dB;
		string str;
		// Returns "h:s:b" text for SetHSBBarValue to split. A negative component, as SetColor uses
		// for an unset colour, gives the middle values 180:50:50.
		if(r < 0 || g < 0 || b < 0){
			h=180 ; s = 50; dB = 50;
			SMDebug.Log("Select Color!!");
			str = string.Format("{0}:{1}:{2}", h, s, dB);
		}
		else{
			float max = Mathf.Max(r, g, b);
			if(max>0){
				float min = Mathf.Min(r, g, b);
				float del_Max = max - min;
				// For greys max equals min, so the divisor is set to 1 to avoid dividing by zero;
				// the hue then comes out as 0.
				if(del_Max == 0)del_Max = 1;
				h = 0;
				// For r 0.6, g 0.8 and b 0.4, green is the maximum, so h is 60 × (0.4 - 0.6) / 0.4
				// + 120 = 90, s is 50 and b is 80, the inverse of the ConvertHSBRGB example.
				if(max == r && g >= b)h = 60 * (g - b) / del_Max;
				else if(max == r && g < b)h = 60 * (g - b) / del_Max + 360; 
				else if(max == g)h = 60 * (b - r) / del_Max + 120;
				else if(max == b ) h = 60 * (r - g) / del_Max + 240;
				if(max != 0)s = (1 - (min / max)) * 100;
				else s = 0;
				dB = (max * 100);
				str = string.Format("{0}:{1}:{2}", h, s, dB);
			}
			else{
				// Pure black has no hue or saturation, so all three values are 0.
				h=0 ; s = 0; dB = 0;
				str = string.Format("{0}:{1}:{2}", h, s, dB);
			}
		}
		return str;
	}
}
