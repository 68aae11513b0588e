using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Helpers every screen calls: timers, sounds, dialogs, object search, the network mode, and the user
/// and car strings sent to the server and to the other players.
/// </summary>
public class SMUtil
{
	/// <summary>
	/// Background music volume, 0 to 1, given to each screen's music source.
	/// </summary>
	public static float musicVolume = 1f;

	private static string[] colCarInfo = "carid|p_bumperID|p_wheelID|p_mufflerID|p_spoilerID|p_colorID|p_decalID".Split('|');

	/// <summary>
	/// Adds an SMTimer to go that sends msg (with obj unless it is null) after time seconds; the timer
	/// stays on go, so it can be Reset or destroyed by the caller.
	/// </summary>
	public static SMTimer MakeTimer(GameObject go, float time, string msg, object obj)
	{
		SMTimer timer = (SMTimer)go.AddComponent(typeof(SMTimer));
		timer.Reset(time, msg, obj);
		return timer;
	}

	/// <summary>
	/// Sends msg to go once after time seconds; the timer then removes itself.
	/// </summary>
	public static void Callback(GameObject go, float time, string msg)
	{
		MakeTimer(go, time, msg, null).destroyOnFinish = true;
	}

	public static void PlayOneTime(GameObject go, AudioClip clip)
	{
		PlayOneTime(go, clip, Vector3.zero, 1f);
	}

	/// <summary>
	/// Plays clip once at go's position moved by pos.
	/// </summary>
	public static void PlayOneTime(GameObject go, AudioClip clip, Vector3 pos, float volume)
	{
		if (clip != null)
			AudioSource.PlayClipAtPoint(clip, go.transform.position + pos, volume);
	}

	public static void VibrateDevice()
	{
#if UNITY_ANDROID || UNITY_IPHONE
		Handheld.Vibrate();
#endif
	}

	/// <summary>
	/// Instantiates the dialog prefab Resources/name; null when there is none.
	/// </summary>
	public static GameObject MakeDlg(string name)
	{
		UnityEngine.Object prefab = Resources.Load(name, typeof(GameObject));
		if (prefab == null)
			return null;
		return (GameObject)UnityEngine.Object.Instantiate(prefab);
	}

	/// <summary>
	/// The Back key: cancels the open yes/no popup, or confirms the open info or network popup.
	/// Returns the popup handled, or null when none is open.
	/// </summary>
	public static GameObject escapeKey()
	{
		PopupUIYN popupYN = (PopupUIYN)UnityEngine.Object.FindObjectOfType(typeof(PopupUIYN));
		if (popupYN)
		{
			popupYN.OnCancelBtnClick();
			return popupYN.gameObject;
		}
		PopupInfo popupInfo = (PopupInfo)UnityEngine.Object.FindObjectOfType(typeof(PopupInfo));
		if (popupInfo)
		{
			popupInfo.OnOKBtnClick();
			return popupInfo.gameObject;
		}
		PopupUI popupUI = (PopupUI)UnityEngine.Object.FindObjectOfType(typeof(PopupUI));
		if (popupUI)
		{
			popupUI.StartCoroutine(popupUI.OnBtnOKClick());
			return popupUI.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Hides the race dialogs (pause, confirm, quit) before the result shows.
	/// </summary>
	public static void cancelDialog()
	{
		foreach (Type type in new Type[] { typeof(PauseDialog), typeof(ConfirmDialog), typeof(QuitDialog) })
			foreach (Component dialog in UnityEngine.Object.FindObjectsOfType(type))
				dialog.gameObject.SetActiveRecursively(false);
	}

	public static GameObject findObjByName(string name, bool includeInactive)
	{
		if (!includeInactive)
			return GameObject.Find(name);
		foreach (GameObject go in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
			if (go.name == name)
				return go;
		return null;
	}

	public static GameObject findChildWithTag(string tag, GameObject root)
	{
		ArrayList found = findChildArrayWithTag(tag, root);
		return found.Count > 0 ? (GameObject)found[0] : null;
	}

	/// <summary>
	/// root and its descendants that carry tag, depth first, so [0] is the first one found.
	/// </summary>
	public static ArrayList findChildArrayWithTag(string tag, GameObject root)
	{
		ArrayList found = new ArrayList();
		if (root.tag == tag)
			found.Add(root);
		for (int i = 0; i < root.transform.childCount; i++)
			found.AddRange(findChildArrayWithTag(tag, root.transform.GetChild(i).gameObject));
		return found;
	}

	public static string getField(string s, string sep, int idx)
	{
		string[] fields = s.Split(new string[] { sep }, StringSplitOptions.None);
		return idx < fields.Length ? fields[idx] : string.Empty;
	}

	public static bool isWIFIGame()
	{
		return GameObject.Find("/NetConnection/WifiNetwork") != null;
	}

	public static bool isONLINEGame()
	{
		return GameObject.Find("/NetConnection/OnlineNetwork") != null;
	}

	public static bool isNetworkGame()
	{
		return isWIFIGame() || isONLINEGame();
	}

	/// <summary>
	/// The stage kept from the room ("LoadedStage") becomes "OldLoadedStage", which the loading scene
	/// removes before it loads the chosen stage (SharedData "selectedStage").
	/// </summary>
	public static void ResetPreSelectedStage()
	{
		GameObject stage = GameObject.Find("LoadedStage");
		if (stage != null)
			stage.name = "OldLoadedStage";
	}

	public static void SetActiveCarWheelCollider(GameObject car, bool on)
	{
		foreach (WheelCollider wheel in car.GetComponentsInChildren(typeof(WheelCollider)))
			wheel.enabled = on;
	}

	/// <summary>
	/// Keeps a display car still: its bodies stop reacting to forces and gravity.
	/// </summary>
	public static void HoldCar(GameObject car)
	{
		foreach (Rigidbody body in car.GetComponentsInChildren(typeof(Rigidbody)))
			body.isKinematic = true;
	}

	public static UnityScript.Lang.Array RandomizeArray(UnityScript.Lang.Array arr)
	{
		UnityScript.Lang.Array result = new UnityScript.Lang.Array();
		for (int i = 0; i < arr.length; i++)
			result.Add(arr[i]);
		for (int i = result.length - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			object tmp = result[i];
			result[i] = result[j];
			result[j] = tmp;
		}
		return result;
	}

	/// <summary>
	/// The elements joined by ',' (the result travels inside ':'-separated messages).
	/// </summary>
	public static string ArrayToString(UnityScript.Lang.Array arr)
	{
		string result = string.Empty;
		for (int i = 0; i < arr.length; i++)
			result += (i > 0 ? "," : string.Empty) + arr[i];
		return result;
	}

	public static string Encoding64(string s)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? string.Empty));
	}

