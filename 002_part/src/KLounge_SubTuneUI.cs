/*
 * Drives the sub-menus of a car tuning screen, with six part categories numbered 0 to 5 in every
 * switch and array: bumper, wheel, muffler, spoiler, color and decal. On first use, initUI looks
 * up scene objects by fixed hierarchy paths and fills one button array per category. Start then
 * lays out the color pickup bars and the bottom action buttons relative to the tuning box and the
 * screen size. Input comes as a press/release pair: OnInputBeginTuningUI highlights the pressed
 * button and may start a touch scroll, and OnInputEndTunningUI acts on the release, sending
 * category buttons to KLoungeMain, color and decal action buttons to database updates, and item
 * buttons to ScrollBtnClick. The state shared across calls is m_TuningMode, m_ColorTuneDepth and
 * tuneSubMode, along with KLoungeMain's m_CurItemBtn and m_OldSelectedBtn; most accessors call
 * initUI first, so they work even before Start has run.
 */
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class KLounge_SubTuneUI : MonoBehaviour
{
	GameObject m_ParentUI;
	KLoungeMain m_KUI;
	/// <summary>
	/// The six category button arrays, pushed in initUI in mode order, so entry n belongs to tuning
	/// mode n.
	/// </summary>
	UnityScript.Lang.Array m_TuneSubBtns = new UnityScript.Lang.Array();
	/// <summary>
	/// Four of these arrays get fixed sizes in initUI (bumper 4, muffler 4, spoiler 6, color 8).
	/// The wheel and decal arrays are sized from the child count of their selection container.
	/// </summary>
	public GameObject[] m_BumperBtns;
	public GameObject[] m_WheelBtns;
	public GameObject[] m_MufflerBtns;
	public GameObject[] m_SpoilerBtns;
	public GameObject[] m_ColorBtns;
	public GameObject[] m_DecalBtns;
	public GameObject m_tuningBox;
	public GameObject m_BumperBtnsUI;
	public GameObject m_BumperBtnBg;
	public GameObject m_WheelBtnsUI;
	public GameObject m_ColorBtnsUI;
	public GameObject m_ColorHueBar;
	public GameObject m_ColorSaturation;
	public GameObject m_ColorBrightness;
	public GameObject m_ColorHueBarTxt;
	public GameObject m_ColorSaturationTxt;
	public GameObject m_ColorBrightnessTxt;
	public GameObject m_ColorHueArrow;
	public GameObject m_ColorBrightArrow;
	public GameObject m_ColorSaturationArrow;
	/// <summary>
	/// Sub-menu roots indexed by tuning mode, in the same 0 to 5 order as the button arrays.
	/// </summary>
	public GameObject[] m_TuneSubUIs;
	public TouchScroll m_TouchScroll;
	public GameObject m_ColorTune;
	public GameObject m_DecalTune;
	public ColorBtns m_CColorBtns;
	public DecalBtns m_CDecalBtns;
	public GameObject m_ColorChangeBtn;
	public GameObject m_ColorResetBtn;
	public GameObject m_ColorBaseBtn;
	public GameObject m_DecalResetBtn;
	public GameObject m_DecalChangeBtn;
	/// <summary>
	/// 0 selects the swatch list in showCurrentTuneMode and any other value the pickup dialog; the
	/// back button and the color action buttons treat 1 as the dialog level.
	/// </summary>
	public int m_ColorTuneDepth;


	/// <summary>
	/// Current category index, 0 to 5; it starts at 1, the wheel category. Values outside that
	/// range make the switches pick no button array, so item input is ignored.
	/// </summary>
	int m_TuningMode = 1;
	/// <summary>
	/// Encodes the active item as mode * 100 + button index, or -1 when none is active; for
	/// example, wheel mode 1 with button 3 gives 103.
	/// </summary>
	public int tuneSubMode = -1;

	/// <summary>
	/// Half the screen size, filled in Start and used to place the action buttons as offsets from
	/// the screen centre.
	/// </summary>
	float halfHeight;
	float halfWidth;

	private int m_CurSelectBumper;
	private int m_CurSelectSpoiler;
	private int m_CurSelectMuffler;
	private int m_CurSelectWheel;
	private int m_CurSelectColor;
	private int m_CurSelectDecal;

	/// <summary>
	/// Guards initUI so that the lookups and the pushes into m_TuneSubBtns happen only once.
	/// </summary>
	bool m_InitUI = false;

	public virtual void initUI()
	{
		// Almost every accessor calls this, so the early return keeps repeated calls cheap and
		// stops the arrays from being pushed into m_TuneSubBtns a second time.
		if (m_InitUI == true) return;

		// GameObject.Find only returns active objects, so any path that is inactive at this first
		// call leaves its field null for good, because initUI never runs again.
		m_KUI = (KLoungeMain)GameObject.Find("/Cameras/GUI Camera").GetComponent("KLoungeMain");

		m_tuningBox = GameObject.Find("/HUD/TuneUI/UI_TuneBtns/TextTuning");
		m_BumperBtnBg = GameObject.Find("/HUD/TuneUI/UI_Bumper/TuneSelect/TS_Item/BtnBG");
		
		m_BumperBtnsUI = GameObject.Find("/HUD/TuneUI/UI_Bumper/TuneSelect");	// 리어범퍼
		// The slot order here is the mode numbering that the switches in the input handlers and in
		// GetScrollBtns rely on.
		m_TuneSubUIs = new GameObject[6];
		m_TuneSubUIs[0] = GameObject.Find("/HUD/TuneUI/UI_Bumper");			// 리어범퍼
		m_TuneSubUIs[1] = GameObject.Find("/HUD/TuneUI/UI_Wheel");			// 휠
		m_TuneSubUIs[2] = GameObject.Find("/HUD/TuneUI/UI_Muffler");			// 머플러
		m_TuneSubUIs[3] = GameObject.Find("/HUD/TuneUI/UI_Spoiler");			// 스포일러
		m_TuneSubUIs[4] = GameObject.Find("/HUD/TuneUI/ColorUI");				// 색상
		m_TuneSubUIs[5] = GameObject.Find("/HUD/TuneUI/DecalUI");				// 데칼
		
		m_WheelBtnsUI		 = GameObject.Find("/HUD/TuneUI/UI_Wheel/TuneSelect");
		m_ColorBtnsUI		 = GameObject.Find("/HUD/TuneUI/ColorUI/ColorSelect");
		m_ColorHueBar		 = GameObject.Find("/HUD/TuneUI/ColorUI/ColorPickupDlg/HUE");
		m_ColorSaturation	 = GameObject.Find("/HUD/TuneUI/ColorUI/ColorPickupDlg/Staturation");
		m_ColorBrightness	 = GameObject.Find("/HUD/TuneUI/ColorUI/ColorPickupDlg/Brightness");
		m_ColorHueBarTxt	 = GameObject.Find("/HUD/TuneUI/ColorUI/ColorPickupDlg/HUE/HueBarTXT");
		m_ColorSaturationTxt	 = GameObject.Find("/HUD/TuneUI/ColorUI/ColorPickupDlg/Staturation/STBarTXT");
		m_ColorBrightnessTxt = GameObject.Find("/HUD/TuneUI/ColorUI/ColorPickupDlg/Brightness/BrightBarTXT");
		m_ColorHueArrow		 = GameObject.Find("/HUD/TuneUI/ColorUI/ColorPickupDlg/HUE/HArrow");
		m_ColorSaturationArrow		 = GameObject.Find("/HUD/TuneUI/ColorUI/ColorPickupDlg/Staturation/SRArrow");
		m_ColorBrightArrow	 = GameObject.Find("/HUD/TuneUI/ColorUI/ColorPickupDlg/Brightness/BRArrow");
		m_ColorTune			= GameObject.Find("/HUD/TuneUI/ColorUI");
		m_DecalTune			= GameObject.Find("/HUD/TuneUI/DecalUI");

		m_CColorBtns = (ColorBtns)GameObject.Find("/HUD/TuneUI/ColorUI/ColorSelect").GetComponent("ColorBtns");
		m_CDecalBtns = (DecalBtns)GameObject.Find("/HUD/TuneUI/DecalUI/DecalSelect").GetComponent("DecalBtns");
		m_ColorChangeBtn = GameObject.Find("/HUD/TuneUI/UI_BuyColor/ColorChangeBtn");
		m_ColorResetBtn = GameObject.Find("/HUD/TuneUI/UI_BuyColor/ColorResetBtn");
		m_ColorBaseBtn = GameObject.Find("/HUD/TuneUI/UI_BuyColor/ColorBaseBtn");
		m_DecalResetBtn = GameObject.Find("/HUD/TuneUI/UI_BuyDecal/DecalResetBtn");
		m_DecalChangeBtn = GameObject.Find("/HUD/TuneUI/UI_BuyDecal/DecalChangeBtn");

		// These sizes are hard-coded and have to match the number of items placed under each
		// TuneSelect in the scene.
		m_BumperBtns = new GameObject[4];
		m_MufflerBtns = new GameObject[4];
		m_SpoilerBtns = new GameObject[6];
		m_ColorBtns   = new GameObject[8];
		
		// The first item is named TS_Item with no suffix; the later ones are TS_Item1, TS_Item2
		// and so on.
		m_BumperBtns[0] = GameObject.Find("/HUD/TuneUI/UI_Bumper/TuneSelect/TS_Item/Btn");	
		m_BumperBtns[1] = GameObject.Find("/HUD/TuneUI/UI_Bumper/TuneSelect/TS_Item1/Btn");	
		m_BumperBtns[2] = GameObject.Find("/HUD/TuneUI/UI_Bumper/TuneSelect/TS_Item2/Btn");	
		m_BumperBtns[3] = GameObject.Find("/HUD/TuneUI/UI_Bumper/TuneSelect/TS_Item3/Btn");	

		// Example: 5 children give indices 0 to 4, found at TS_Item, TS_Item1 through TS_Item4.
		// The count is held in a float and cast back to int for the array size.
		float MAX_WHEELS = GameObject.Find("/HUD/TuneUI/UI_Wheel/TuneSelect").transform.childCount;
		m_WheelBtns = new GameObject[(int)MAX_WHEELS];
		for(int i=0; i<MAX_WHEELS; i++)
		{
			if(i == 0)
				m_WheelBtns[i] = GameObject.Find("/HUD/TuneUI/UI_Wheel/TuneSelect/TS_Item/Btn");	
			else
				m_WheelBtns[i] = GameObject.Find(string.Format("/HUD/TuneUI/UI_Wheel/TuneSelect/TS_Item{0}/Btn", i));	
		}
		
		m_MufflerBtns[0] = GameObject.Find("/HUD/TuneUI/UI_Muffler/TuneSelect/TS_Item/Btn");
		m_MufflerBtns[1] = GameObject.Find("/HUD/TuneUI/UI_Muffler/TuneSelect/TS_Item1/Btn");
		m_MufflerBtns[2] = GameObject.Find("/HUD/TuneUI/UI_Muffler/TuneSelect/TS_Item2/Btn");
		m_MufflerBtns[3] = GameObject.Find("/HUD/TuneUI/UI_Muffler/TuneSelect/TS_Item3/Btn");
		
		m_SpoilerBtns[0] = GameObject.Find("/HUD/TuneUI/UI_Spoiler/TuneSelect/TS_Item/Btn");
		m_SpoilerBtns[1] = GameObject.Find("/HUD/TuneUI/UI_Spoiler/TuneSelect/TS_Item1/Btn");
		m_SpoilerBtns[2] = GameObject.Find("/HUD/TuneUI/UI_Spoiler/TuneSelect/TS_Item2/Btn");
		m_SpoilerBtns[3] = GameObject.Find("/HUD/TuneUI/UI_Spoiler/TuneSelect/TS_Item3/Btn");
		m_SpoilerBtns[4] = GameObject.Find("/HUD/TuneUI/UI_Spoiler/TuneSelect/TS_Item4/Btn");
		m_SpoilerBtns[5] = GameObject.Find("/HUD/TuneUI/UI_Spoiler/TuneSelect/TS_Item5/Btn");

		// Color entries point at the BtnBG object rather than Btn, so the press and release
		// comparisons in color mode match the background object.
		m_ColorBtns[0] = GameObject.Find("/HUD/TuneUI/ColorUI/ColorSelect/TS_Item/BtnBG");		
		m_ColorBtns[1] = GameObject.Find("/HUD/TuneUI/ColorUI/ColorSelect/TS_Item1/BtnBG");
		m_ColorBtns[2] = GameObject.Find("/HUD/TuneUI/ColorUI/ColorSelect/TS_Item2/BtnBG");
		m_ColorBtns[3] = GameObject.Find("/HUD/TuneUI/ColorUI/ColorSelect/TS_Item3/BtnBG");
		m_ColorBtns[4] = GameObject.Find("/HUD/TuneUI/ColorUI/ColorSelect/TS_Item4/BtnBG");
		m_ColorBtns[5] = GameObject.Find("/HUD/TuneUI/ColorUI/ColorSelect/TS_Item5/BtnBG");
		m_ColorBtns[6] = GameObject.Find("/HUD/TuneUI/ColorUI/ColorSelect/TS_Item6/BtnBG");
		m_ColorBtns[7] = GameObject.Find("/HUD/TuneUI/ColorUI/ColorSelect/TS_Item7/BtnBG");

		// Sized and named the same way as the wheel buttons, from the child count of DecalSelect.
		float MAX_DECALS = GameObject.Find("/HUD/TuneUI/DecalUI/DecalSelect").transform.childCount;
		m_DecalBtns = new GameObject[(int)MAX_DECALS];
		for(int i=0; i<MAX_DECALS; i++)
		{
			if(i == 0)
				m_DecalBtns[i] = GameObject.Find("/HUD/TuneUI/DecalUI/DecalSelect/TS_Item/Btn");	
			else
				m_DecalBtns[i] = GameObject.Find(string.Format("/HUD/TuneUI/DecalUI/DecalSelect/TS_Item{0}/Btn", i));	
		}

		// Push order has to follow the mode numbers 0 to 5.
		m_TuneSubBtns.Push(m_BumperBtns);
		m_TuneSubBtns.Push(m_WheelBtns);
		m_TuneSubBtns.Push(m_MufflerBtns);
		m_TuneSubBtns.Push(m_SpoilerBtns);
		m_TuneSubBtns.Push(m_ColorBtns);
		m_TuneSubBtns.Push(m_DecalBtns);

		// Starts color tuning at the swatch level, not the pickup dialog.
		m_ColorTuneDepth = 0;

		// Set only after every lookup, so that initUI is not reentered.
		m_InitUI = true;
	}

	
	/// <summary>
	/// Runs initUI first, because all the layout below moves the objects it found.
	/// </summary>
	public virtual void Start()
	{
		initUI();

		halfHeight = Screen.height * 0.5f;
        halfWidth = Screen.width * 0.5f;

		Vector3 p;
		p = new Vector3();

		// Keeps the box's z and fixes x and y at (270, -50); the position is applied through
		// FakeParent rather than by writing the transform.
		p = m_tuningBox.transform.position;
		p.x = 270;
		p.y = -50;

		(m_tuningBox.GetComponent(typeof(FakeParent)) as FakeParent).SetPosition(p);

		m_KUI.SetupScrollCam();

		p = m_ColorHueBar.transform.position;
		// Rows are measured from a corner at (box.x - 290, box.y + 170). Example: with the box at
		// x 270 and a bar 200 wide, x = 270 - 290 + 58 + 100 = 138; with the box at y -50 and a
		// bar 20 high, y = -50 + 170 - 60 - 10 = 50.
		p.x = m_tuningBox.transform.position.x - 290 + 58 + m_ColorHueBar.transform.localScale.x * 0.5f;
		p.y = m_tuningBox.transform.position.y + 170 - 60 - m_ColorHueBar.transform.localScale.y * 0.5f;
		m_ColorHueBar.transform.position = p;
		(m_ColorHueBar.GetComponent(typeof(ColorPickupBar)) as ColorPickupBar).SetStartPos();

		p = m_ColorHueBarTxt.transform.position;
		// The label sits 34 units above its bar (26 versus 60 from the corner) and 8 units further
		// left.
		p.x = m_tuningBox.transform.position.x - 290 + 50 + m_ColorHueBarTxt.transform.localScale.x * 0.5f;
		p.y = m_tuningBox.transform.position.y + 170 - 26 - m_ColorHueBarTxt.transform.localScale.y * 0.5f;
		m_ColorHueBarTxt.transform.position = p;

		p = m_ColorHueArrow.transform.position;
		p.x = m_ColorHueBar.transform.position.x;
		// The arrow shares the bar's x and sits 8 units below the bar's centre.
		p.y = m_ColorHueBar.transform.position.y-8;
		m_ColorHueArrow.transform.position = p;

		p = m_ColorSaturation.transform.position;
		p.x = m_tuningBox.transform.position.x - 290 + 58 + m_ColorSaturation.transform.localScale.x * 0.5f;
		// The saturation row is 116 units below the hue row (176 versus 60); the brightness row
		// follows another 116 lower, at 292.
		p.y = m_tuningBox.transform.position.y + 170 - 176 - m_ColorSaturation.transform.localScale.y * 0.5f;
		m_ColorSaturation.transform.position = p;
		(m_ColorSaturation.GetComponent(typeof(ColorPickupBar)) as ColorPickupBar).SetStartPos();

		p = m_ColorSaturationTxt.transform.position;
		// The saturation and brightness labels are indented 100 from the corner, where the hue
		// label uses 50.
		p.x = m_tuningBox.transform.position.x - 290 + 100 + m_ColorSaturationTxt.transform.localScale.x * 0.5f;
		p.y = m_tuningBox.transform.position.y + 170 - 142 - m_ColorSaturationTxt.transform.localScale.y * 0.5f;
		m_ColorSaturationTxt.transform.position = p;

		p = m_ColorSaturationArrow.transform.position;
		p.x = m_ColorSaturation.transform.position.x;
		p.y = m_ColorSaturation.transform.position.y-8;
		m_ColorSaturationArrow.transform.position = p;

		p = m_ColorBrightness.transform.position;
		p.x = m_tuningBox.transform.position.x - 290 + 58 + m_ColorBrightness.transform.localScale.x * 0.5f;
		p.y = m_tuningBox.transform.position.y + 170 - 292 - m_ColorBrightness.transform.localScale.y * 0.5f;
		m_ColorBrightness.transform.position = p;
		(m_ColorBrightness.GetComponent(typeof(ColorPickupBar)) as ColorPickupBar).SetStartPos();

		p = m_ColorBrightnessTxt.transform.position;
		p.x = m_tuningBox.transform.position.x - 290 + 100 + m_ColorBrightnessTxt.transform.localScale.x * 0.5f;
		p.y = m_tuningBox.transform.position.y + 170 - 258 - m_ColorBrightnessTxt.transform.localScale.y * 0.5f;
		m_ColorBrightnessTxt.transform.position = p;

		p = m_ColorBrightArrow.transform.position;
		p.x = m_ColorBrightness.transform.position.x;
		p.y = m_ColorBrightness.transform.position.y-8;
		m_ColorBrightArrow.transform.position = p;
		
		p = m_ColorResetBtn.transform.position;
		// Places the button's right edge 360 units from the right screen edge and its bottom 7
		// above the bottom edge. Example: at a width of 1024 with a button 100 wide, x = 512 - 50
		// - 360 = 102.
		p.x = halfWidth - m_ColorResetBtn.transform.localScale.x * 0.5f - 360;
		p.y = -halfHeight + m_ColorResetBtn.transform.localScale.y * 0.5f + 7;
		m_ColorResetBtn.transform.position = p;
		
		// The base color button, the decal reset button and KLoungeMain's detach button all take
		// exactly the reset button's spot.
		m_ColorBaseBtn.transform.position = p;
		m_DecalResetBtn.transform.position = p;
		
		m_KUI.m_T_DettachItemBtn.transform.parent.transform.position = p;
		
		p = m_ColorChangeBtn.transform.position;
		// Same bottom alignment, but 61 units in from the right edge; the decal change and attach
		// buttons share this spot.
		p.x = halfWidth - m_ColorChangeBtn.transform.localScale.x * 0.5f - 61;
		p.y = -halfHeight + m_ColorChangeBtn.transform.localScale.y * 0.5f + 7;
		m_ColorChangeBtn.transform.position = p;
		
		m_DecalChangeBtn.transform.position = p;
		m_KUI.m_T_AttachItemBtn.transform.parent.transform.position = p;

	}

	public virtual void show(bool val)
	{
		initUI();
		// Switches this whole UI tree on or off, children included.
		gameObject.SetActiveRecursively(val);
	}

	public virtual void showTuneMode(int val, bool b)
	{
		initUI();
		// val is a tuning mode index from 0 to 5 and is not range-checked.
		m_TuneSubUIs[val].SetActiveRecursively(b);
		
	}


	/// <summary>
	/// Toggles the current category's menu, then shows or hides the color or decal helper that goes
	/// with it.
	/// </summary>
	public virtual void showCurrentTuneMode(bool b)
	{
		initUI();
		m_TuneSubUIs[m_TuningMode].SetActiveRecursively(b);
		if(b)
		{
			if(m_TuningMode == 4)
			{
				// At depth 0 the swatch buttons come up; at any other depth the pickup dialog
				// reopens instead.
				if(m_ColorTuneDepth == 0)
					m_CColorBtns.Show();
				else
					m_CColorBtns.ShowPickupDlg();
			}
			else if(m_TuningMode == 5)
			{
				m_CDecalBtns.Show();
			}
		}
		else
		{
			// On hide, only the helper belonging to the current mode is hidden.
			if(m_TuningMode == 4)
				m_CColorBtns.Hide();
			if(m_TuningMode == 5)
				m_CDecalBtns.Hide();
		}
	}

	public virtual int getTuningMode()
	{
		initUI();
		return m_TuningMode;
	}

	/// <summary>
	/// The mode is stored unchecked; out-of-range values reach the array index in
	/// showCurrentTuneMode.
	/// </summary>
	public virtual void setTuningMode(int m) { 
		initUI();
		m_TuningMode = m;	
	}

	public virtual void setColorDepth(int val)
	{
		initUI();
		m_ColorTuneDepth = val;
	}
	public virtual int getColorDepth() 
	{
		initUI();
		return m_ColorTuneDepth;	
	}

	/// <summary>
	/// This and the following wrappers run initUI and then forward the call to the ColorBtns or
	/// DecalBtns component found there.
	/// </summary>
	public virtual void ClearDecalStrings()
	{
		initUI();
	   m_CDecalBtns.ClearDecalStrings();
	}
	   
	public virtual void AddDecalString(string val)
	{
		initUI();
	   m_CDecalBtns.AddDecalString(val);
	}

	public virtual void SetColor(int idx, string str)
	{
		initUI();
		m_CColorBtns.SetColor(idx, str);
	}

	public virtual void ShowColorBtn()
	{
		initUI();
		m_CColorBtns.Show();
	}

	public virtual void HideColorBtn()
	{
		initUI();
		m_CColorBtns.Hide();
	}

	public virtual void ShowDecalBtn()
	{
		initUI();
		m_CDecalBtns.Show();
	}

	public virtual void HideDecalBtn()
	{
		initUI();
		m_CDecalBtns.Hide();
	}

	public virtual void SetTouchScroll(int idx)
	{
		// Looks up an object named TouchScroll; both input handlers read m_TouchScroll, so this
		// has to run before them.
		m_TouchScroll = (TouchScroll)GameObject.Find("TouchScroll").gameObject.GetComponent(typeof(TouchScroll));
	}

	public virtual TouchScroll GetTouchScroll()
	{
		return m_TouchScroll;
	}
	
	public virtual void setParentUI(GameObject parent)
	{
		m_ParentUI = parent;
	}

	/// <summary>
	/// Press phase. It tests button groups in a fixed order: navigation, category, buy/attach,
	/// color/decal actions, and finally the current category's items. Each match is stored in
	/// m_OldSelectedBtn, turned on and scaled to 1.2. It does not call initUI, so m_KUI must
	/// already be set.
	/// </summary>
	public virtual void OnInputBeginTuningUI(GameObject selectObject, Vector2 inputPos)
	{
		int i = 0;

		GameObject[] btns = null;

		if(selectObject == m_KUI.m_T_BackBtn || selectObject == m_KUI.m_T_PrevBtn || selectObject == m_KUI.m_PopupOKBtn || selectObject == m_KUI.m_T_NextBtn)
		{
			m_KUI.m_OldSelectedBtn = selectObject;
			(m_KUI.m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).ButtonOn();
			(m_KUI.m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).SetButtonScale( 1.2f );
			SMUtil.PlayOneTime(gameObject, m_KUI.m_ButtonClickSound, Vector3.zero, 0.2f );
		}
		else
		if(selectObject == m_KUI.m_T_BumperBtn || selectObject == m_KUI.m_T_WheelBtn || selectObject == m_KUI.m_T_MufflerBtn || selectObject == m_KUI.m_T_SpoilerBtn || selectObject == m_KUI.m_T_ColorBtn || selectObject == m_KUI.m_T_DecalBtn)
		{
			// Clears the previous category highlight before the new category button is
			// highlighted.
			m_KUI.ActiveTuneBtnOff();
			
			m_KUI.m_OldSelectedBtn = selectObject;
			(m_KUI.m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).ButtonOn();
			(m_KUI.m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).SetButtonScale( 1.2f );

			// Only category buttons get their z set to -1 on press.
			Vector3 p = m_KUI.m_OldSelectedBtn.transform.position;
			p.z = -1;
			m_KUI.m_OldSelectedBtn.transform.position = p;
			SMUtil.PlayOneTime(gameObject, m_KUI.m_CarClickSound, Vector3.zero, 0.2f );
		}
		else
		if(selectObject == m_KUI.m_T_BuyItemBtn || selectObject == m_KUI.m_T_AttachItemBtn || selectObject == m_KUI.m_T_DettachItemBtn)
		{
			m_KUI.m_OldSelectedBtn = selectObject;
			(m_KUI.m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).ButtonOn();
			(m_KUI.m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).SetButtonScale( 1.2f );
			SMUtil.PlayOneTime(gameObject, m_KUI.m_CarClickSound, Vector3.zero, 0.2f );
		}
		else
		if(selectObject == m_ColorBaseBtn || selectObject == m_ColorChangeBtn || selectObject == m_ColorResetBtn || selectObject == m_DecalResetBtn || selectObject == m_DecalChangeBtn)
		{
			m_KUI.m_OldSelectedBtn = selectObject;
			(m_KUI.m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).ButtonOn();
			(m_KUI.m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).SetButtonScale( 1.2f );
			SMUtil.PlayOneTime(gameObject, m_KUI.m_CarClickSound, Vector3.zero, 0.2f );
		}
		else
		{
			// Picks the item array of the current category; any other mode leaves btns null, and
			// the press does nothing.
			switch(m_TuningMode)
			{
				case 0:
					btns = m_BumperBtns;	break;
				case 1:
					btns = m_WheelBtns;	break;
				case 2:
					btns = m_MufflerBtns;	break;
				case 3:
					btns = m_SpoilerBtns;	break;
				case 4:
					btns = m_ColorBtns;	break;
				case 5:
					btns = m_DecalBtns;	break;
			}

			if(btns != null)
			{
				for(i=0; i<btns.Length; i++)
				{
					if(selectObject == btns[i])
					{
						m_KUI.m_OldSelectedBtn = selectObject;
						(m_KUI.m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).ButtonOn();
						(m_KUI.m_OldSelectedBtn.GetComponent(typeof(Button)) as Button).SetButtonScale( 1.2f );
						SMUtil.PlayOneTime(gameObject, m_KUI.m_ButtonClickSound, Vector3.zero, 0.2f );
						// A drag starts only when no scroll animation is running; the press x is
						// kept in m_OldPosX, and KLoungeMain is flagged as scrolling.
						if(!m_TouchScroll.m_IsAnim)
						{
							m_TouchScroll.OnInputBegin();
							m_KUI.m_OldPosX = inputPos.x;
							m_KUI.m_IsScroll = true;
						}
						// Stops at the first matching button.
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Release phase. It returns true for the back, buy, attach and detach buttons and for the
	/// final item branch; it returns false for prev/next, the category buttons and the color and
	/// decal action buttons.
	/// </summary>
	public virtual bool OnInputEndTunningUI(GameObject selectObject, Vector2 inputPos)
	{
		bool ret = false;

		if (selectObject == m_KUI.m_T_BackBtn)
		{
			// In the color pickup dialog (mode 4, depth 1), back leaves the full car view if it is
			// on; otherwise it commits the pickup state and rechecks the scroll arrows instead of
			// moving the camera.
			if(m_TuningMode == 4 && m_ColorTuneDepth == 1)
			{
				if( m_KUI.CarViewMode)
				{
					m_KUI.CarViewClick();	//전체 뷰를 해제해줌
				m_KUI.m_CurParts.rotateAnim(210);
				}
				else
				{
				m_CColorBtns.OnPickupChange();
				m_TouchScroll.CheckArrowVisible();
				}
			}
			else
			{
				if( m_KUI.CarViewMode)
				{
					m_KUI.CarViewClick();	//전체 뷰를 해제해줌
				m_KUI.m_CurParts.rotateAnim(210);
				}
				else
				{
				// Outside the dialog, back moves the camera and turns the car to 280, unless the
				// full car view was on.
				m_KUI.MoveCam(0.25f);
				m_KUI.m_CurParts.rotateAnim(280);
			}
			}
			ret = true;
		}
		else if (selectObject == m_KUI.m_T_PrevBtn)
		{
			m_TouchScroll.Move2Left();
SMDebug.Log ("m_T_PrevBtn");

		}
		else if (selectObject == m_KUI.m_T_NextBtn)
		{
			m_TouchScroll.Move2Right();
			SMDebug.Log ("m_T_NextBtn");

		}
		else if (selectObject == m_KUI.m_T_BumperBtn)
		{
			SMDebug.Log ("m_T_BumperBtn");

			// Each category button passes its mode number to ActiveTuneBtn and turns the car to an
			// angle of its own: 250, 330, 30, 100, 340 and 180 for modes 0 to 5.
			m_KUI.ActiveTuneBtn(0);
			 m_KUI.m_CurParts.rotateAnim(250);
		}
		else if (selectObject == m_KUI.m_T_WheelBtn)
		{
			SMDebug.Log ("m_T_WheelBtn");

			m_KUI.ActiveTuneBtn(1);
			m_KUI.m_CurParts.rotateAnim(330);
		}
		else if (selectObject == m_KUI.m_T_MufflerBtn)
		{
			SMDebug.Log ("m_T_MufflerBtn");

			m_KUI.ActiveTuneBtn(2);
			m_KUI.m_CurParts.rotateAnim(30);
		}
		else if (selectObject == m_KUI.m_T_SpoilerBtn)
		{
			SMDebug.Log ("m_T_SpoilerBtn");

			m_KUI.ActiveTuneBtn(3);
			m_KUI.m_CurParts.rotateAnim(100);
		}
		else if (selectObject == m_KUI.m_T_ColorBtn)
		{
			SMDebug.Log ("m_T_ColorBtn");

			m_KUI.ActiveTuneBtn(4);
			m_KUI.m_CurParts.rotateAnim(340);
		}
		else if (selectObject == m_KUI.m_T_DecalBtn)
		{
			SMDebug.Log ("m_T_DecalBtn");

			m_KUI.ActiveTuneBtn(5);
			m_KUI.m_CurParts.rotateAnim(180);
		}
		else if (selectObject == m_KUI.m_T_BuyItemBtn) {
			m_KUI.BuyItemClick();
			ret = true;
		} else if (selectObject == m_KUI.m_T_AttachItemBtn) {
			m_KUI.AttachItemClick(true);
			ret = true;
		} else if (selectObject == m_KUI.m_T_DettachItemBtn) {
			m_KUI.AttachItemClick(false);
			ret = true;
		}
		else if (selectObject == m_ColorBaseBtn || selectObject == m_ColorChangeBtn || selectObject == m_ColorResetBtn)
		{
			// Base and reset act alike: at depth 0 they select the first swatch through
			// ScrollBtnClick(0), and at depth 1 they call ConvertOrgColor on the pickup dialog.
			if(selectObject == m_ColorBaseBtn || selectObject == m_ColorResetBtn)
			{
				switch(m_ColorTuneDepth)
				{
					case 0:	
						this.ScrollBtnClick(0); 
						break;
					case 1:	
						(m_CColorBtns.m_ColorPickupDlg.GetComponent(typeof(ColorPickup)) as ColorPickup).ConvertOrgColor();
						break;
				}
			}
			else if(selectObject == m_ColorChangeBtn)
			{
				// At depth 0 the selected swatch name is saved to the database. At depth 1 the
				// pickup change is applied, and ClearPartKeys is given the part number that the
				// database returns for this car and swatch name. Both depths then finish with
				// AttachItemClick(true).
				switch(m_ColorTuneDepth)
				{
					case 0:	
						m_KUI.m_Database.UpdateCarColor(m_KUI.userid,  m_KUI.m_CurSelectCar, m_CColorBtns.m_BtnName); 
						break;
					case 1:	
						m_CColorBtns.OnPickupChange();
						m_KUI.ClearPartKeys(m_KUI.m_Database.GetCarColorPartNum(m_KUI.m_CurSelectCar, m_CColorBtns.m_BtnName) );
						break;
				}
				
				m_KUI.AttachItemClick(true);
			}
			// Undoes the highlight and the 1.2 scale from the press phase.
			selectObject.GetComponent<Button>().ButtonOff();
			selectObject.GetComponent<Button>().SetButtonScale( 1.0f );
		}
		else if(selectObject == m_DecalResetBtn || selectObject == m_DecalChangeBtn)
		{
			if(selectObject == m_DecalChangeBtn)
			{
				// The current decal is saved as it stands; a value above -1 leads to attach, and
				// -1 leads to detach.
				m_KUI.m_Database.UpdateCarDecal(m_KUI.userid, m_KUI.m_CurSelectCar.ToString(), m_CDecalBtns.m_CurDecal); 
				if(m_CDecalBtns.m_CurDecal > -1)
					m_KUI.AttachItemClick(true);
				else
					m_KUI.AttachItemClick(false);
				
				m_KUI.ReloadMyCarInfo();
			}
			else
			{
				// Reset clears the active and default flags on every button of the current mode's
				// array before resetting the decal and saving the result.
				GameObject[] btns = GetScrollBtns(getTuningMode());
				for(int i=0; i<btns.Length; i++)
				{
					Button3 b = btns[i].GetComponent(typeof(Button3)) as Button3;

					if(b.IsActive())
						b.SetActive(false);
					if(b.IsDefault())
						b.SetDefault(false);
				}

				m_CDecalBtns.ResetDecal();
				
				m_KUI.m_Database.UpdateCarDecal(m_KUI.userid,  m_KUI.m_CurSelectCar.ToString(), m_CDecalBtns.m_CurDecal); 
				m_KUI.ReloadMyCarInfo();
			}
			
			selectObject.GetComponent<Button>().ButtonOff();
			selectObject.GetComponent<Button>().SetButtonScale( 1.0f );
		}
		else
		{
			// Any release that no branch above matched ends here. Without an active scroll it
			// counts as a tap and selects the matching item; with one, it finishes the scroll. In
			// both cases it returns true and clears KLoungeMain's scroll flag.
			if (!m_TouchScroll.m_IsScroll)
			{
				GameObject[] btns = null;
				int i;
				switch(m_TuningMode)
				{
					case 0:
						btns = m_BumperBtns;break;
					case 1:
						btns = m_WheelBtns;break;
					case 2:
						btns = m_MufflerBtns;break;
					case 3:
						btns = m_SpoilerBtns;break;
					case 4:
						btns = m_ColorBtns;break;
					case 5:
						btns = m_DecalBtns;break;
				}
				if(btns != null)
				{
					i = 0;
					// The loop has no break; it relies on the buttons being distinct objects, so
					// at most one click fires.
					for(i=0; i<btns.Length; i++)
					{
						if(selectObject == btns[i])
							this.ScrollBtnClick(i);
					}
				}
			}
			else
				m_TouchScroll.OnInputEnded();
		
			ret = true;
			m_KUI.m_IsScroll = false;
		}
		return ret;
	}
	
	/// <summary>
	/// Maps a mode index to its button array; indices outside 0 to 5 return null.
	/// </summary>
	public virtual GameObject[] GetScrollBtns(int idx)
	{
		initUI();
		GameObject[] btns = null;

		switch(idx)
		{
			case 0:	btns = m_BumperBtns;	break;
			case 1:	btns = m_WheelBtns;	break;
			case 2:	btns = m_MufflerBtns;	break;
			case 3:	btns = m_SpoilerBtns;	break;
			case 4:	btns = m_ColorBtns;	break;
			case 5:	btns = m_DecalBtns;	break;
		}
		return btns;
	}

	/// <summary>
	/// Toggles item idx of the current category, fits or removes the part through
	/// KLoungeMain.SetParts, and records the choice in tuneSubMode and m_CurItemBtn.
	/// </summary>
	public virtual void ScrollBtnClick(int idx)
	{
		initUI();
		GameObject[] btns = GetScrollBtns(getTuningMode());
		Button3 b = null;
		int n = tuneSubMode - getTuningMode() * 100;

		switch(getTuningMode())
		{
			case 0:
			case 1:
			case 2:
			case 3:
		{
				int oldID = 0;
				// Out-of-range indices make the click a no-op.
				if(idx >= 0 && idx < btns.Length)
				{
					b = btns[idx].GetComponent(typeof(Button3)) as Button3;
		
					// An active item from another button is switched off only if its partstype
					// equals the current mode, so a part fitted in another category stays on.
					// Example: with wheel A on, tapping wheel B removes A through SetParts(A,
					// false) before B is toggled.
					if(m_KUI.m_CurItemBtn != null && m_KUI.m_CurItemBtn != b && m_KUI.m_CurItemBtn.IsActive())
					{
						Hashtable itemAtts = m_KUI.m_CurItemBtn.GetItemData();
						int type = RuntimeServices.UnboxInt32(itemAtts["partstype"]);
						if(getTuningMode() == type)
						{
							oldID = m_KUI.m_CurItemBtn.GetItemID();
							m_KUI.m_CurItemBtn.SetActive(false);
							m_KUI.SetParts(oldID, false);
						}
					}


					oldID = b.GetItemID();
					// Tapping the already active button turns it off, and tuneSubMode then becomes
					// -1.
					b.SetActive(!b.IsActive());
					m_KUI.SetParts(oldID, (b.IsActive()));
		
					if(b.IsActive())
					{
						// Example: spoiler mode 3 with idx 2 stores 302.
						tuneSubMode = idx + getTuningMode() * 100;
						m_KUI.m_CurItemBtn = b;
					}
					else
					{
						tuneSubMode = -1;
					}
				}
			}
			break;
			case 4:	//Color
			{
				if(idx >= 0 && idx < btns.Length)
				{
					int oldID = 0;
					b = btns[idx].GetComponent(typeof(Button3)) as Button3;

					if(m_KUI.m_CurItemBtn != null && m_KUI.m_CurItemBtn != b && m_KUI.m_CurItemBtn.IsActive())
					{
						Hashtable itemAtts = m_KUI.m_CurItemBtn.GetItemData();
						int type = RuntimeServices.UnboxInt32(itemAtts["partstype"]);
						if(getTuningMode() == type)
						{
							oldID = m_KUI.m_CurItemBtn.GetItemID();
							m_KUI.m_CurItemBtn.SetActive(false);
							m_KUI.SetParts(oldID, false);
						}
					}

					// Colors do not toggle: the swatch is always set active and handed to
					// ColorBtns together with its color, and it is not passed to SetParts here.
					b.SetActive(true);
		
					m_CColorBtns.OnBtnSelected(m_ColorBtns[idx], m_CColorBtns.GetColor(idx));
					
					if(b.IsActive())
					{
						tuneSubMode = idx + getTuningMode() * 100;
						m_KUI.m_CurItemBtn = b;
					}
					else
					{
						tuneSubMode = -1;
					}
				}
			}
			break;
			case 5:	//Decal
			{
				if(idx >= 0 && idx < btns.Length)
				{
					int oldID = 0;
					b = btns[idx].GetComponent(typeof(Button3)) as Button3;
					if(m_KUI.m_CurItemBtn != null && m_KUI.m_CurItemBtn != b && m_KUI.m_CurItemBtn.IsActive())
					{
						Hashtable itemAtts = m_KUI.m_CurItemBtn.GetItemData();
						int type = RuntimeServices.UnboxInt32(itemAtts["partstype"]);
						if(getTuningMode() == type)
						{
							oldID = m_KUI.m_CurItemBtn.GetItemID();
							m_KUI.m_CurItemBtn.SetActive(false);
							m_KUI.SetParts(oldID, false);
						}
					}

					oldID = b.GetItemID();
					// Decals toggle like parts, and DecalBtns is told to select the decal or, when
					// it turns off, to reset it.
					b.SetActive(!b.IsActive());
					m_KUI.SetParts(oldID, (b.IsActive()));
	
					if(b.IsActive())
						m_CDecalBtns.OnBtnSelected(m_DecalBtns[idx]);
					else
						m_CDecalBtns.ResetDecal();
					
					if(b.IsActive())
					{
						tuneSubMode = idx + getTuningMode() * 100;
						m_KUI.m_CurItemBtn = b;
					}
					else
					{
						tuneSubMode = -1;
					}
				}
			}
			break;
		}
	}


	public virtual void Update_Spoiler()
	{
	}


	
	public virtual void MoveCam()
	{
		// The color and decal trees are switched on first, but they are also slots 4 and 5 of
		// m_TuneSubUIs, so the loop below switches them off again. Its net effect is that
		// sub-menus 1 to 5 and the five action buttons are inactive, and the bumper menu is left
		// as it was.
		m_ColorTune.SetActiveRecursively(true);
		m_DecalTune.SetActiveRecursively(true);

		m_ColorChangeBtn.SetActiveRecursively(false);
		m_ColorBaseBtn.SetActiveRecursively(false);
		m_ColorResetBtn.SetActiveRecursively(false);

		m_DecalChangeBtn.SetActiveRecursively(false);
		m_DecalResetBtn.SetActiveRecursively(false);

		for(int i=1; i<6; i++)
			m_TuneSubUIs[i].SetActiveRecursively(false);
	}

	public virtual void Main() {} //End Main()

}
