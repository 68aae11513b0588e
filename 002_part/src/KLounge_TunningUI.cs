/*
 * Runs a car-parts tuning screen. Six category buttons pick the part type, turn the shown car and
 * refresh the main UI. m_PartType indexes m_ItemSlotRoots, so the buy, equip, colour, arrow and
 * slider handlers all forward to the panel for the current category. Start calls Init, which sizes
 * the text arrays and then runs LoadDB. LoadDB needs a root object named SharedData that carries
 * SharedData and kRacingDB components. The back button either restores the custom-colour panel's
 * selection or hands control back to the main UI.
 */
using System;
using UnityEngine;

[Serializable]
public class KLounge_TunningUI : MonoBehaviour
{
	public GameObject m_MainUI;

	public KLounge_MainUI m_MainUIScript;

	public GameObject m_AvoidEventBox;

	public GameObject m_LeftArrowBtn;

	public GameObject m_RightArrowBtn;

	public GameObject m_BumperBtn;

	public GameObject m_WheelBtn;

	public GameObject m_MufflerBtn;

	public GameObject m_SpoilerBtn;

	public GameObject m_ColorBtn;

	public GameObject m_DecalBtn;

	public GameObject m_TweenPosition;

	public SharedData m_SharedData;

	public kRacingDB m_Database;

	private System.Collections.ArrayList m_MyCarInfoTbl;

	/// <summary>
	/// Filled by LoadDB from the database for the current part type and selected car.
	/// </summary>
	private System.Collections.ArrayList m_PartsTbl;

	public int m_CurSelectedCar;

	/// <summary>
	/// Index 0 to 5, set by the bumper, wheel, muffler, spoiler, color and decal handlers in that
	/// order. It indexes m_ItemSlotRoots and offsets the TextType entries used for labels.
	/// </summary>
	public int m_PartType;

	/// <summary>
	/// The constructor defaults this to 6. A value serialized in the inspector replaces that
	/// default before Start. Init uses it to size the four text arrays.
	/// </summary>
	public int m_MaxPartNum;

	public GameObject[] m_TopMenuBtns;

	public ItemSlotRoot[] m_ItemSlotRoots;

	public UILabel[] m_PartsLabel;

	private string[] m_PartsText0;

	private string[] m_PartsText1;

	private string[] m_PartsText2;

	private string[] m_PartsText3;

	public KLounge_TunningUI()
	{
		m_MaxPartNum = 6;
	}

	public virtual void Start()
	{
		Init();
	}

	public virtual void Update()
	{
	}

	public virtual void Init()
	{
		// The four arrays start with every element null.
		m_PartsText0 = new string[m_MaxPartNum];
		m_PartsText1 = new string[m_MaxPartNum];
		m_PartsText2 = new string[m_MaxPartNum];
		m_PartsText3 = new string[m_MaxPartNum];
		LoadDB();
	}

	public virtual void LoadDB()
	{
		// The leading slash limits the search to root objects. If no such object exists, Find
		// returns null and the GetComponent call after it throws.
		GameObject sharedDataObj = GameObject.Find("/SharedData");
		m_SharedData = (SharedData)sharedDataObj.GetComponent(typeof(SharedData));
		m_Database = (kRacingDB)sharedDataObj.GetComponent(typeof(kRacingDB));
		// Reads the car from the main UI script, so m_MainUIScript must be assigned before Start
		// runs.
		m_CurSelectedCar = m_MainUIScript.m_CurSelectedCar;
		m_PartsTbl = m_Database.GetParts(m_PartType, m_CurSelectedCar);
		SMDebug.Log("m_PartsTbl.Count : " + m_PartsTbl.Count.GetType());
	}

	public virtual void SetPartType(int partType)
	{
		m_PartType = partType;
	}

