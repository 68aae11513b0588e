using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The older HUD garage on "/Cameras/GUI Camera": reads presses on the HUD by raycast and hands
/// them to KLounge_SubTuneUI ("/HUD/TuneUI"), fills its tuning lists from the parts database,
/// buys, attaches and detaches parts on the chosen car and stores them for the user; the header
/// bar (KLounge_Bar) shows the user's name, level and K-points.
/// </summary>
[Serializable]
public class KLoungeMain : MonoBehaviour
{
	public GameObject m_T_BackBtn;
	public GameObject m_T_PrevBtn;
	public GameObject m_T_NextBtn;
	public GameObject m_PopupOKBtn;
	public GameObject m_T_BumperBtn;
	public GameObject m_T_WheelBtn;
	public GameObject m_T_MufflerBtn;
	public GameObject m_T_SpoilerBtn;
	public GameObject m_T_ColorBtn;
	public GameObject m_T_DecalBtn;
	public GameObject m_T_BuyItemBtn;
	public GameObject m_T_AttachItemBtn;
	public GameObject m_T_DettachItemBtn;
	public GameObject m_PopupBox;
	public Camera m_MainCamera;
	public KLounge_Bar m_KLoungeBar;
	public AudioClip m_ButtonClickSound;
	public AudioClip m_CarClickSound;

	public GameObject m_OldSelectedBtn;
	public float m_OldPosX;
	public bool m_IsScroll = false;
	public bool CarViewMode = false;
	public CarParts m_CurParts;
	public SharedData m_SharedData;
	public kRacingDB m_Database;
	public string userid;
	public int m_CurSelectCar;
	public Button3 m_CurItemBtn;

	private KLounge_SubTuneUI m_TuneUI;
	private Hashtable m_MyInfo;
	private Hashtable m_MyCarInfo;
	private ArrayList m_MyPartsInfo;
	private GameObject m_PressedObj;
	private bool m_IsTuneMode = false;
	private Vector3 m_CamOrgPos;
	private Vector3 m_CamTarget;
	private string[] colPartID = "p_bumperID|p_wheelID|p_mufflerID|p_spoilerID|p_colorID|p_decalID".Split('|');

	public virtual void Start()
	{
		GameObject go = GameObject.Find("/SharedData");
		m_SharedData = (SharedData)go.GetComponent(typeof(SharedData));
		m_Database = (kRacingDB)go.GetComponent(typeof(kRacingDB));
		userid = (string)m_SharedData.getData("Name");
		m_CurSelectCar = Convert.ToInt32(m_SharedData.getData("GalleryId"));
		m_TuneUI = (KLounge_SubTuneUI)GameObject.Find("/HUD/TuneUI").GetComponent(typeof(KLounge_SubTuneUI));
		m_TuneUI.setParentUI(gameObject);
		m_CamOrgPos = m_MainCamera.transform.position;
		m_CamTarget = m_CamOrgPos;

		ReloadMyCarInfo();
		for (int i = 0; i < colPartID.Length; i++)
		{
			if (GetCarPartID(i) > 0)
				SetParts(GetCarPartID(i), true);
		}
		MoveCam(0.25f);
	}

	public virtual void Update()
	{
		m_MainCamera.transform.position = Vector3.Lerp(m_MainCamera.transform.position, m_CamTarget, Mathf.Min(1f, Time.deltaTime * 8));

		if (Input.GetMouseButtonDown(0))
		{
			m_PressedObj = PickObject(Input.mousePosition);
			if (m_PressedObj != null)
				m_TuneUI.OnInputBeginTuningUI(m_PressedObj, Input.mousePosition);
		}
		else if (Input.GetMouseButtonUp(0) && (m_PressedObj != null || m_IsScroll))
		{
			GameObject obj = PickObject(Input.mousePosition);
			// Tab buttons stay lit until another tab is chosen; any other pressed button is let go.
			if (m_OldSelectedBtn != null && Array.IndexOf(GetTabBtns(), m_OldSelectedBtn) < 0)
			{
				Button btn = (Button)m_OldSelectedBtn.GetComponent(typeof(Button));
				btn.ButtonOff();
				btn.SetButtonScale(1.0f);
			}
			if (obj != null && obj == m_PopupOKBtn)
				m_PopupBox.SetActiveRecursively(false);
			else if (obj != null && obj.transform.root == m_CurParts.transform.root && !CarViewMode)
				CarViewClick();
			else
				m_TuneUI.OnInputEndTunningUI(obj, Input.mousePosition);
			m_PressedObj = null;
		}
	}

