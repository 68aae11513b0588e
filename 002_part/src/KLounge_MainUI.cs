/*
 * Runs a car showroom screen. On start it loads the car catalogue, the player's profile and the
 * player's owned cars from the local database, then shows one car model at a time for the player
 * to browse, buy, test-drive, tune or upgrade. Browsing goes through ChangeCarType, UpdateCarType,
 * UpdateStatusBar, SetBuyCarUI and SetDefaultParts, all keyed on m_CurSelectedCar, which also
 * serves as the index into m_CarAttr, m_CarModels and the name arrays. Purchases and trials are
 * written to the local database at once, and they and part changes are recorded in change flags
 * and id lists. On leaving, SendInfo posts those records, and ResSendInfo loads the next scene
 * from the reply; Update animates a sideways slide of the background and projection.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Text;

[System.Serializable]
public class KLounge_MainUI : MonoBehaviour 
{
	public Camera m_MainCamera;
	public GameObject m_BackGrounds;
	public Camera m_BGCamera;
	public UIDraggableCamera m_UIDragCamera;

	public GameObject m_MainUI;
	public GameObject m_TunningUI;
	public GameObject m_UpgradeUI;
	public ActiveObjManager m_ViewCarUI;
	public GameObject m_BuyCarUI;
	public int m_UIModeNum = 0;
	public GameObject m_TweenPosition;
	public GameObject m_PopupBox;
	public GameObject m_TrialRacingBtn;
	public GameObject m_BuyBtn;
	public GameObject m_BuyLockBtn;

	public UILabel m_PlayerName;
	public UILabel m_Level;
	public UILabel m_Kpoint;
	public GameObject m_CarName;

	public GameObject m_Cars;
	public GameObject[] m_Parts;
	public GameObject m_CurrentCar;
	public int m_CurSelectedCar;

	public String[] m_CarNameSprites;
	public String[] m_SmartCarType;
	public String[] m_SpeedCarType;
	public GameObject[] m_CarModels;
	public CarParts m_CurParts;
	/// <summary>
	/// Upper ends of the four stat bars, indexed 0 speed, 1 handling, 2 accel, 3 armor as
	/// UpdateStatusBar uses them; a bar value is (stat - start) / (length - start), so speed 92.5
	/// gives (92.5 - 40) / (145 - 40) = 0.5.
	/// </summary>
	private float[] m_SliderLength = new float[] {145f, 40f, 15f, 1700f};
	/// <summary>
	/// Lower ends for the same four stats; a stat equal to its start shows an empty bar, e.g. armor
	/// 300 gives 0.
	/// </summary>
	private float[] m_SliderStart = new float[] {40f, 0f, 0f, 300f};
	/// <summary>
	/// Order in which the arrow buttons step through car ids; ChangeCarType finds the current id
	/// here and moves to a neighbouring slot.
	/// </summary>
	private int[] m_CarSequence = new int[] {2,3,6,11,0,1,5,4,10,8,9,7};

	public UISlider m_TopSpSlider;
	public UISlider m_AccelSlider;
	public UISlider m_HandlingSlider;
	public UISlider m_ArmorSlider;

	/// <summary>
	/// Collider radius per car id, applied to the m_Cars sphere collider when the car changes; id
	/// 10 gets 2.5, the others 2.
	/// </summary>
	private float[] m_ScaleRadius = new float[]{2,2,2,2,2,2,2,2,2,2,2.5f,2};
	public SharedData m_SharedData;
	public kRacingDB m_Database;
	private ArrayList m_CarAttr;

	private ArrayList m_PartsTbl;
	private ArrayList m_MyCarInfoTbl;
	public Hashtable m_MyInfo;
	public GameObject m_LoadedStage = null;

	private ArrayList m_MyUserInfoTbl;
	private ArrayList m_MyTrialInfoTbl;
	private ArrayList m_MyPartsInfoTbl;
	private ArrayList m_UpgradeTbl;
	private Hashtable m_MyCarInfo;

	public GameObject m_KLoungeBar;
	public String userid;

	public UILabel m_LevelLabel;
	public UILabel m_KPointLabel;

	private Vector3 camPos;


	private bool m_IsMoveStage = false;
	private float m_MoveParam = 1.0f;
	private Vector3 m_FromPos;
	private Vector3 m_ToPos;

	private float m_FromL;
	private float m_FromR;
	private float m_ToL;
	private float m_ToR;

	private Matrix4x4 m_PrjMat;

	//쿠폰사용
	public UILabel m_L_Coupon0;
	public UILabel m_L_Coupon1;
	public UILabel m_L_Coupon2;
	public UILabel m_L_Coupon3;
	public UIButtonTween m_UI_Coupon_OK_Btn;
	public GameObject m_UI_Coupon_Pop_No;
	public UILabel m_L_Pop_No;
	public GameObject m_UI_Coupon_Pop_OK;

	//친구초대
	public UIButtonTween m_UI_Invite_Tween;
	public GameObject m_UI_Invite_BG;
	public GameObject m_UI_Invite_Clause;
	public GameObject m_UI_Invite_SMS;
	public GameObject m_UI_Invite_List;
	public GameObject m_UI_Invite_Pop_No;
	public GameObject m_UI_Invite_Pop_No2;
	public GameObject m_UI_Invite_Pop_No3;
	public UICheckbox m_Cb_Invite_Agree;
	public UILabel m_L_AuthPhoneNo;
	public UILabel m_L_AuthNum;
	public UILabel m_L_Invite_Pop_No2;
	public UILabel m_L_Invite_Pop_No3;
	public GameObject m_ListGridRoot;
	public GameObject m_ListItemPrefab;	//친구 초대 목록 프리팹

	public GameObject DragRoot;


	public GameObject m_TunningBtn;
	public GameObject m_UpgradeBtn;
	public GameObject m_KCollectionBtn;
	public GameObject m_GalleryBtn;

	/// <summary>
	/// Car id selected when the scene opened; SendInfo compares against it to decide whether the
	/// profile row must be sent.
	/// </summary>
	private int m_OrgCarNum = -1;

	/// <summary>
	/// These flags and lists build up what SendInfo uploads; AddBuyCar and AddChangedCar keep their
	/// lists free of duplicates, and TrialDrive adds to the trial list only for a car not yet
	/// trialled.
	/// </summary>
	private bool m_ChangedUserInfo = false;
	public bool m_ChangedCarInfo = false;
	private ArrayList m_ChangeCarArray = new ArrayList();
	private ArrayList m_BuyCarArray = new ArrayList();

	public bool m_ChangedPartsInfo = false;
	public ArrayList m_BuyPartsArray = new ArrayList();

	private bool m_ChangedTrialInfo = false;
	public ArrayList m_TrialCarArray = new ArrayList();

	public bool m_ChangedColorInfo = false;

	private string m_AuthNum = string.Empty;

	private ArrayList m_FriendsList;

	/// <summary>
	/// Order matters: the owned-car table must be loaded before ChangeCarType, because IsBoughtCar,
	/// GetDefaultPartsID and Set_MyCarInfo read m_MyCarInfoTbl, and camPos and m_PrjMat must be
	/// captured before any StageMove.
	/// </summary>
	public void Start ()
	{
		m_MainUI.SendMessage("ActiveObj", gameObject, SendMessageOptions.DontRequireReceiver);

		// Every later call depends on a scene object at this root path carrying both SharedData
		// and kRacingDB.
		GameObject go = GameObject.Find("/SharedData");
		m_SharedData = go.GetComponent(typeof(SharedData)) as SharedData;
		m_Database = go.GetComponent(typeof(kRacingDB)) as kRacingDB;
		userid = (string)m_SharedData.getData("Name");

		m_CarAttr = m_Database.GetCarAttr();

		m_MyUserInfoTbl = m_Database.GetUserInfo(userid);
		m_MyTrialInfoTbl = m_Database.GetTrialInfo(userid);
		m_MyPartsInfoTbl = m_Database.GetPartInfo(userid);

		// Only the first row of the user query is used as the player's profile.
		m_MyInfo = m_MyUserInfoTbl[0] as Hashtable;

		ReloadMyCarInfo();
		ReloadInfoBar();

		camPos = m_BGCamera.transform.position;
		m_PrjMat = m_MainCamera.projectionMatrix;

		m_LoadedStage = GameObject.Find("LoadedStage");

		// GalleryId holds the car shown last; ChangeCarType(0) keeps that car but runs the full
		// refresh of model, stats, buy panel and parts.
		m_CurSelectedCar = Convert.ToInt32(m_SharedData.getData("GalleryId"));
		m_OrgCarNum = m_CurSelectedCar;
		ChangeCarType(0);
		m_CurParts.rotateAnim(270.0f);

		SetFriendsList();

			// An object named LoadedSound means music from an earlier scene is still playing, so
			// this scene's track is destroyed; otherwise this track starts, is renamed LoadedSound
			// and kept across scene loads so the next scene finds it.
			GameObject bgmObj = GameObject.Find("LoadedSound");
			if(bgmObj != null )
			{
				GameObject.Destroy(GameObject.Find("KLounge_bgm"));
			}
			else
			{
				bgmObj = GameObject.Find("KLounge_bgm");
				bgmObj.audio.volume = SMUtil.musicVolume;
				bgmObj.audio.Play();
				bgmObj.transform.name = "LoadedSound";
				GameObject.DontDestroyOnLoad(bgmObj);
			}
	}

	/// <summary>
	/// Advances the slide started by StageMove and routes the Escape key to a back or OK button.
	/// </summary>
	public void Update ()
	{
		float speed = 2.0f;
		float l;
		float r;
		float progress;

		if (m_IsMoveStage == true)
		{
			// At speed 2 the slide takes half a second to go from m_MoveParam 0 to past 1.
			m_MoveParam += (Time.deltaTime * speed);

			// Past the end, the target position and projection are applied exactly and the slide
			// stops, so the last frame's overshoot never shows.
			if(m_MoveParam > 1.0f)
			{
				m_IsMoveStage = false;

				float x = Mathf.Floor(-m_ToPos.x);
				Vector3 v = m_BackGrounds.transform.localPosition;
				v.x = x;
				m_BackGrounds.transform.localPosition = v;
				m_PrjMat[0,2] = 0.5f * ((m_ToL + m_ToR));
				m_MainCamera.projectionMatrix = m_PrjMat;

				m_MoveParam = 1.0f;
			}
			else
			{
				// Ease-out curve 1 - (t - 1)^2: t = 0.5 gives 0.75, so the motion starts fast and
				// slows as t reaches 1.
				progress = (1.0f - (m_MoveParam - 1.0f) * (m_MoveParam - 1.0f));
				// The background moves opposite to the shift and is floored to whole units.
				float xpos = Mathf.Floor(-Mathf.Lerp(m_FromPos.x, m_ToPos.x, progress));
				Vector3 vv = m_BackGrounds.transform.localPosition;
				vv.x = xpos;
				m_BackGrounds.transform.localPosition = vv;

				l = Mathf.Lerp(m_FromL, m_ToL, progress);
				r = Mathf.Lerp(m_FromR, m_ToR, progress);

				// Element [0,2] of the projection matrix shifts the image horizontally without
				// moving the camera; it takes the centre of the interpolated bounds, e.g. left
				// -0.625 and right 1.375 give 0.375.
				m_PrjMat[0, 2] = 0.5f * (r + l);
				m_MainCamera.projectionMatrix = m_PrjMat;

			}
		}

		if (Input.GetKeyUp(KeyCode.Escape))
		{			
			SMDebug.Log("Back : KeyCode.Escape");

			// When SMUtil.escapeKey returns nothing, a button named OK is looked up and clicked
			// instead; if neither exists only a log line is written.
			GameObject escObj = SMUtil.escapeKey();
			if (null == escObj)
			{
				escObj = SMUtil.findObjByName("OK", false);
				if (null != escObj)
				{
					escObj.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				}
				if (null == escObj)
				{
					SMDebug.Log("No button to process!");
				}
			}

		}
	}

	public GameObject getCurrentCar()
	{
		return m_CurrentCar;
	}

	public void ClearPartKeys(int pid)
	{
		m_CurParts.ClearPartKeys(pid);
	}

	public void ReloadMyCarInfo()
	{
		m_MyCarInfoTbl = m_Database.GetCarInfo(userid);
		Set_MyCarInfo();
	}

	/// <summary>
	/// Points m_MyCarInfo at the owned-car row whose carid matches the catalogue entry at
	/// m_CurSelectedCar and sets m_CurSelectedCar to that carid. If no row matches, m_MyCarInfo is
	/// left at the last row scanned, or unchanged for an empty table, and m_CurSelectedCar keeps
	/// its value.
	/// </summary>
	public void Set_MyCarInfo()
	{
		Hashtable cloneCarInfo = m_CarAttr[m_CurSelectedCar] as Hashtable;
		int gallery = Convert.ToInt32(cloneCarInfo["carid"]);
		for (int i = 0 ; i < m_MyCarInfoTbl.Count ; i++)
		{
			m_MyCarInfo	= m_MyCarInfoTbl[i] as Hashtable;

			if (gallery == Convert.ToInt32(m_MyCarInfo["carid"]))
			{
				m_CurSelectedCar = Convert.ToInt32(m_MyCarInfo["carid"]);
				break;
			}
		}
	}

	/// <summary>
	/// Moves dir slots through m_CarSequence (-1, 0 or +1 from the buttons) and refreshes the view;
	/// an id absent from the sequence counts as slot 0. Wrapping uses the length of
	/// m_CarNameSprites: from car 2 at slot 0, dir -1 gives slot Length - 1, which with twelve
	/// sprites is slot 11, car 7.
	/// </summary>
	public void ChangeCarType(int dir)
	{
		int indexNum = 0;
		for (int i = 0; i < m_CarSequence.Length ; i++)
		{
			if (m_CurSelectedCar == m_CarSequence[i])
			{
				indexNum = i;
			}
		}

		indexNum = indexNum + dir;

		if (indexNum < 0)
		{
			indexNum = m_CarNameSprites.Length -1;
		}
		else if (indexNum >= m_CarNameSprites.Length)
		{
			indexNum = 0;
		}

		// The new car id also picks the collider radius from m_ScaleRadius.
		m_CurSelectedCar = m_CarSequence[indexNum];
		(m_Cars.GetComponent(typeof(SphereCollider)) as SphereCollider).radius = m_ScaleRadius[m_CurSelectedCar];

		UpdateCarType();
	}

	/// <summary>
	/// Activates only the model at m_CurSelectedCar and hides the others, switches the name sprite,
	/// stores the id as GalleryId, then refreshes stats, the buy panel and the fitted parts.
	/// </summary>
	public void UpdateCarType()
	{
		UISprite spr = m_CarName.GetComponent(typeof(UISprite)) as UISprite;
		spr.spriteName = m_CarNameSprites[m_CurSelectedCar];

		// The previous car is reset and its decoration animation stopped before m_CurParts is
		// replaced by the new car's component.
		if(m_CurParts != null)
		{
			m_CurParts.CarDecoAni = false;
			m_CurParts.ResetCar();
		}


		int i = 0;
		for (	 i = 0 ; i < m_SmartCarType.Length ; i++)
		{
			if (m_CurSelectedCar == i)
			{
				m_CarModels[i].SetActiveRecursively(true);
				SMUtil.HoldCar(m_CarModels[i]);
				// Each model needs a child named Car carrying CarParts and CarVisuals.
				m_CurrentCar  = m_CarModels[i].transform.FindChild("Car").gameObject;

				m_CurParts = m_CurrentCar.GetComponent(typeof(CarParts)) as CarParts;
				m_CurParts.CarDecoAni = true;
				m_CurParts.m_CurrentCar = m_CurrentCar;

				CarVisuals carVisuals = m_CurrentCar.GetComponent(typeof(CarVisuals)) as CarVisuals;
				// Wheel rotation is disabled while the car stands on display here.
				carVisuals.m_EnableWheelRotate = false;

			}
			else
			{
				m_CarModels[i].SetActiveRecursively(false);
			}
		}

		SMDebug.Log("What is Number?" + m_CurSelectedCar);
		
		m_SharedData.setData("GalleryId", m_CurSelectedCar);

		UpdateStatusBar();
		SetBuyCarUI();

		SetDefaultParts();

	}

	/// <summary>
	/// Owned cars show their stored stats from m_MyCarInfo and unowned cars the catalogue sp
	/// values. Each bar uses its stat's start and length pair, so handling 20 gives (20 - 0) / (40
	/// - 0) = 0.5, and accel 15 fills its bar.
	/// </summary>
	public void UpdateStatusBar()
	{
		float value;

		if (IsBoughtCar() == true)
		{
			// Reloading makes m_MyCarInfo point at this car's row before it is read.
			ReloadMyCarInfo();
			value = Convert.ToSingle(m_MyCarInfo["speed"]);
			m_TopSpSlider.sliderValue = (value - m_SliderStart[0]) / (m_SliderLength[0] - m_SliderStart[0]);

			value = Convert.ToSingle(m_MyCarInfo["accel"]);
			m_AccelSlider.sliderValue = (value - m_SliderStart[2]) / (m_SliderLength[2] - m_SliderStart[2]);

			value = Convert.ToSingle(m_MyCarInfo["armor"]);
			m_ArmorSlider.sliderValue = (value - m_SliderStart[3]) / (m_SliderLength[3] - m_SliderStart[3]);

			value = Convert.ToSingle(m_MyCarInfo["handling"]);
			m_HandlingSlider.sliderValue = (value - m_SliderStart[1]) / (m_SliderLength[1] - m_SliderStart[1]);

			m_ChangedUserInfo = true;

		}
		else
		{
			Hashtable cloneCarInfo = m_CarAttr[m_CurSelectedCar] as Hashtable;

			value = Convert.ToSingle(cloneCarInfo["spSpeed"]);
			m_TopSpSlider.sliderValue = (value - m_SliderStart[0]) / (m_SliderLength[0] - m_SliderStart[0]);

			value = Convert.ToSingle(cloneCarInfo["spAccel"]);
			m_AccelSlider.sliderValue = (value - m_SliderStart[2]) / (m_SliderLength[2] - m_SliderStart[2]);

			value = Convert.ToSingle(cloneCarInfo["spArmor"]);
			m_ArmorSlider.sliderValue = (value - m_SliderStart[3]) / (m_SliderLength[3] - m_SliderStart[3]);

			value = Convert.ToSingle(cloneCarInfo["spHandling"]);
			m_HandlingSlider.sliderValue = (value - m_SliderStart[1]) / (m_SliderLength[1] - m_SliderStart[1]);
		}
	}

	/// <summary>
	/// Car 11 and owned cars hide the buy panel and trial button. For an owned car, the matching
	/// row, its model name and its id are published to SharedData as CarInfo, CarModel and CarId,
	/// which OnMainBtnClick later reads.
	/// </summary>
	public void SetBuyCarUI()
	{
		if ((IsBoughtCar() == false) && (m_CurSelectedCar != 11))
		{
			// Activating the panel recursively turns both buy buttons on, and the one that does
			// not apply is then hidden: the lock button when the level suffices, the buy button
			// otherwise.
			m_BuyCarUI.SetActiveRecursively(true);

			if (IsLevelCar() == true)
			{
				m_BuyLockBtn.SetActiveRecursively(false);
			}
			else
			{
				m_BuyBtn.SetActiveRecursively(false);
			}

			// The trial button is offered only until the car has been test-driven once.
			m_TrialRacingBtn.SetActiveRecursively(!IsTrialCar());
		}
		else
		{
			m_BuyCarUI.SetActiveRecursively(false);
			m_TrialRacingBtn.SetActiveRecursively(false);

			Hashtable cloneCarInfo = null;

			for (int i= 0 ; i < m_MyCarInfoTbl.Count ; i++)
			{
				cloneCarInfo = m_MyCarInfoTbl[i] as Hashtable;

				if (m_CurSelectedCar == Convert.ToInt32(cloneCarInfo["carid"]))
				{
					m_SharedData.setData("CarInfo", cloneCarInfo);
					m_SharedData.setData("CarModel", m_SpeedCarType[m_CurSelectedCar]);
					m_SharedData.setData("CarId", m_CurSelectedCar);
					break;
				}
			}

		}
	}

	public bool IsBoughtCar()	//구입한 차인지 체크
	{
		Hashtable cloneCarInfo = null;

		for (int i = 0 ; i < m_MyCarInfoTbl.Count ; i++)
		{
			cloneCarInfo = m_MyCarInfoTbl[i] as Hashtable;

			if (m_CurSelectedCar == Convert.ToInt32(cloneCarInfo["carid"]))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Besides answering, it fills the price label when the player's level meets the car's level,
	/// or the required-level message otherwise, so SetBuyCarUI depends on it for the visible
	/// button's text.
	/// </summary>
	public bool IsLevelCar()	//레벨 업으로 구입이 가능한가?
	{
		Hashtable cloneCarInfo = m_CarAttr[m_CurSelectedCar] as Hashtable;
		int carNeedLevel = Convert.ToInt32(cloneCarInfo["level"]);
		int userLevel = Convert.ToInt32(m_MyInfo["level"]);
		bool result;

		if (userLevel >= carNeedLevel)
		{
			m_KPointLabel.text = " " + cloneCarInfo["kpoint"];
			result = true;
		}
		else
		{
			m_LevelLabel.text = String.Format(ChangeLanguagePack.GetText(TextType.MESSAGE55), cloneCarInfo["level"], ChangeLanguagePack.GetLevelString(Convert.ToInt32(cloneCarInfo["level"])));
			result = false;
		}

		return result;
	}

	public bool IsTrialCar()	//시승을 해봤는지 체크 하자
	{
		Hashtable cloneCarInfo = null;

		for (int i = 0 ; i < m_MyTrialInfoTbl.Count ; i++)
		{
			cloneCarInfo = m_MyTrialInfoTbl[i] as Hashtable;

			if (m_CurSelectedCar == Convert.ToInt32(cloneCarInfo["carid"]))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Rereads the profile from the database before checking, so the test uses stored values. A
	/// level shortfall only logs, while a KPoint shortfall shows a popup.
	/// </summary>
	public void BuyCar()
	{
		m_MyUserInfoTbl = m_Database.GetUserInfo(userid);
		m_MyInfo = m_MyUserInfoTbl[0] as Hashtable;

		Hashtable cloneCarInfo = null;
		cloneCarInfo = m_CarAttr[m_CurSelectedCar] as Hashtable;

		String message = null;
		int uLevel = Convert.ToInt32(m_MyInfo["level"]);
		int cLevel = Convert.ToInt32(cloneCarInfo["level"]);
		int uKPoint = Convert.ToInt32(m_MyInfo["kpoint"]);
		int cKPoint = Convert.ToInt32(cloneCarInfo["kpoint"]);

		int result;

		if (uLevel < cLevel)
		{
			SMDebug.Log("level 부족");
		}
		else if (uKPoint < cKPoint)
		{
			SMDebug.Log("KPoint 부족");
			PopupBox(m_PopupBox, "K포인트가 부족합니다");
		}
		else
		{
			// New balance, e.g. 5000 held minus a 3000 price leaves 2000.
			result = uKPoint - cKPoint;			//처리된 KPoint 계산

			//계산된 KPoint 값으로 차량을 등록하고, 유저의 KPoint 값을 변동 시켜 준다.
			int buycarid = Convert.ToInt32(cloneCarInfo["carid"]);
			// The car is registered with the catalogue base stats. The balance is then saved, the
			// id queued for upload and the cached profile updated, so the info bar and buy panel
			// show the purchase.
			m_Database.AddCarToCarInfo(userid, buycarid
					, cloneCarInfo["spSpeed"].ToString(), cloneCarInfo["spHandling"].ToString(), cloneCarInfo["spAccel"].ToString(), cloneCarInfo["spArmor"].ToString()
				);

			m_Database.UpdateKPoint(userid, result);
			AddBuyCar(buycarid);
			m_MyInfo["kpoint"] = result;

			ReloadInfoBar();
			ReloadMyCarInfo();
			SetBuyCarUI();

			cloneCarInfo = m_CarAttr[m_CurSelectedCar] as Hashtable;
			// The catalogue name holds one entry per language separated by colons, chosen by the
			// current language index.
			PopupBox(m_PopupBox, String.Format("[FFB922]{0}[-]\n{1}"
				, (cloneCarInfo["globalCarname"].ToString().Split(":"[0]))[(int)ChangeLanguagePack.language]
				, TextList.GetText(118, ChangeLanguagePack.language)));
		}
	}

	/// <summary>
	/// Sets the car change flag and queues cid once; buying the same id again adds nothing.
	/// </summary>
	public void AddBuyCar(int cid)
	{
		m_ChangedCarInfo = true;

		bool exist = false;

		for (int i = 0 ; i  <  m_BuyCarArray.Count ; i++)
		{
			if (Convert.ToInt32(m_BuyCarArray[i]) == cid)
			{
				exist = true;
				break;
			}
		}

		if (!exist)
		{
			m_BuyCarArray.Add(cid);
		SMDebug.Log("Buy Car = " + cid);
		}
	}

	/// <summary>
	/// Works like AddBuyCar for cars whose parts changed; SendInfo sends this list as
	/// UpdateCarInfo.
	/// </summary>
	public void AddChangedCar(int cid)
	{
		m_ChangedCarInfo = true;

		bool exist = false;

		for (int i = 0 ; i  <  m_ChangeCarArray.Count ; i++)
		{
			if (Convert.ToInt32(m_ChangeCarArray[i]) == cid)
			{
				exist = true;
				break;
			}
		}

		if (!exist)
		{
			m_ChangeCarArray.Add(cid);
			SMDebug.Log("Changed Car = " + cid);
		}
	}

	/// <summary>
	/// Acts only for a car not yet trialled. It records the trial in the database and the upload
	/// list, sets up a race on DreamThemePark with the car's model name, and leaves through
	/// SendChangeInfo("loading") so the upload is sent before the scene changes.
	/// </summary>
	public void TrialDrive()
	{
		if (IsTrialCar() == false)
		{
			m_Database.AddToTrialInfo(userid, m_CurSelectedCar);
			m_ChangedTrialInfo = true;
			m_TrialCarArray.Add(m_CurSelectedCar);
				m_SharedData.setData("selectedMode", 1);	//경쟁 모드를 독주 모드로 유지 합니다

			m_SharedData.setData("trialMode", 1);
			if(m_SharedData.getData("TrialModel") != null) m_SharedData.removeData("TrialModel");
			m_SharedData.setData("TrialModel", m_SpeedCarType[m_CurSelectedCar]);
			SMDebug.Log("TrialDrive Car = " + m_CurSelectedCar);

			// If another stage is loaded, its object is renamed OldLoadedStage and the loadedStage
			// entry becomes DreamThemePark.
			String stageName = (string)m_SharedData.getData("loadedStage");
			if(String.Compare(stageName, "DreamThemePark") != 0 )
			{
				m_LoadedStage.transform.name = "OldLoadedStage";
				m_SharedData.setData("loadedStage", "DreamThemePark");
			}
			m_SharedData.setData("selectedStage", "DreamThemePark");
			m_SharedData.setData("nextScene", "SpeedMode");
			SendChangeInfo("loading");
		}
	}

	/// <summary>
	/// Fits part pid on the current car. For every type except 1 (the wheel column in
	/// GetDefaultPartsID), all other parts of that type for this car are switched off first, so
	/// only pid stays on; for type 1, pid is only switched on. The car is then queued as changed.
	/// </summary>
	public void SwitchPart(int pid, int partType)
	{
		if (partType != 1)
		{
			m_MyPartsInfoTbl = m_Database.GetParts(partType, m_CurSelectedCar);

			for (int i = 0 ; i < m_MyPartsInfoTbl.Count ; i++)
			{
				Hashtable clonePartsInfo = m_MyPartsInfoTbl[i] as Hashtable;

				if (pid != Convert.ToInt32(clonePartsInfo["partsno"]))
					m_CurParts.SetParts(m_CurSelectedCar, Convert.ToInt32(clonePartsInfo["partsno"]), false);
			}
		}

		m_CurParts.SetParts(m_CurSelectedCar, pid, true);

		AddChangedCar(m_CurSelectedCar);
	}

	/// <summary>
	/// Switches on the default part of one type and every other part of that type off, then queues
	/// the car as changed.
	/// </summary>
	public void SetDefaultPart(int partType)
	{
		m_MyPartsInfoTbl = m_Database.GetParts(partType, m_CurSelectedCar);

		for (int i = 0 ; i < m_MyPartsInfoTbl.Count ; i++)
		{
			Hashtable clonePartsInfo = m_MyPartsInfoTbl[i] as Hashtable;

			if (GetDefaultPartsID(partType) == Convert.ToInt32(clonePartsInfo["partsno"]))
				m_CurParts.SetParts(m_CurSelectedCar, Convert.ToInt32(clonePartsInfo["partsno"]), true);
			else
				m_CurParts.SetParts(m_CurSelectedCar, Convert.ToInt32(clonePartsInfo["partsno"]), false);

		}

		AddChangedCar(m_CurSelectedCar);
	}

	/// <summary>
	/// Restores defaults for all six part types, 0 to 5, matching GetDefaultPartsID. For types
	/// other than 1, every part is switched off and the default's keys cleared before the default
	/// is switched on.
	/// </summary>
	public void SetDefaultParts()
	{
		int allPartsNum = 6;

		for (int i = 0  ;  i  <  allPartsNum ; i++)
		{
			m_MyPartsInfoTbl = m_Database.GetParts(i, m_CurSelectedCar);

			if (i != 1)
			{
				for (int j = 0 ; j < m_MyPartsInfoTbl.Count ; j++)
				{
					Hashtable clonePartsInfo = m_MyPartsInfoTbl[j] as Hashtable;
					m_CurParts.SetParts(m_CurSelectedCar, Convert.ToInt32(clonePartsInfo["partsno"]), false);
				}

				m_CurParts.ClearPartKeys(GetDefaultPartsID(i));
			}

			m_CurParts.SetParts(m_CurSelectedCar, GetDefaultPartsID(i), true);
		}

		AddChangedCar(m_CurSelectedCar);
	}

	/// <summary>
	/// Reads the default id for a part type from this car's owned row, and unknown types fall back
	/// to the bumper column. An unowned car gets 0, except colour (type 4), which comes from the
	/// database default for that car.
	/// </summary>
	public int GetDefaultPartsID(int ptype)
	{
		int defPartsID = 0;
		int carID = 0;
		Hashtable cloneCarInfo = null;

		for (int i = 0 ; i < m_MyCarInfoTbl.Count ; i++)
		{
			cloneCarInfo = m_MyCarInfoTbl[i] as Hashtable;
			carID =  Convert.ToInt32(cloneCarInfo["carid"]);

			if (m_CurSelectedCar == carID)
			{
				switch (ptype)
				{
					case 0 : defPartsID = Convert.ToInt32(cloneCarInfo["p_bumperID"]); break;
					case 1 : defPartsID = Convert.ToInt32(cloneCarInfo["p_wheelID"]); break;
					case 2 : defPartsID = Convert.ToInt32(cloneCarInfo["p_mufflerID"]) ; break;
					case 3 : defPartsID = Convert.ToInt32(cloneCarInfo["p_spoilerID"]); break;
					case 4 : defPartsID = Convert.ToInt32(cloneCarInfo["p_colorID"]); break;
					case 5 : defPartsID = Convert.ToInt32(cloneCarInfo["p_decalID"]); break;
					default: defPartsID = Convert.ToInt32(cloneCarInfo["p_bumperID"]); break;
				}
			}
		}

		if((ptype == 4) && (IsBoughtCar() == false))
		{
			defPartsID = m_Database.GetDefaultCarColor(m_CurSelectedCar);
		}

		return defPartsID;
	}

	/// <summary>
	/// A null or empty message leaves the popup untouched; otherwise the popup needs a child named
	/// Label.
	/// </summary>
	public void PopupBox(GameObject popup, String message)
	{
		if(!String.IsNullOrEmpty(message))
		{
			UILabel messageLabel = popup.transform.FindChild("Label").gameObject.GetComponent(typeof(UILabel)) as UILabel;
			messageLabel.text = message;
			popup.SetActiveRecursively(true);
		}
	}

	/// <summary>
	/// Fills the top bar from m_MyInfo. The bar is exp over the threshold stored for the current
	/// level, e.g. 150 of 600 gives 0.25 and the text 150/600, and a threshold of 0 or less shows
	/// 0.1 instead.
	/// </summary>
	public void ReloadInfoBar()
	{
		UISlider exp_bar = GameObject.Find("/Main UI Root (2D)/UICamera/Panel - InfoBar UI/Anchor - ScreenTopLeft/Offset - ExpBar/ExpBar").GetComponent(typeof(UISlider)) as UISlider;
		UILabel exp_bar_value = GameObject.Find("/Main UI Root (2D)/UICamera/Panel - InfoBar UI/Anchor - ScreenTopLeft/Offset - ExpBar/ExpBar/ExpBarLabel").GetComponent(typeof(UILabel)) as UILabel;

		int level = Convert.ToInt32(m_MyInfo["level"]);
		// The level is used directly as an index into arrayLevelExp.
		float levelexp = m_Database.arrayLevelExp[level];
		float myexp = Convert.ToSingle(m_MyInfo["exp"]);
		exp_bar.sliderValue = (levelexp>0) ? myexp/levelexp : 0.1f;
		exp_bar_value.text = myexp.ToString() + '/' + levelexp.ToString();
		m_PlayerName.text = (string)m_MyInfo["nickname"];
		m_Level.text = String.Format(ChangeLanguagePack.GetText(TextType.LEVEL_TEXT), m_MyInfo["level"], ChangeLanguagePack.GetLevelString(Convert.ToInt32(m_MyInfo["level"])));
		m_Kpoint.text = String.Format("{0}", m_MyInfo["kpoint"]);
	}

	/// <summary>
	/// Prepares a slide for Update. Going right moves the background target by ratio times half the
	/// screen width and the projection bounds by ratio times 1.5: with an 800-pixel screen and
	/// ratio 0.25 that is 100 units, with bounds going from -1..1 to -0.625..1.375. Going left runs
	/// the same path back to camPos.
	/// </summary>
	public void StageMove(float screenShiftRatio, bool right)
	{
		Vector3 srVal = Vector3.right;
		float width = 0.5f * Screen.width;

		if(right)
		{
			m_FromPos = camPos;
			m_ToPos = camPos + (srVal * screenShiftRatio * width);
			m_FromL = -1;
			m_ToL = -1+screenShiftRatio*1.5f;
			m_FromR = 1;
			m_ToR = 1+screenShiftRatio*1.5f;
		}
		else
		{
			m_FromPos = camPos + (srVal * screenShiftRatio * width);
			m_ToPos = camPos;
			m_FromL = -1f + screenShiftRatio*1.5f;
			m_ToL = -1;
			m_FromR = 1+screenShiftRatio*1.5f;
			m_ToR = 1;
		}

		// Setting the parameter to 0 restarts the ease in Update.
		m_MoveParam = 0;
		m_IsMoveStage = true;
	}

	/// <summary>
	/// Saves CarId from SharedData as the default car (SetBuyCarUI sets it only for an owned car),
	/// destroys the carried-over music, then uploads changes and loads selectMode.
	/// </summary>
	public void OnMainBtnClick()
	{
		m_Database.UpdateDefaultCar(userid, Convert.ToInt32(m_SharedData.getData("CarId")));
		GameObject.Destroy(GameObject.Find("LoadedSound"));
		SendChangeInfo("selectMode");
	}

	/// <summary>
	/// Unowned cars get a popup, with its own message for car 11. Owned cars enter mode 1, slide
	/// the stage and open the tuning panel on its bumper page.
	/// </summary>
	public void OnTunningBtnClick()
	{
		if (IsBoughtCar() == false)
		{
			if(m_CurSelectedCar == 11)
			{
				PopupBox(m_PopupBox, TextList.GetText(194, ChangeLanguagePack.language));
			}
			else
			{
				PopupBox(m_PopupBox, TextList.GetText(113, ChangeLanguagePack.language));
			}
		}
		else
		{
			m_UIModeNum = 1;
			StageMove(0.25f, true);
			m_TunningUI.SendMessage("ActiveObj");

			m_TunningUI.SendMessage("OnBumperBtnClick");
		}
	}

	/// <summary>
	/// Same gate as tuning. Mode 2 turns the car to 210 degrees, slides the stage and has the
	/// upgrade panel load from the database and build its bars and buttons, in that order.
	/// </summary>
	public void OnUpgradeBtnClick()
	{
		if (IsBoughtCar() == false)
		{
			if(m_CurSelectedCar == 11)
			{
				PopupBox(m_PopupBox, TextList.GetText(194, ChangeLanguagePack.language));
			}
			else
			{
				PopupBox(m_PopupBox, TextList.GetText(113, ChangeLanguagePack.language));
			}
		}
		else
		{
			m_UIModeNum = 2;
			m_CurParts.rotateAnim(210.0f);

			StageMove(0.25f, true);
			m_UpgradeUI.SendMessage("ActiveObj", gameObject, SendMessageOptions.DontRequireReceiver);
			m_UpgradeUI.SendMessage("LoadInfoFromDB", gameObject, SendMessageOptions.DontRequireReceiver);
			m_UpgradeUI.SendMessage("SetUpgradeBars", gameObject, SendMessageOptions.DontRequireReceiver);
			m_UpgradeUI.SendMessage("SetUpgradeBtns", gameObject, SendMessageOptions.DontRequireReceiver);

		}
	}

	/// <summary>
	/// Saves the shown car as default only if it is owned, then uploads and loads K_Collection.
	/// </summary>
	public void OnKCollectionBtnClick()
	{
		if(IsBoughtCar() == true)
		{
			m_Database.UpdateDefaultCar(userid, m_CurSelectedCar);
		}

		SendChangeInfo("K_Collection");
	}

	/// <summary>
	/// Car 11 is refused with a popup; otherwise this works like K_Collection but loads Gallery.
	/// </summary>
	public void OnGalleryBtnClick()
	{
		if(m_CurSelectedCar == 11)
		{
			PopupBox(m_PopupBox, TextList.GetText(194, ChangeLanguagePack.language));
		}
		else
		{
			if(IsBoughtCar() == true)
			{
				m_Database.UpdateDefaultCar(userid, m_CurSelectedCar);
			}

			SendChangeInfo("Gallery");
		}
	}

	/// <summary>
	/// Drops the first child sprite of all four menu buttons to depth 0 and raises the pressed
	/// button's to 1, so it draws above the others.
	/// </summary>
	public void OnBtnPress(GameObject obj)
	{
		(m_TunningBtn.transform.GetChild(0).GetComponent(typeof(UISprite)) as UISprite).depth = 0;
		(m_UpgradeBtn.transform.GetChild(0).GetComponent(typeof(UISprite)) as UISprite).depth = 0;
		(m_KCollectionBtn.transform.GetChild(0).GetComponent(typeof(UISprite)) as UISprite).depth = 0;
		(m_GalleryBtn.transform.GetChild(0).GetComponent(typeof(UISprite)) as UISprite).depth = 0;

		(obj.transform.GetChild(0).GetComponent(typeof(UISprite)) as UISprite).depth = 1;
	}

	/// <summary>
	/// Acts only when m_Cars is set; after the step, ReloadMyCarInfo points m_MyCarInfo at the new
	/// car's row.
	/// </summary>
	public void OnLeftArrowBtnClick()
	{
		if(m_Cars)
		{
			ChangeCarType(-1);
			ReloadMyCarInfo();
		}
	}

	public void OnRightArrowBtnClick()
	{
		if(m_Cars)
		{
			ChangeCarType(1);
			ReloadMyCarInfo();
		}
	}

	public void OnBuyCarBtnClick()
	{
		BuyCar();
	}

	public void OnTrialBtnClick()
	{
		TrialDrive();
	}

	/// <summary>
	/// Reactivates the main UI and reruns the refresh for the same car.
	/// </summary>
	public void OnViewCarBackBtnClick()
	{
		if(m_Cars)
		{
			(m_MainUI.GetComponent(typeof(ActiveObjManager)) as ActiveObjManager).ActiveObj();
			ChangeCarType(0);
		}
	}

	public void OnBoastBtnClick()
	{
		SMDebug.Log("OnBoastBtnClick");

		m_L_Coupon0.text = string.Empty;
		m_L_Coupon1.text = string.Empty;
		m_L_Coupon2.text = string.Empty;
		m_L_Coupon3.text = string.Empty;
	}

	public void OnFriendBtnClick()
	{
		SMDebug.Log("OnFriendBtnClick");
	}

	public void InviteAgreeOKClick()
	{
		return;
	}

	public void SMSAuthNumReqClick()
	{
		SMDebug.Log("SMSAuthNumReqClick");
		return;
	}

	public void AuthNumCheckClick()
	{
		SMDebug.Log("AuthNumCheckClick");

		return;
	}

	public void CouponOKClick()
	{
		return;
	}

	public void OnInviteClick(String m_Name, String m_PhoneNo, FriendItem item) {
		return;
	}

	/// <summary>
	/// Round-trips the string through the EUC-KR code page, so characters it cannot encode come
	/// back as the encoder's replacement character.
	/// </summary>
	public String Hangul_euckr(String s) {
		Encoding euckr = System.Text.Encoding.GetEncoding("euc-kr");
		byte[] buf = euckr.GetBytes(s);
		return euckr.GetString(buf);
	}

	public String Hangul_UTF8(String s) {
		Encoding utf8 = System.Text.Encoding.UTF8;
		byte[] buf = utf8.GetBytes(s);
		return utf8.GetString(buf);
	}

	public void SetFriendsList()
	{
		return;
	}

	/// <summary>
	/// Packs the callback name and next scene as "ResSendInfo:next", which SendInfo splits at the
	/// colon.
	/// </summary>
	public void SendChangeInfo(String next)	//특정 상황 발생시 DB의 모든 정보를 update 시켜 준다.
	{
		SendInfo(this.gameObject,  "ResSendInfo:"+next);
	}

	/// <summary>
	/// Posts the recorded changes as one form. Every field is always added, empty when nothing
	/// changed, so each request has the same fields. List items are joined with '|', e.g. bought
	/// cars 3 and 5 give row3|row5, and each non-empty value goes through SMUtil.Encoding64.
	/// </summary>
	public void SendInfo(GameObject CBobj, String funcName) //특정 상황 발생시 DB의 모든 정보를 update 시켜 준다.
	{
		String id = (string)m_SharedData.getData("Name");
		String carinfo;
		int i;

		String serverClientURL = "http://" + m_SharedData.getData("Domain") + "/app/updateKLounge.php";
		WWWForm curForm = new WWWForm();

		curForm.AddField("id", SMUtil.Encoding64( (string)m_SharedData.getData("Name") ));
		curForm.AddField("token", SMUtil.Encoding64( (string)m_SharedData.getData("SessionKey") ));

		// An owned car other than the one shown at entry counts as a profile change.
		if (IsBoughtCar() == true && m_OrgCarNum != m_CurSelectedCar)
		{
			m_ChangedUserInfo = true;
		}

		if (m_ChangedUserInfo == true)
		{
			curForm.AddField("UserInfo", SMUtil.Encoding64(SMUtil.GetStrUserInfo2(id)));
		}
		else
		{
			curForm.AddField("UserInfo", string.Empty);
		}

		if (m_ChangedCarInfo == true) //차량 정보가 변경 된 경우
		{
			carinfo = string.Empty;

			if (m_BuyCarArray.Count > 0)
			{
				for (i = 0  ;  i  <  m_BuyCarArray.Count ; i++)
				{
					if (i > 0)
						carinfo += "|";
					carinfo += SMUtil.GetStrCarInfo2(id, Convert.ToInt32(m_BuyCarArray[i]));
				}
				SMDebug.Log("Buy CarInfo = " + carinfo);
				curForm.AddField("BuyCarInfo", SMUtil.Encoding64(carinfo));
			}
			else
			{
				curForm.AddField("BuyCarInfo", string.Empty);
			}


			carinfo = string.Empty;

			if (m_ChangeCarArray.Count > 0)
			{
				for (i = 0  ;  i  <  m_ChangeCarArray.Count ; i++)
				{
					if (i > 0)
						carinfo += "|";

					carinfo += SMUtil.GetStrCarInfo2(id, Convert.ToInt32(m_ChangeCarArray[i]));
				}
				SMDebug.Log("UpdateCarInfo = " + carinfo);
				curForm.AddField("UpdateCarInfo", SMUtil.Encoding64(carinfo));
			}
			else
			{
				curForm.AddField("UpdateCarInfo", string.Empty);
			}
		}
		else
		{
			curForm.AddField("BuyCarInfo", string.Empty);
			curForm.AddField("UpdateCarInfo", string.Empty);
		}

		carinfo = string.Empty;

		if (m_ChangedPartsInfo == true)
		{
			for (i = 0  ;  i  <  m_BuyPartsArray.Count ; i++)
			{
				if (i > 0)
					carinfo += "|";
				// Parts entries are stored as strings and are joined as they are.
				carinfo += m_BuyPartsArray[i] as String;
			}
			SMDebug.Log("PartsInfo = " + carinfo);
			curForm.AddField("PartsInfo", SMUtil.Encoding64(carinfo));
		}
		else
		{
			curForm.AddField("PartsInfo", string.Empty);
		}

		carinfo = string.Empty;

		if (m_ChangedTrialInfo == true)
		{
			for (i = 0  ;  i  <  m_TrialCarArray.Count ; i++)
			{
				if (i > 0)
					carinfo += "|";
				carinfo += m_TrialCarArray[i].ToString();
			}
			SMDebug.Log("TrialInfo = " + carinfo);
			curForm.AddField("TrialInfo", SMUtil.Encoding64(carinfo));
		}
		else
		{
			curForm.AddField("TrialInfo", string.Empty);
		}

		carinfo = string.Empty;

		if (m_ChangedColorInfo == true)
		{
			ArrayList colorInfoTbl = m_Database.GetCustomColorInfo();

			for (i = 0  ;  i  <  colorInfoTbl.Count  ;  i++)
			{
				Hashtable colorInfo = colorInfoTbl[i] as Hashtable;

				if (i > 0)
					carinfo += "|";

				int partsno = Convert.ToInt32(colorInfo["partsno"]);
				String pathname = (string)colorInfo["pathname"];
				// Each colour entry is partsno:pathname, so two entries read
				// partsno:path|partsno:path.
				carinfo += partsno.ToString() + ":" + pathname;
			}

			SMDebug.Log("ColorInfo = " + carinfo);
			curForm.AddField("ColorInfo", SMUtil.Encoding64(carinfo));
		}
		else
		{
			curForm.AddField("ColorInfo", string.Empty);
		}


		// "ResSendInfo:Gallery" gives callback ResSendInfo and next Gallery; a name without a
		// colon adds no next entry.
		String[] funcs = funcName.Split(":"[0]);
		Hashtable hash = new Hashtable();
		hash.Add("form", curForm);
		if(funcs.Length > 1) hash.Add("next", funcs[1]);

		// Each request adds a new SMwww component to this object, and its coroutine posts the form
		// and then calls funcs[0] on CBobj.
		SMwww cb = gameObject.AddComponent(typeof(SMwww)) as SMwww;
		cb.StartCoroutine(cb.PostWWW2(serverClientURL, hash, CBobj, funcs[0]) );
	}

	/// <summary>
	/// On a transport error this only logs, and the scene stays. Otherwise the body is
	/// URL-unescaped as UTF-8, and a first colon field of -1 is logged as an error, but the next
	/// scene, when one was passed, still loads.
	/// </summary>
	public void ResSendInfo(Hashtable para)
	{
		WWW curWWW = para["www"] as WWW;
		if (curWWW.error != null) {
			SMDebug.Log("ResSendInfo Error = " + curWWW.error);
		} else {
			var uf8str= WWW.UnEscapeURL(curWWW.text, System.Text.Encoding.UTF8);
			String[] strArray = uf8str.Split(":"[0]);
			if (strArray[0].Equals("-1")) SMDebug.Log("ResSendInfo Error = " + uf8str);

			String next = para["next"] as String;
			if (next != null) {
				SMDebug.Log("ResSendInfo Next Scene = " + next);
				Application.LoadLevel(next);
			}
		}

	}

}