	public virtual void OnBumperBtnClick()
	{
		// The handlers below share one order. SetParts runs while m_PartType still names the
		// category being left, so it applies that panel's clicked item. Only after that do they
		// switch type and fill the new panel. This handler alone also re-reads m_CurSelectedCar
		// from the main UI.
		m_BumperBtn.SendMessage("ActiveObj");
		m_CurSelectedCar = m_MainUIScript.m_CurSelectedCar;
		// Each category passes its own turn angle: 250 here, then 330, 30, 100, 340 and 180.
		m_MainUIScript.m_CurParts.rotateAnim(250f);
		m_MainUIScript.m_CurParts.SetParts(m_CurSelectedCar, m_ItemSlotRoots[m_PartType].m_ClickedItemID, false);
		SetPartType(0);
		m_MainUIScript.ReloadMyCarInfo();
		m_MainUIScript.SetDefaultParts();
		m_ItemSlotRoots[m_PartType].SetItems(m_PartType, m_CurSelectedCar);
	}

	public virtual void OnWheelBtnClick()
	{
		m_WheelBtn.SendMessage("ActiveObj");
		m_MainUIScript.m_CurParts.rotateAnim(330f);
		m_MainUIScript.m_CurParts.SetParts(m_CurSelectedCar, m_ItemSlotRoots[m_PartType].m_ClickedItemID, false);
		SetPartType(1);
		// Here the new panel is filled before ReloadMyCarInfo and SetDefaultParts run; the other
		// category handlers fill it after them.
		m_ItemSlotRoots[m_PartType].SetItems(m_PartType, m_CurSelectedCar);
		m_MainUIScript.ReloadMyCarInfo();
		m_MainUIScript.SetDefaultParts();
	}

	public virtual void OnMufflerBtnClick()
	{
		m_MufflerBtn.SendMessage("ActiveObj");
		m_MainUIScript.m_CurParts.rotateAnim(30f);
		m_MainUIScript.m_CurParts.SetParts(m_CurSelectedCar, m_ItemSlotRoots[m_PartType].m_ClickedItemID, false);
		SetPartType(2);
		m_MainUIScript.ReloadMyCarInfo();
		m_MainUIScript.SetDefaultParts();
		m_ItemSlotRoots[m_PartType].SetItems(m_PartType, m_CurSelectedCar);
	}

	public virtual void OnSpoilerBtnClick()
	{
		m_SpoilerBtn.SendMessage("ActiveObj");
		m_MainUIScript.m_CurParts.rotateAnim(100f);
		m_MainUIScript.m_CurParts.SetParts(m_CurSelectedCar, m_ItemSlotRoots[m_PartType].m_ClickedItemID, false);
		SetPartType(3);
		m_MainUIScript.ReloadMyCarInfo();
		m_MainUIScript.SetDefaultParts();
		m_ItemSlotRoots[m_PartType].SetItems(m_PartType, m_CurSelectedCar);
	}

	public virtual void OnColorBtnClick()
	{
		m_ColorBtn.SendMessage("ActiveObj");
		m_MainUIScript.m_CurParts.rotateAnim(340f);
		m_MainUIScript.m_CurParts.SetParts(m_CurSelectedCar, m_ItemSlotRoots[m_PartType].m_ClickedItemID, false);
		SetPartType(4);
		m_MainUIScript.ReloadMyCarInfo();
		m_MainUIScript.SetDefaultParts();
		m_ItemSlotRoots[m_PartType].SetItems(m_PartType, m_CurSelectedCar);
	}

	public virtual void OnDecalBtnClick()
	{
		m_DecalBtn.SendMessage("ActiveObj");
		m_MainUIScript.m_CurParts.rotateAnim(180f);
		m_MainUIScript.m_CurParts.SetParts(m_CurSelectedCar, m_ItemSlotRoots[m_PartType].m_ClickedItemID, false);
		SetPartType(5);
		m_MainUIScript.ReloadMyCarInfo();
		m_MainUIScript.SetDefaultParts();
		m_ItemSlotRoots[m_PartType].SetItems(m_PartType, m_CurSelectedCar);
	}

	public virtual void OnBuyItemBtnClick()
	{
		// Buy, equip and unequip all act on the panel of the current category.
		m_ItemSlotRoots[m_PartType].BuyItem();
	}

	public virtual void OnEquipItemBtnClick()
	{
		m_ItemSlotRoots[m_PartType].EquipItem(true);
	}

	public virtual void OnUnEquipItemBtnClick()
	{
		m_ItemSlotRoots[m_PartType].EquipItem(false);
	}