	/// <summary>
	/// The HUD object under the screen point, else the car seen through the car camera.
	/// </summary>
	public virtual GameObject PickObject(Vector2 pos)
	{
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(camera.ScreenPointToRay(pos), out hit) || Physics.Raycast(m_MainCamera.ScreenPointToRay(pos), out hit))
			return hit.collider.gameObject;
		return null;
	}

	/// <summary>
	/// The HUD is laid out one world unit a pixel, so the camera that shows it and the lists sees
	/// half the screen height.
	/// </summary>
	public virtual void SetupScrollCam()
	{
		camera.orthographicSize = Screen.height * 0.5f;
	}

	/// <summary>
	/// Switches between the car view and the tuning view: the car camera slides by ratio of the
	/// screen width and the tuning HUD is shown on the current tab.
	/// </summary>
	public virtual void MoveCam(float ratio)
	{
		m_IsTuneMode = !m_IsTuneMode;
		m_CamTarget = m_IsTuneMode ? m_CamOrgPos + Vector3.right * (ratio * Screen.width) : m_CamOrgPos;
		m_TuneUI.show(m_IsTuneMode);
		if (m_IsTuneMode)
		{
			m_TuneUI.MoveCam();
			ActiveTuneBtn(m_TuneUI.getTuningMode());
		}
	}

	/// <summary>
	/// A tap on the car shows it whole (the tuning list is hidden); Back brings the list again.
	/// </summary>
	public virtual void CarViewClick()
	{
		CarViewMode = !CarViewMode;
		m_TuneUI.showCurrentTuneMode(!CarViewMode);
	}

	public virtual GameObject[] GetTabBtns()
	{
		return new GameObject[] { m_T_BumperBtn, m_T_WheelBtn, m_T_MufflerBtn, m_T_SpoilerBtn, m_T_ColorBtn, m_T_DecalBtn };
	}

	public virtual void ActiveTuneBtnOff()
	{
		GameObject[] tabs = GetTabBtns();
		for (int i = 0; i < tabs.Length; i++)
		{
			Button btn = (Button)tabs[i].GetComponent(typeof(Button));
			btn.ButtonOff();
			btn.SetButtonScale(1.0f);
			Vector3 p = tabs[i].transform.position;
			p.z = 0;
			tabs[i].transform.position = p;
		}
	}

	/// <summary>
	/// Shows tab 0-5 (bumper, wheel, muffler, spoiler, colour, decal) and fills its list with the
	/// car's parts of that type; the part stored for the car starts chosen.
	/// </summary>
	public virtual void ActiveTuneBtn(int tab)
	{
		ActiveTuneBtnOff();
		((Button)GetTabBtns()[tab].GetComponent(typeof(Button))).ButtonOn();
		m_TuneUI.showCurrentTuneMode(false);
		for (int i = 0; i < 6; i++)
			m_TuneUI.showTuneMode(i, false);
		m_TuneUI.setTuningMode(tab);
		m_TuneUI.setColorDepth(0);
		m_TuneUI.showCurrentTuneMode(true);
		// Colours and decals have their own change and reset buttons where buy, attach and detach sit.
		m_T_BuyItemBtn.SetActiveRecursively(tab < 4);
		m_T_AttachItemBtn.SetActiveRecursively(tab < 4);
		m_T_DettachItemBtn.SetActiveRecursively(tab < 4);

		ArrayList rows = m_Database.GetParts(tab, m_CurSelectCar);
		GameObject[] btns = m_TuneUI.GetScrollBtns(tab);
		int curID = GetCarPartID(tab);
		m_CurItemBtn = null;
		m_TuneUI.tuneSubMode = -1;
		if (tab == 5)
			m_TuneUI.ClearDecalStrings();
		for (int i = 0; i < btns.Length && i < rows.Count; i++)
		{
			Hashtable row = (Hashtable)rows[i];
			Button3 b = (Button3)btns[i].GetComponent(typeof(Button3));
			b.SetItemData(row);
			b.SetDefault(b.GetItemID() == curID);
			b.SetActive(b.GetItemID() == curID);
			if (b.IsActive())
			{
				m_CurItemBtn = b;
				m_TuneUI.tuneSubMode = i + tab * 100;
			}
			if (tab == 4)
			{
				m_TuneUI.SetColor(i, (string)row["pathname"]);
				((ExText)btns[i].transform.parent.FindChild("txtDesc").GetComponent(typeof(ExText)))._userStr = ((string)row["name"]).Split(':')[0];
			}
			else if (tab == 5)
				m_TuneUI.AddDecalString((string)row["pathname"]);
		}
		m_TuneUI.SetTouchScroll(tab);
		if (btns.Length > 0)
			m_TuneUI.GetTouchScroll().SetList(btns[0].transform.parent.parent.gameObject);
	}

	public virtual void ReloadMyCarInfo()
	{
		m_MyInfo = (Hashtable)m_Database.GetUserInfo(userid)[0];
		m_MyCarInfo = (Hashtable)m_Database.GetSelectedCarInfo(m_CurSelectCar, userid)[0];
		m_MyPartsInfo = m_Database.GetPartInfo(userid);
		if (m_KLoungeBar != null)
		{
			int level = Convert.ToInt32(m_MyInfo["level"]);
			m_KLoungeBar.SetUserName((string)m_MyInfo["nickname"]);
			m_KLoungeBar.SetUserLevel(string.Format(ChangeLanguagePack.GetText(TextType.LEVEL_TEXT), level, ChangeLanguagePack.GetLevelString(level)));
			m_KLoungeBar.SetKPoint(string.Format("{0}", m_MyInfo["kpoint"]));
		}
	}

	public virtual int GetCarPartID(int ptype)
	{
		return Convert.ToInt32(m_MyCarInfo[colPartID[ptype]]);
	}

	public virtual bool IsBoughtPart(int pid)
	{
		for (int i = 0; i < m_MyPartsInfo.Count; i++)
		{
			if (pid == Convert.ToInt32(((Hashtable)m_MyPartsInfo[i])["partsno"]))
				return true;
		}
		return false;
	}

	public virtual void SetParts(int pid, bool active)
	{
		m_CurParts.SetParts(m_CurSelectCar, pid, active);
	}

	public virtual void ClearPartKeys(int pid)
	{
		m_CurParts.ClearPartKeys(pid);
	}

	public virtual void UpdateUserColor(int idx, Color color)
	{
		m_Database.UpdateUserColor(m_CurSelectCar, idx, color);
	}

	/// <summary>
	/// Buys the chosen list entry with K-points: refused below its level or with too few points,
	/// otherwise the points go down, the part is the user's and it is attached.
	/// </summary>
	public virtual void BuyItemClick()
	{
		if (m_CurItemBtn == null || !m_CurItemBtn.IsActive())
			return;
		Hashtable row = m_CurItemBtn.GetItemData();
		int pid = m_CurItemBtn.GetItemID();
		if (!IsBoughtPart(pid))
		{
			int level = Convert.ToInt32(row["level"]);
			int kpoint = Convert.ToInt32(m_MyInfo["kpoint"]);
			if (Convert.ToInt32(m_MyInfo["level"]) < level)
			{
				ShowPopup(string.Format(ChangeLanguagePack.GetText(TextType.MESSAGE56), level, ChangeLanguagePack.GetLevelString(level)));
				return;
			}
			if (kpoint < Convert.ToInt32(row["kpoint"]))
			{
				ShowPopup(ChangeLanguagePack.GetText(TextType.MESSAGE21));
				return;
			}
			m_Database.UpdateKPoint(userid, kpoint - Convert.ToInt32(row["kpoint"]));
			m_Database.AddToPart(userid, pid, Convert.ToInt32(row["partstype"]), ((string)row["name"]).Split(':')[0]);
			ReloadMyCarInfo();
		}
		AttachItemClick(true);
	}

	/// <summary>
	/// Stores the chosen list entry as the car's part of its type (attach) or takes it off. Parts
	/// 0-3 must be bought first; colours and decals are free.
	/// </summary>
	public virtual void AttachItemClick(bool attach)
	{
		if (m_CurItemBtn == null)
			return;
		int pid = m_CurItemBtn.GetItemID();
		if (attach && Convert.ToInt32(m_CurItemBtn.GetItemData()["partstype"]) < 4 && !IsBoughtPart(pid))
		{
			SMDebug.Log("Part not bought: " + pid);
			return;
		}
		m_Database.UpdateCarInfo(pid, userid, m_CurSelectCar, attach);
		SetParts(pid, attach);
		m_CurItemBtn.SetDefault(attach);
		m_CurItemBtn.SetActive(attach);
		ReloadMyCarInfo();
	}

	public virtual void ShowPopup(string message)
	{
		m_PopupBox.SetActiveRecursively(true);
		((ExText)m_PopupBox.GetComponent(typeof(ExText))).SetText(message);
	}
}