	public static string Md5(string s)
	{
		byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(s ?? string.Empty));
		return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
	}

	/// <summary>
	/// The player's phone number, as given with the SMS invite agreement; empty when none was given.
	/// </summary>
	public static string GetMyPhoneNo()
	{
		GameObject sharedData = GameObject.Find("/SharedData");
		if (sharedData == null)
			return string.Empty;
		return ((kRacingDB)sharedData.GetComponent(typeof(kRacingDB))).ReadPhoneNo();
	}

	/// <summary>
	/// The user's userinfo_tbl row for the server, in the field order kRacingDB.AddLoginUser reads
	/// (the password field is left empty).
	/// </summary>
	public static string GetStrUserInfo2(string userid)
	{
		Hashtable user = (Hashtable)GetDB().GetUserInfo(userid)[0];
		return Fields(user, "userid;username;nickname;;kpoint;exp;level;usertype;defaultcarid;mission", ";");
	}

	/// <summary>
	/// One car of the user for the server, in the field order kRacingDB.AddLoginCars reads.
	/// </summary>
	public static string GetStrCarInfo2(string userid, int carid)
	{
		ArrayList cars = GetDB().GetSelectedCarInfo(carid, userid);
		if (cars.Count == 0)
			return string.Empty;
		Hashtable car = (Hashtable)cars[0];
		return Fields(car, "carid;p_bumperID;p_wheelID;p_mufflerID;p_spoilerID;p_decalID;p_colorID;speed;handling;accel;armor;add_speed;add_handling;add_accel;add_armor;upSpeedLevel;upHandlingLevel;upAccelLevel;upArmorLevel;carColor", ";");
	}

	/// <summary>
	/// The user and their default car as one token for the other players: ','-separated escaped
	/// fields, so it holds no ':', '/' or '#'.
	/// </summary>
	public static string GetStrUserCarInfo(string userid)
	{
		kRacingDB db = GetDB();
		Hashtable user = (Hashtable)db.GetUserInfo(userid)[0];
		Hashtable car = (Hashtable)db.GetDefaultCarInfo(userid)[0];
		return Fields(user, "userid,nickname,defaultcarid", ",") + "," + Fields(car, string.Join(",", colCarInfo) + ",carColor", ",");
	}

	/// <summary>
	/// The inverse of GetStrUserCarInfo: "htUserInfo" (userid, nickname also as "Nick", defaultcarid)
	/// and, with withCarInfo, "htCarInfo" (carid and the part ids as int, carColor).
	/// </summary>
	public static Hashtable SetStrUserCarInfo(string token, bool withCarInfo)
	{
		string[] f = token.Split(',');
		for (int i = 0; i < f.Length; i++)
			f[i] = Uri.UnescapeDataString(f[i]);
		Hashtable user = new Hashtable();
		user["userid"] = f[0];
		user["nickname"] = f[1];
		user["Nick"] = f[1];
		user["defaultcarid"] = int.Parse(f[2]);
		Hashtable result = new Hashtable();
		result["htUserInfo"] = user;
		if (withCarInfo)
		{
			Hashtable car = new Hashtable();
			for (int i = 0; i < colCarInfo.Length; i++)
				car[colCarInfo[i]] = int.Parse(f[3 + i]);
			car["carColor"] = f[3 + colCarInfo.Length];
			result["htCarInfo"] = car;
		}
		return result;
	}

	private static string Fields(Hashtable row, string columns, string sep)
	{
		string[] names = columns.Split(sep[0]);
		for (int i = 0; i < names.Length; i++)
		{
			string value = names[i].Length > 0 ? Convert.ToString(row[names[i]], CultureInfo.InvariantCulture) : string.Empty;
			names[i] = sep == "," ? Uri.EscapeDataString(value) : value;
		}
		return string.Join(sep, names);
	}

	private static kRacingDB GetDB()
	{
		return (kRacingDB)GameObject.Find("/SharedData").GetComponent(typeof(kRacingDB));
	}
}