	public virtual void OnDefaultColorBtnClick()
	{
		m_ItemSlotRoots[m_PartType].SetCarDefaultColor();
	}

	public virtual void OnDefaultDecalBtnClick()
	{
		// Looks up the object tagged CarBody and clears its decal by passing an empty name, then
		// unequips the decal item in the panel.
		DecalRenderer decalRenderer = (DecalRenderer)GameObject.FindWithTag("CarBody").GetComponent(typeof(DecalRenderer));
		decalRenderer.setDecal(string.Empty, null);
		m_ItemSlotRoots[m_PartType].EquipItem(false);
	}

	public virtual void OnSetCustomColorBtnClick()
	{
		// Applying a custom colour goes through the same equip call as the equip button.
		m_ItemSlotRoots[m_PartType].EquipItem(true);
	}

	public virtual void OnDefaultCustomColorBtnClick()
	{
		m_ItemSlotRoots[m_PartType].SetDefaultCustomColor();
	}

	public virtual void OnLeftArrowBtnClick()
	{
		// Turns on the event-blocking box and asks the panel for the previous page. For example,
		// current page 2 gives target 1 with direction -1. Clearing m_IsReachTargetPage marks the
		// move as pending. The box is not turned off in this class.
		m_AvoidEventBox.active = true;
		m_ItemSlotRoots[m_PartType].m_ItemSlotTargetPage = m_ItemSlotRoots[m_PartType].m_ItemSlotCurPage - 1;
		m_ItemSlotRoots[m_PartType].m_ReachDirection = -1;
		m_ItemSlotRoots[m_PartType].m_IsReachTargetPage = false;
	}

	public virtual void OnRightArrowBtnClick()
	{
		m_AvoidEventBox.active = true;
		// Mirror of the left arrow: current page 2 gives target 3 with direction 1.
		m_ItemSlotRoots[m_PartType].m_ItemSlotTargetPage = m_ItemSlotRoots[m_PartType].m_ItemSlotCurPage + 1;
		m_ItemSlotRoots[m_PartType].m_ReachDirection = 1;
		m_ItemSlotRoots[m_PartType].m_IsReachTargetPage = false;
	}

	public virtual void OnHSBSliderDrag(float h, float s, float b)
	{
		m_ItemSlotRoots[m_PartType].SetHSBBar(h, s, b);
	}

	public virtual void SetPartLabel(string text)
	{
		// Adds m_PartType to the first part-text entry, which relies on six consecutive TextType
		// entries. For example, type 3 picks the entry three after kLounge_PartText0. The given
		// text is formatted into that template.
		m_PartsLabel[0].text = string.Format(ChangeLanguagePack.GetText(TextType.kLounge_PartText0 + m_PartType), text);
		m_PartsLabel[1].text = string.Empty;
		m_PartsLabel[2].text = string.Empty;
		m_PartsLabel[3].text = string.Empty;
	}

	public virtual void SetPartLabel2(string text)
	{
		// Shows the text as given, with no localized template around it.
		m_PartsLabel[0].text = text;
		m_PartsLabel[1].text = string.Empty;
		m_PartsLabel[2].text = string.Empty;
		m_PartsLabel[3].text = string.Empty;
	}

	public virtual void SetDefaultPartLabel()
	{
		// Uses the same offset scheme, based on the default-part entries.
		m_PartsLabel[0].text = ChangeLanguagePack.GetText(TextType.kLounge_DefaultPartText0 + m_PartType);
		m_PartsLabel[1].text = string.Empty;
		m_PartsLabel[2].text = string.Empty;
		m_PartsLabel[3].text = string.Empty;
	}

	public virtual void SetNonePartLabel()
	{
		m_PartsLabel[0].text = string.Empty;
		m_PartsLabel[1].text = string.Empty;
		m_PartsLabel[2].text = string.Empty;
		m_PartsLabel[3].text = string.Empty;
	}

