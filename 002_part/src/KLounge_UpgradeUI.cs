using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The lounge's stat upgrade panel (KLounge_MainUI.m_UpgradeUI). Its four bars are speed,
/// handling, accel and armor (UpgradeBar types 0-3); UpgradeBtns 0-3 add one level to a bar, 4
/// spends the K-points and stores the levels, 5 drops the pending levels.
/// </summary>
[Serializable]
public class KLounge_UpgradeUI : MonoBehaviour
{
	public KLounge_MainUI m_MainUIScript;
	public UpgradeBar[] m_UpgradeBars;
	public UILabel m_KpointLabel;
	public SharedData m_SharedData;
	public kRacingDB m_Database;
	public string userid;
	public int m_CurSelectedCar;

	private Hashtable m_CarInfo;
	private Hashtable m_UpgradeData;
	private int m_UserKpoint;
	private string[] m_LevelCol = { "upSpeedLevel", "upHandlingLevel", "upAccelLevel", "upArmorLevel" };
	private string[] m_ValueCol = { "speed", "handling", "accel", "armor" };
	// Bar length limits, the same as the lounge's stat sliders.
	private float[] m_LimitVal = { 145f, 40f, 15f, 1700f };

	public virtual void LoadInfoFromDB(GameObject mainUI)
	{
		m_MainUIScript = (KLounge_MainUI)mainUI.GetComponent(typeof(KLounge_MainUI));
		GameObject go = GameObject.Find("/SharedData");
		m_SharedData = (SharedData)go.GetComponent(typeof(SharedData));
		m_Database = (kRacingDB)go.GetComponent(typeof(kRacingDB));
		userid = (string)m_SharedData.getData("Name");
		m_CurSelectedCar = m_MainUIScript.m_CurSelectedCar;
		m_CarInfo = (Hashtable)m_Database.GetSelectedCarInfo(m_CurSelectedCar, userid)[0];
		m_UpgradeData = (Hashtable)m_Database.GetUpgradeTableForCar(m_CurSelectedCar)[0];
		m_UserKpoint = Convert.ToInt32(((Hashtable)m_Database.GetUserInfo(userid)[0])["kpoint"]);
	}

	public virtual void SetUpgradeBars()
	{
		for (int i = 0; i < m_UpgradeBars.Length; i++)
		{
			SetBarValue(i);
			m_UpgradeBars[i].Init(true);
		}
	}

	public virtual void SetBarValue(int i)
	{
		m_UpgradeBars[i].SetValue(i, Convert.ToInt32(m_CarInfo[m_LevelCol[i]]), Convert.ToSingle(m_CarInfo[m_ValueCol[i]]), m_LimitVal[i], m_UpgradeData);
		m_UpgradeBars[i].SetUserKpoint(m_UserKpoint);
	}

	public virtual void SetUpgradeBtns()
	{
		m_KpointLabel.text = string.Format("{0}", m_UserKpoint - m_UpgradeBars[0].GetUseKpoint());
	}

	public virtual void OnUpgradeBtnClick(int index)
	{
		if (index < m_UpgradeBars.Length)
		{
			// Plus: 0 added, 1 too few K-points, 2 at the top level, 3 still moving.
			if (m_UpgradeBars[index].Plus() == 1)
				m_MainUIScript.PopupBox(m_MainUIScript.m_PopupBox, ChangeLanguagePack.GetText(TextType.MESSAGE21));
		}
		else if (index == m_UpgradeBars.Length)
			Upgrade();
		else
		{
			for (int i = 0; i < m_UpgradeBars.Length; i++)
				m_UpgradeBars[i].Init(false);
		}
		SetUpgradeBtns();
	}

	public virtual void Upgrade()
	{
		int used = m_UpgradeBars[0].GetUseKpoint();
		if (used <= 0)
			return;
		UpgradeBar[] b = m_UpgradeBars;
		m_Database.UpdateCarInfoLV(b[0].GetLevel(), b[1].GetLevel(), b[2].GetLevel(), b[3].GetLevel(),
			Mathf.RoundToInt(b[0].GetValue()), Mathf.RoundToInt(b[1].GetValue()), Mathf.RoundToInt(b[2].GetValue()), Mathf.RoundToInt(b[3].GetValue()),
			userid, m_CurSelectedCar);
		m_UserKpoint -= used;
		m_Database.UpdateKPoint(userid, m_UserKpoint);
		m_MainUIScript.m_MyInfo["kpoint"] = m_UserKpoint;
		m_MainUIScript.ReloadInfoBar();
		m_MainUIScript.AddChangedCar(m_CurSelectedCar);
		m_MainUIScript.UpdateStatusBar();
		// The bars take the stored values and grow the bought amount into them.
		LoadInfoFromDB(m_MainUIScript.gameObject);
		for (int i = 0; i < b.Length; i++)
		{
			SetBarValue(i);
			b[i].Upgrade();
		}
	}
}
