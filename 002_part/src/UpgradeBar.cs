/*
 * Drives one upgrade bar in the HUD, built from three pieces each: a back bar, a hold bar showing
 * the current value, and an add bar that grows as upgrade steps are queued. SetValue sets it up
 * first. It calls Start to find HUD objects and fill the lookup tables, then reads the max level,
 * max value and per-step point cost for the upgrade type from a Hashtable. It then lays out the
 * bars using ratio = 212 / limitVal. Plus spends points into the static curUseKpoint, shared by
 * every bar, and starts an add animation that Update advances each frame. Init resets the bar to
 * the current level, Upgrade animates the hold bar, and SetBtn refreshes the level digit, labels,
 * icons and button.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class UpgradeBar : MonoBehaviour {

	/// <summary>
	/// Add-bar pieces (left cap, stretched middle, right cap) that show queued steps; initUI finds
	/// them by child name.
	/// </summary>
	private GameObject m_LeftBar;
	private GameObject m_MiddleBar;
	private GameObject m_RightBar;
	/// <summary>
	/// Hold-bar pieces that show the current value; Update and SetValue lay them out the same way
	/// as the add bar.
	/// </summary>
	private GameObject m_HoldLeftBar;
	private GameObject m_HoldMiddleBar;
	private GameObject m_HoldRightBar;

	/// <summary>
	/// Back-bar pieces; SetValue stretches the middle one to the full m_BarLength.
	/// </summary>
	private GameObject m_BackLeftBar;
	private GameObject m_BackMiddleBar;
	private GameObject m_BackRightBar;

	[SerializeField]	public int m_ControlNum;
	[SerializeField]	public float m_BarLength;
	[SerializeField]	public float m_BeforScale;
	[SerializeField]	public float m_BeforPosRigthBar;
	[SerializeField]	public float m_BeforPosMiddleBar;
	[SerializeField]	public float m_AfterScale;
	private int m_Level;
	[SerializeField]	public float m_FixelMove;
	private float m_HoldBarLength;
	[SerializeField]	public float m_MaxHoldVal;
	private float m_LimitVal;
	[SerializeField]	public int m_PlusCount;

    // Variable for Animation
    private bool m_StartAni;
	/// <summary>
	/// While true, Update runs only the hold-bar animation and skips the add-bar branch, even if
	/// m_StartAni is set.
	/// </summary>
	private bool m_StartBaseAni;

    // GameObject for Level Info
	private GameObject m_TextDescGO;
	private GameObject m_LevelNumGO;
	private GameObject m_TextKpointGO;
	private GameObject m_KpointIconGO;
	private GameObject m_TotKpointIconGO;
	
	private GameObject m_Btn3GO;
	private Button3 m_Btn;
	
	// For Texture
	private Array m_WhiteNum	= new Array();
	private Array m_RedNum		= new Array();
	private string m_MaxNum;
	
	// For initUI
	private bool m_InitUI	= false;

	// Upgrade data
	private int upgType;
	private int unitKpoint;
	private int maxLevel;
	private int curLevel;
	private float maxValue;
	private float curValue;
	
	/// <summary>
	/// unitVal is the value of one level step, and incVal is 8% of it per frame. When unitVal is
	/// well above 0.01, one step takes about 13 frames to animate.
	/// </summary>
	private float addMaxVal;
	private float unitVal;
	private float incVal;
	private float incCurVal;
	private float addVal;
	private float moveVal;
	/// <summary>
	/// Converts values to bar width; it stays 1 until SetValue computes it.
	/// </summary>
	private float ratio			= 1f;
	/// <summary>
	/// Static, so the queued point total is shared by every UpgradeBar instance.
	/// </summary>
	[System.NonSerialized] public static int curUseKpoint;
	[System.NonSerialized] public static int userKpoint;

	// Const array for finding upgradeData
	private Array m_ArrMaxLevel	= new Array();
	private Array m_ArrMaxVal	= new Array();
	private Array m_ArrUnitPoint= new Array();
	
	/// <summary>
	/// Start is also called from SetValue, so this flag keeps the lookups and table filling to a
	/// single run.
	/// </summary>
	private bool m_InitStart;
	
	/// <summary>
	/// Quad sizes for the level digit: the normal digit, and the wider max-level image.
	/// </summary>
	private float txtNumWidth	= 46;
	private float txtNumHeight	= 52;
	private float txtMaxWidth	= 98;
	private float txtMaxHeight	= 36;
	
	/// <summary>
	/// Each piece is searched for only while its field is unset, and the m_InitUI flag makes later
	/// calls from Start and SetValue return at once.
	/// </summary>
	public void initUI() {
		if (m_InitUI)
			return;

		if ( !m_LeftBar )
			m_LeftBar = transform.FindChild("BarAdd0").gameObject;
		if ( !m_MiddleBar )
			m_MiddleBar = transform.FindChild("BarAdd1").gameObject;
		if ( !m_RightBar )
			m_RightBar = transform.FindChild("BarAdd2").gameObject;
		
		if ( !m_HoldLeftBar )
			m_HoldLeftBar = transform.FindChild("BarDefault0").gameObject;
		if ( !m_HoldMiddleBar )
			m_HoldMiddleBar = transform.FindChild("BarDefault1").gameObject;
		if ( !m_HoldRightBar )
			m_HoldRightBar = transform.FindChild("BarDefault2").gameObject;
		
		if ( !m_BackLeftBar )
			m_BackLeftBar = transform.FindChild("Bar 0").gameObject;
		if ( !m_BackMiddleBar )
			m_BackMiddleBar = transform.FindChild("Bar 1").gameObject;
		if ( !m_BackRightBar )
			m_BackRightBar = transform.FindChild("Bar 2").gameObject;

		m_InitUI	= true;
	}
	
	/// <summary>
	/// Finds this bar's HUD objects by the GameObject's own name. An unrecognised name only logs
	/// and leaves these fields unset.
	/// </summary>
	public void Start() {
		initUI();
		
		if (!m_InitStart) {
			// The four branches differ only in the HUD path prefix under UpgradeUI.
			if ( name == "U_SpdBar" ) {
				if ( !m_TextDescGO )
					m_TextDescGO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_speed/txtDesc");
				if ( !m_LevelNumGO )
					m_LevelNumGO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_speed/BtnBG");
				if ( !m_KpointIconGO )
					m_KpointIconGO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_speed/BuyKPointIcon");
				if ( !m_Btn3GO )
					m_Btn3GO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_speed/Btn_speed");
			}
			else if ( name == "U_AccelBar" ) {
				if ( !m_TextDescGO )
					m_TextDescGO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_accel/txtDesc");
				if ( !m_LevelNumGO )
					m_LevelNumGO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_accel/BtnBG");
				if ( !m_KpointIconGO )
					m_KpointIconGO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_accel/BuyKPointIcon");
				if ( !m_Btn3GO )
					m_Btn3GO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_accel/Btn_accel");
			}
			else if ( name == "U_ArmorBar" ) {
				if ( !m_TextDescGO )
					m_TextDescGO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_armor/txtDesc");
				if ( !m_LevelNumGO )
					m_LevelNumGO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_armor/BtnBG");
				if ( !m_KpointIconGO )
					m_KpointIconGO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_armor/BuyKPointIcon");
				if ( !m_Btn3GO )
					m_Btn3GO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_armor/Btn_armor");
			}
			else if ( name == "U_HandlingBar" ) {
				if ( !m_TextDescGO )
					m_TextDescGO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_handling/txtDesc");
				if ( !m_LevelNumGO )
					m_LevelNumGO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_handling/BtnBG");
				if ( !m_KpointIconGO )
					m_KpointIconGO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_handling/BuyKPointIcon");
				if ( !m_Btn3GO )
					m_Btn3GO = GameObject.Find("/HUD/UpgradeUI/UG_Btn_handling/Btn_handling");
			}
			else
				SMDebug.Log("Name: " + name + "NOT exist!!!");
			
			// Default
			if ( !m_TextKpointGO )
				m_TextKpointGO = GameObject.Find("/HUD/UpgradeUI/UI_UpgradeBtn/txt_Kpoint");
			// The point-total label and icon are shared by all bars, so each bar looks up the same
			// objects.
			if ( !m_TotKpointIconGO )
				m_TotKpointIconGO = GameObject.Find("/HUD/UpgradeUI/UI_UpgradeBtn/BuyKPointIcon");

			// Setting  texture
			m_WhiteNum.length	= 10;
			m_RedNum.length		= 10;
			m_MaxNum			= "0.047851563 0.658203125 0.03515625 0.298828125";
	
			m_WhiteNum[0]		= "0.022460938 0.47265625 0.05078125 0.24609375";
			m_WhiteNum[1]		= "0.022460938 0.49609375 0.05078125 0.24609375";
			m_WhiteNum[2]		= "0.022460938 0.51953125 0.05078125 0.24609375";
			m_WhiteNum[3]		= "0.022460938 0.54296875 0.05078125 0.24609375";
			m_WhiteNum[4]		= "0.022460938 0.56640625 0.05078125 0.24609375";
			m_WhiteNum[5]		= "0.022460938 0.58984375 0.05078125 0.24609375";
			m_WhiteNum[6]		= "0.022460938 0.61328125 0.05078125 0.24609375";
			m_WhiteNum[7]		= "0.022460938 0.63671875 0.05078125 0.24609375";
			m_WhiteNum[8]		= "0.022460938 0.66015625 0.05078125 0.24609375";
			m_WhiteNum[9]		= "0.022460938 0.68359375 0.05078125 0.24609375";

			m_RedNum[0]			= "0.022460938 0.23828125 0.05078125 0.24609375";
			m_RedNum[1]			= "0.022460938 0.26171875 0.05078125 0.24609375";
			m_RedNum[2]			= "0.022460938 0.28515625 0.05078125 0.24609375";
			m_RedNum[3]			= "0.022460938 0.30859375 0.05078125 0.24609375";
			m_RedNum[4]			= "0.022460938 0.33203125 0.05078125 0.24609375";
			m_RedNum[5]			= "0.022460938 0.35546875 0.05078125 0.24609375";
			m_RedNum[6]			= "0.022460938 0.37890625 0.05078125 0.24609375";
			m_RedNum[7]			= "0.022460938 0.40234375 0.05078125 0.24609375";
			m_RedNum[8]			= "0.022460938 0.42578125 0.05078125 0.24609375";
			m_RedNum[9]			= "0.022460938 0.44921875 0.05078125 0.24609375";

			// Setting Data for UpgradeInfo
			m_ArrMaxLevel[0]	= "maxSpeedLevel";
			m_ArrMaxLevel[1]	= "maxHandlingLevel";
			m_ArrMaxLevel[2]	= "maxAccelLevel";
			m_ArrMaxLevel[3]	= "maxArmorLevel";
	
			m_ArrMaxVal[0]		= "speed";
			m_ArrMaxVal[1]		= "handling";
			m_ArrMaxVal[2]		= "accel";
			m_ArrMaxVal[3]		= "armor";
	
			m_ArrUnitPoint[0]	= "Kp_speed";
			m_ArrUnitPoint[1]	= "Kp_handling";
			m_ArrUnitPoint[2]	= "Kp_accel";
			m_ArrUnitPoint[3]	= "Kp_armor";

			m_InitStart	= true;
		}
	}
	
	/// <summary>
	/// Two animations, each advanced once per frame and each ending itself when its target is
	/// reached.
	/// </summary>
	public void Update() {
		if ( m_StartAni == true && !m_StartBaseAni ) {
			// Stops growing once the added value reaches maxValue.
			if ( addVal >= maxValue )
				return;
			// The step ends when moveVal comes within 0.01 of unitVal. It is committed into
			// addVal, and growth pauses until the next Plus.
			if ( moveVal > unitVal - 0.01f ) {
				addVal	+= unitVal;
				moveVal	= 0;
				m_StartAni	= false;
				return;
			}
			
			moveVal	+= incVal;
			
			// Example: ratio 2.12, addVal 10 and moveVal 5 give 15 * 2.12 - 2 = 29.8 as the middle
			// width.
			float value		= (addVal + moveVal) * ratio - 2;
			
			// The add middle starts after the left cap and the hold middle, centred by half its
			// own width. The right cap sits after it, using the left cap's width as the cap width.
			float newPosX	= m_LeftBar.transform.localScale.x + m_HoldMiddleBar.transform.localScale.x + value / 2;
			float newPosRightBar	= newPosX + value / 2 + m_LeftBar.transform.localScale.x / 2;
			Vector3 tmpVector3	= m_MiddleBar.transform.localScale;
			tmpVector3.x	= value;
			m_MiddleBar.transform.localScale	= tmpVector3;
			
			tmpVector3	= m_MiddleBar.transform.localPosition;
			tmpVector3.x	= newPosX;
			m_MiddleBar.transform.localPosition	= tmpVector3;

			tmpVector3	= m_RightBar.transform.localPosition;
			tmpVector3.x	= newPosRightBar;
			m_RightBar.transform.localPosition	= tmpVector3;

			return;
		}
		
		// Grows the hold bar by incCurVal per frame until moveVal reaches curValue, setting the
		// add bar to the same width and positions.
		if ( m_StartBaseAni ) {
			// At the end, moveVal and addVal are cleared and incCurVal returns to 6% of curValue,
			// the rate SetValue uses.
			if ( moveVal > curValue - 0.01f ) {
				moveVal	= 0;
				addVal	= 0;
				incCurVal	= curValue * 0.06f;
				m_StartBaseAni	= false;
				
				return;
			}
			
			moveVal	+= incCurVal;
			
			float valueHold		= moveVal * ratio - 2;
			float newPosHoldX	= m_LeftBar.transform.localScale.x + valueHold / 2;
			float newPosHoldRightBar	= newPosHoldX + valueHold / 2 + m_LeftBar.transform.localScale.x / 2;

			Vector3 tmpVector3	= m_HoldMiddleBar.transform.localScale;
			tmpVector3.x	= valueHold;
			m_HoldMiddleBar.transform.localScale	= tmpVector3;

			tmpVector3	= m_HoldMiddleBar.transform.localPosition;
			tmpVector3.x	= newPosHoldX;
			m_HoldMiddleBar.transform.localPosition	= tmpVector3;

			tmpVector3	= m_HoldRightBar.transform.localPosition;
			tmpVector3.x	= newPosHoldRightBar;
			m_HoldRightBar.transform.localPosition	= tmpVector3;
			
			tmpVector3	= m_MiddleBar.transform.localScale;
			tmpVector3.x	= valueHold;
			m_MiddleBar.transform.localScale	= tmpVector3;
			
			tmpVector3	= m_MiddleBar.transform.localPosition;
			tmpVector3.x	= newPosHoldX;
			m_MiddleBar.transform.localPosition	= tmpVector3;

			tmpVector3	= m_RightBar.transform.localPosition;
			tmpVector3.x	= newPosHoldRightBar;
			m_RightBar.transform.localPosition	= tmpVector3;

			return;
		}
	}
	
	public int GetUseKpoint() {
		return curUseKpoint;
	}
	
	public int GetLevel() {
		return m_PlusCount;
	}
	
	/// <summary>
	/// Counts only committed steps; moveVal from an unfinished step is not included.
	/// </summary>
	public float GetValue() {
		return curValue + addVal;
	}
	
	public void SetUserKpoint(int pnt) {
		userKpoint	= pnt;
	}

	/// <summary>
	/// Returns 3 while a step is animating, 2 at max level (clamping m_PlusCount), 1 if points are
	/// short, and 0 once a step is queued. Example: userKpoint 100, curUseKpoint 60 and unitKpoint
	/// 50 leave -10, which returns 1.
	/// </summary>
	public int Plus() {
		if (m_StartAni)
			return 3;

		int remainPoint	= 0;
		int useTotPnt	= 0;

		useTotPnt	= curUseKpoint + unitKpoint;
		remainPoint	= userKpoint - useTotPnt;

		if (m_PlusCount >= maxLevel) {
			m_PlusCount	= maxLevel;
			return 2;
		}
		else if (remainPoint < 0){
			return 1;
		}

		curUseKpoint	+= unitKpoint;

		// The check above keeps m_PlusCount below maxLevel here, so the modulo never wraps and
		// this is just +1.
		m_PlusCount = (m_PlusCount + 1) % (maxLevel + 1);
		SetBtn(m_PlusCount, true);
		m_StartAni	= true;
		
		return 0;
	}
	
	/// <summary>
	/// Sets up the bar for one upgrade type, and must run before Plus, Init, Upgrade or SetBtn.
	/// </summary>
	public void SetValue(int uType, int curLv, float curVal, float limitVal, Hashtable upData) {
		Start();
		
		// Clearing this static total also drops points queued on every other bar.
		curUseKpoint	= 0;

		upgType		= uType;
		curLevel	= curLv;
		curValue	= curVal;
		
		string valStr;
		
		// Find Level
		valStr	= (string)m_ArrMaxLevel[upgType];
		maxLevel	= System.Convert.ToInt32(upData[valStr]);
		// Find Value
		valStr	= (string)m_ArrMaxVal[upgType];
		maxValue	= System.Convert.ToSingle(upData[valStr]);
		// Find Unit Kpoint
		valStr	= (string)m_ArrUnitPoint[upgType];
		unitKpoint	= System.Convert.ToInt32(upData[valStr]);
		
		// Find Data
		int calLv	= maxLevel - curLevel;
		// At or past max level the step sizes are zero, so add animations have nothing to grow.
		if ( calLv <= 0 ) {
			addMaxVal	= 0;
			unitVal		= 0;
			incVal		= 0;
		}
		else {
			addMaxVal	= maxValue - curValue;
			unitVal		= addMaxVal / calLv;
			incVal		= unitVal * 0.08f;
		}

		incCurVal		= curValue * 0.06f;
		
		initUI();
		
		// The length is fixed at 212, overriding any serialized value.
		m_BarLength		= 212;
		m_Level			= maxLevel;
		m_HoldBarLength	= curVal;
		m_MaxHoldVal	= maxValue;
		m_LimitVal		= limitVal;
		// Example: limitVal 100 gives ratio 2.12, so curVal 60 is 127.2 wide. A limitVal of 0
		// gives an infinite float ratio, not an exception.
		ratio			= m_BarLength / m_LimitVal;
		
		float value		= curVal * ratio;
		
		Vector3 tmpVector3;
		float newPosX;
		float newPos;
		
		// Base Bar
		tmpVector3		= m_HoldMiddleBar.transform.localScale;
		tmpVector3.x	= value;
		m_HoldMiddleBar.transform.localScale	= tmpVector3;

		// Pieces are placed end to end from the left cap, with each one centred by half its own
		// width.
		newPosX			= m_LeftBar.transform.localScale.x + m_HoldMiddleBar.transform.localScale.x / 2;
		tmpVector3		= m_HoldMiddleBar.transform.localPosition;
		tmpVector3.x	= newPosX;
		m_HoldMiddleBar.transform.localPosition	= tmpVector3;

		newPos			= m_LeftBar.transform.localScale.x + m_HoldMiddleBar.transform.localScale.x + m_HoldRightBar.transform.localScale.x / 2;
		tmpVector3		= m_HoldRightBar.transform.localPosition;
		tmpVector3.x	= newPos;
		m_HoldRightBar.transform.localPosition	= tmpVector3;
		
		// Add Bar
		tmpVector3		= m_MiddleBar.transform.localScale;
		tmpVector3.x	= 0;
		m_MiddleBar.transform.localScale	= tmpVector3;
		
		tmpVector3		= m_MiddleBar.transform.localPosition;
		tmpVector3.x	= m_HoldMiddleBar.transform.localPosition.x;
		m_MiddleBar.transform.localPosition	= tmpVector3;
		
		tmpVector3		= m_RightBar.transform.localPosition;
		tmpVector3.x	= m_HoldRightBar.transform.localPosition.x;
		m_RightBar.transform.localPosition	= tmpVector3;


		// For Change Base Bar, Back Bar Scale
		tmpVector3		= m_BackMiddleBar.transform.localScale;
		tmpVector3.x	= m_BarLength;
		m_BackMiddleBar.transform.localScale	= tmpVector3;
		
		newPos			= m_BarLength / 2 + m_LeftBar.transform.localScale.x;
		tmpVector3		= m_BackMiddleBar.transform.localPosition;
		tmpVector3.x	= newPos;
		m_BackMiddleBar.transform.localPosition	= tmpVector3;

		newPos			= m_LeftBar.transform.localScale.x + m_BarLength + m_RightBar.transform.localScale.x / 2;
		tmpVector3		= m_BackRightBar.transform.localPosition;
		tmpVector3.x	= newPos;
		m_BackRightBar.transform.localPosition	= tmpVector3;
		
	}

	/// <summary>
	/// Puts the add bar back over the hold bar, restores m_PlusCount to curLevel, and clears the
	/// queued points and added value. When aniFlag is true, the hold-bar animation restarts from
	/// the current moveVal.
	/// </summary>
	public void Init(bool aniFlag) {
		float value;
		value			= m_HoldMiddleBar.transform.localScale.x;
		
		Vector3 tmpVector3;
		float newPos;

		// Add Bar
		tmpVector3		= m_MiddleBar.transform.localScale;
		tmpVector3.x	= value;
		m_MiddleBar.transform.localScale	= tmpVector3;
		
		newPos			= m_HoldMiddleBar.transform.localPosition.x;
		tmpVector3		= m_MiddleBar.transform.localPosition;
		tmpVector3.x	= newPos;
		m_MiddleBar.transform.localPosition	= tmpVector3;

		newPos			= m_HoldRightBar.transform.localPosition.x;
		tmpVector3		= m_RightBar.transform.localPosition;
		tmpVector3.x	= newPos;
		m_RightBar.transform.localPosition	= tmpVector3;
		
		m_PlusCount	= curLevel;
		SetBtn(m_PlusCount, false);
		
		curUseKpoint	= 0;
		addVal		= 0;
		m_StartBaseAni	= aniFlag;
	}

	/// <summary>
	/// Runs only if steps were added. It animates the hold bar from curValue - addVal up to
	/// curValue at 2% of addVal per frame, about 50 frames.
	/// </summary>
	public void Upgrade() {
		if (addVal > 0) { 
			moveVal	= curValue - addVal;
			incCurVal	= addVal * 0.02f;
			m_StartBaseAni	= true;
			
			SetBtn(m_PlusCount, false);
		}
	}

	/// <summary>
	/// When active is true, it shows the red digit, the queued point cost and the icons. When
	/// false, it shows the white digit and "Upgrade". At max level, both use the max image.
	/// </summary>
	public void SetBtn(int idx, bool active) {
		float txtSizeW	= txtNumWidth;
		float txtSizeH	= txtNumHeight;

		string strNumLv;
		string strDesc;
		string strKpoint;

		// Used for SetMax in both cases and for SetActive at the end.
		ButtonUpgrade btn	= m_Btn3GO.transform.GetComponent(typeof(ButtonUpgrade)) as ButtonUpgrade;

		if ( active ) {
			if ( maxLevel <= m_PlusCount ) {
				strNumLv	= m_MaxNum;
				txtSizeW	= txtMaxWidth;
				txtSizeH	= txtMaxHeight;
				btn.SetMax(true);
			}
			else {
				strNumLv	= (string)m_RedNum[idx+1];
				btn.SetMax(false);
			}
			
			// Example: m_PlusCount 3, curLevel 1 and unitKpoint 50 give " 100".
			strDesc		= " " + (m_PlusCount - curLevel) * unitKpoint;
			strKpoint	= " " + curUseKpoint;
		}
		else {
			if ( maxLevel <= m_PlusCount ) {
				strNumLv	= m_MaxNum;
				txtSizeW	= txtMaxWidth;
				txtSizeH	= txtMaxHeight;
				strDesc		= " ";

				btn.SetMax(true);
			}
			else {
				strNumLv	= (string)m_WhiteNum[idx+1];
				strDesc		= "Upgrade";
				btn.SetMax(false);
			}
			
			strKpoint	= " ";
		}

		// Parsed with the invariant culture so '.' is read as the decimal point under any locale.
		// Entries 1 and 3 set the offset, and entries 0 and 2 set the scale.
		string[] tmpArr			= strNumLv.Split(" "[0]);
		if (4 == tmpArr.Length && m_LevelNumGO) {
			m_LevelNumGO.renderer.material.SetTextureOffset("_MainTex", new Vector2(float.Parse(tmpArr[1], CultureInfo.InvariantCulture), float.Parse(tmpArr[3], CultureInfo.InvariantCulture)));
			m_LevelNumGO.renderer.material.SetTextureScale("_MainTex", new Vector2(float.Parse(tmpArr[0], CultureInfo.InvariantCulture), float.Parse(tmpArr[2], CultureInfo.InvariantCulture)));
			
			Vector3 tmpVector3;
			// Width and height are written in two steps, each re-reading the current scale.
			tmpVector3					= m_LevelNumGO.transform.localScale;
			tmpVector3.x				= txtSizeW;
			
			m_LevelNumGO.transform.localScale	= tmpVector3;
			
			tmpVector3					= m_LevelNumGO.transform.localScale;
			tmpVector3.y				= txtSizeH;
			
			m_LevelNumGO.transform.localScale	= tmpVector3;
		}
		else
			SMDebug.Log("LevelNum is NULL!");
		
		// The shared point label is updated only when this bar's description label was found.
		if ( m_TextDescGO ) {
			(m_TextDescGO.GetComponent(typeof(ExText)) as ExText).SetText(strDesc);
		
			(m_TextKpointGO.GetComponent(typeof(ExText)) as ExText).SetText(strKpoint);
		}
		else
			SMDebug.Log("TextDesc is NULL!");

		// Kpoint Icon
		if ( m_KpointIconGO )
			m_KpointIconGO.SetActiveRecursively(active);
		
		// The total icon follows the same active flag as this bar's own icon.
		if (m_TotKpointIconGO)
			m_TotKpointIconGO.SetActiveRecursively(active);

		if ( m_Btn3GO )
			btn.SetActive(active);
	}
}