	public virtual void OnBackBtnClick()
	{
		// While the custom-colour button is active, back leaves the tuning screen open and only
		// restores the panel.
		if (m_ItemSlotRoots[m_PartType].m_CustomColorBtn.active)
		{
			ItemSlotRoot itemSlotRoot = m_ItemSlotRoots[m_PartType];
			itemSlotRoot.SetCarCustomColor();
			// SetItems rebuilds the slots, so the clicked index and ID are saved first. They are
			// restored after every highlight is cleared. The saved index must stay below
			// m_ItemSlotMaxNum.
			int clickedItemIndex = itemSlotRoot.m_ClickedItemIndex;
			int clickedItemID = itemSlotRoot.m_ClickedItemID;
			itemSlotRoot.SetItems(m_PartType, m_CurSelectedCar);
			for (int i = 0; i < itemSlotRoot.m_ItemSlotMaxNum; i++)
			{
				itemSlotRoot.m_ItemSlots[i].SetClicked(false);
			}
			itemSlotRoot.m_ClickedItemIndex = clickedItemIndex;
			itemSlotRoot.m_ItemSlots[itemSlotRoot.m_ClickedItemIndex].SetClicked(true);
			itemSlotRoot.m_ClickedItemID = clickedItemID;
			SetDefaultPartLabel();
		}
		else
		{
			// Leaving sets UI mode 0, refreshes the car and parts, turns the car to 270 and moves
			// the stage over 0.25. It then tells the main UI object to activate, passing this
			// object. DontRequireReceiver stops an error if nothing handles the message.
			m_MainUIScript.m_UIModeNum = 0;
			m_MainUIScript.ReloadMyCarInfo();
			m_MainUIScript.SetDefaultParts();
			m_MainUIScript.m_CurParts.rotateAnim(270f);
			m_MainUIScript.StageMove(0.25f, false);
			m_MainUI.SendMessage("ActiveObj", base.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual void OnBtnPress(GameObject obj)
	{
		// First lowers all six category buttons to z 0 and sets each one's sprite depth to 0. That
		// sprite is the first grandchild of the button.
		Vector3 bumperPosition = m_BumperBtn.transform.localPosition;
		bumperPosition.z = 0f;
		m_BumperBtn.transform.localPosition = bumperPosition;
		((UISprite)m_BumperBtn.transform.GetChild(0).GetChild(0).GetComponent(typeof(UISprite))).depth = 0;
		Vector3 wheelPosition = m_WheelBtn.transform.localPosition;
		wheelPosition.z = 0f;
		m_WheelBtn.transform.localPosition = wheelPosition;
		((UISprite)m_WheelBtn.transform.GetChild(0).GetChild(0).GetComponent(typeof(UISprite))).depth = 0;
		Vector3 mufflerPosition = m_MufflerBtn.transform.localPosition;
		mufflerPosition.z = 0f;
		m_MufflerBtn.transform.localPosition = mufflerPosition;
		((UISprite)m_MufflerBtn.transform.GetChild(0).GetChild(0).GetComponent(typeof(UISprite))).depth = 0;
		Vector3 spoilerPosition = m_SpoilerBtn.transform.localPosition;
		spoilerPosition.z = 0f;
		m_SpoilerBtn.transform.localPosition = spoilerPosition;
		((UISprite)m_SpoilerBtn.transform.GetChild(0).GetChild(0).GetComponent(typeof(UISprite))).depth = 0;
		Vector3 colorPosition = m_ColorBtn.transform.localPosition;
		colorPosition.z = 0f;
		m_ColorBtn.transform.localPosition = colorPosition;
		((UISprite)m_ColorBtn.transform.GetChild(0).GetChild(0).GetComponent(typeof(UISprite))).depth = 0;
		Vector3 decalPosition = m_DecalBtn.transform.localPosition;
		decalPosition.z = 0f;
		m_DecalBtn.transform.localPosition = decalPosition;
		((UISprite)m_DecalBtn.transform.GetChild(0).GetChild(0).GetComponent(typeof(UISprite))).depth = 0;
		// Then lifts only the pressed one. The handler moves obj's parent to z -1 and gives obj's
		// first child's sprite depth 1. So obj is expected to be a child of a category button,
		// matching the grandchild path above.
		Vector3 pressedPosition = obj.transform.parent.localPosition;
		pressedPosition.z = -1f;
		obj.transform.parent.localPosition = pressedPosition;
		((UISprite)obj.transform.GetChild(0).GetComponent(typeof(UISprite))).depth = 1;
	}
}
