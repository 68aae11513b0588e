/*
 * Wraps the game's HTTP calls to its web server as Unity coroutines: each request method builds a
 * URL on a domain from the /SharedData object (or SMServer's "www" address), fills a query string
 * or a WWWForm, and starts getWWW, PostWWW, PostWWW2 or PostWWW3. Results go back through
 * SendMessage to the named method on the caller's GameObject, with DontRequireReceiver, so a
 * missing handler raises no error. getWWW passes the unescaped body, or an empty string on error.
 * PostWWW and PostWWWLogin prefix the reply with "-1#" or "0#", and show a network-error popup on
 * transport failure or on a "-1:-1" or "-1:-2" reply. PostWWW2 hands the caller's Hashtable back
 * with the WWW added, and PostWWW3 sends without a callback.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class SMwww : MonoBehaviour
{
	/// <summary>
	/// Reads "PhoneMD5" from the SharedData component on the root-level /SharedData object and
	/// returns it passed through SMUtil.Encoding64. It returns an empty string when the object is
	/// absent or the stored value is null or empty. The POST coroutines below send this value as
	/// the PhoneID field.
	/// </summary>
	public virtual string GetPhoneMD5() {
		GameObject sharedData = GameObject.Find ("/SharedData");
		string phoneMD5 = string.Empty;
		if (sharedData) {
			SharedData sData = (SharedData)sharedData.GetComponent (typeof(SharedData));
			string tmp = (string)sData.getData ("PhoneMD5");
			if (!String.IsNullOrEmpty (tmp))
				phoneMD5 = SMUtil.Encoding64 (tmp);
		}
		return phoneMD5;
	}

	/// <summary>
	/// Returns the stored "Name" value, or the literal "Unknown" when /SharedData is absent or the
	/// name is null or empty. PostWWW, PostWWW2 and PostWWW3 use it as the user part of the Basic
	/// Authorization header.
	/// </summary>
	public virtual string GetID() {
		GameObject sharedData = GameObject.Find ("/SharedData");
		string uID = "Unknown";
		if (sharedData) {
			SharedData sData = (SharedData)sharedData.GetComponent (typeof(SharedData));
			string tmpId = (string)sData.getData ("Name");
			if (!String.IsNullOrEmpty (tmpId))
				uID = tmpId;
		}
		return uID;
	}

	public virtual string getDomain() {
		GameObject sharedData = GameObject.Find ("/SharedData");
		string domain = null;
		if (sharedData) {
			SharedData sData = (SharedData)sharedData.GetComponent (typeof(SharedData));
			// The sData test also covers a missing component, because a null Unity object converts
			// to false.
			if (sData && RuntimeServices.ToBool (sData.getData ("Domain"))) {
				domain = (string)sData.getData ("Domain");
				return domain;
			}
		}
		domain = SMServer.Instance().getServerIP("www") + ":" + SMServer.Instance ().getServerPORT ("www");
		
		return domain;
	}
	
	public virtual void getAward(string userid, GameObject CBobj, string funcName)
	{
		string url;
		
		// The user id is URL-escaped as UTF-8, so spaces, '&' or non-ASCII characters stay inside
		// the userid parameter.
		url = "http://" + getDomain() + "/app/getAward.php?userid=" + WWW.EscapeURL(userid, System.Text.Encoding.UTF8);
		StartCoroutine (getWWW (url, CBobj, funcName));
	}

	public virtual void getAttendance(string userid, GameObject CBobj, string funcName)
	{
		string url;
		
		url = "http://" + getDomain() + "/app/getAttendance.php?userid=" + WWW.EscapeURL(userid, System.Text.Encoding.UTF8);
		StartCoroutine (getWWW (url, CBobj, funcName));
	}

	public virtual void getTodayEvent(GameObject CBobj, string funcName)
	{
		string url;
		
		url = "http://" + getDomain() + "/app/getTodayEvent.php";
		StartCoroutine (getWWW (url, CBobj, funcName));
	}
	
	

	public virtual void getBonusFactor(GameObject CBobj, string funcName)
	{
		string url;
		
		url = "http://" + getDomain() + "/app/getBonusFactor.php";
		StartCoroutine (getWWW (url, CBobj, funcName));
	}
	
	public virtual void getRank(GameObject CBobj, string funcName)
	{
		string url;
		url = "http://" + getDomain() + "/app/getRank.php";
		StartCoroutine (getWWW(url, CBobj, funcName));
	}
	
	public virtual void getRank(string start, string end, GameObject CBobj, string funcName)
	{
		string url;
		// start and end are concatenated without escaping, so callers must pass values that are
		// already valid in a query string, such as plain numbers.
		url = "http://" + getDomain() + "/app/getRank.php?start="+start+"&end="+end;
		StartCoroutine (getWWW(url, CBobj, funcName));
	}
	
	public virtual void getPingLimit(GameObject CBobj, string funcName)
	{
		string url;
		url = "http://" + getDomain() + "/app/getPingLimit.php";
		StartCoroutine (getWWW(url, CBobj, funcName));
	}

	public virtual void sendPingCheckFailLog(string ip, string ping, GameObject CBobj, string funcName)
	{
		// Each field is passed through SMUtil.Encoding64 before it is added. PostWWW then appends
		// PhoneID and the Authorization header, so this method supplies only the request-specific
		// fields.
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent (typeof(SharedData));
		string id = (string)sData.getData("Name");
		string url = "http://" + getDomain() + "/app/sendPingCheckFailLog.php";
		WWWForm form = new WWWForm ();
		form.AddField ("id", SMUtil.Encoding64 (id));
		form.AddField ("ip", SMUtil.Encoding64 (ip));
		form.AddField ("ping", SMUtil.Encoding64 (ping));
		StartCoroutine (PostWWW (url, form, CBobj, funcName));
	}
	
	public virtual void getRankByIndex(string start, string number, GameObject CBobj, string funcName)
	{
		string url;
		// start and number go into the query unescaped, in the same way as the ranged getRank
		// overload.
		url = "http://" + getDomain() + "/app/getRankByIndex.php?start="+start+"&number="+number;
		StartCoroutine (getWWW(url, CBobj, funcName));
	}
	
	public virtual void getRankByID(string userid, GameObject CBobj, string funcName)
	{
		string url;
		url = "http://" + getDomain() + "/app/getRankByID.php?uid="+WWW.EscapeURL(userid, System.Text.Encoding.UTF8);
		StartCoroutine (getWWW(url, CBobj, funcName));
	}

	public virtual void getRankNum(GameObject CBobj, string funcName) {
		string url = "http://" + getDomain() + "/app/getRankNum.php";
		StartCoroutine (getWWW (url, CBobj, funcName));
	}
	
	public virtual void getVersion(string ver, string os, GameObject CBobj, string funcName)
	{
		string url;


		// The store name comes from SMServer. ver and os are inserted unescaped.
		url = "http://" + getDomain() + "/app/getVersion.php?ver="+ver+"&os="+os+"&store="+SMServer.Instance().getStore();
		StartCoroutine (getWWW(url, CBobj, funcName));
	}
	
	/// <summary>
	/// The id and the "SessionKey" token from SharedData travel with the result. This is the same
	/// id/token pair that most authenticated posts in this class send.
	/// </summary>
	public virtual void SendMultiRank(string result, GameObject CBobj, string funcName)
	{
		GameObject sharedData = GameObject.Find ("/SharedData");
		SharedData sData = (SharedData)sharedData.GetComponent (typeof(SharedData));
		string id = (string)sData.getData("Name");
		string url = "http://" + getDomain() + "/app/updateMultiRank.php";
		WWWForm form = new WWWForm ();
		form.AddField ("id", SMUtil.Encoding64 (id));
		form.AddField ("token", SMUtil.Encoding64 ((string)sData.getData ("SessionKey")));
		form.AddField ("result", SMUtil.Encoding64(result));
		StartCoroutine (PostWWW (url, form, CBobj, funcName));
	}

	/// <summary>
	/// Yields until the request completes, then sends the body, URL-unescaped as UTF-8, to funcName
	/// on CBobj. On any transport error the handler receives an empty string instead, so an error
	/// and an empty reply look the same to it. SendMessage runs the handler synchronously, so
	/// Dispose happens only after the handler has returned.
	/// </summary>
	public virtual IEnumerator getWWW(string url, GameObject CBobj, string funcName)
	{
		WWW www = new WWW(url);
		yield return www;
		if (www.error != null)
			CBobj.SendMessage(funcName, string.Empty, SendMessageOptions.DontRequireReceiver);
		else {
			string read = WWW.UnEscapeURL(www.text, System.Text.Encoding.UTF8);
			CBobj.SendMessage(funcName, read, SendMessageOptions.DontRequireReceiver);
		}
		www.Dispose();
	}

	public virtual IEnumerator GetWWWImage(string image, string url, GameObject CBobj, string funcName)
	{
		WWW www = new WWW(url);
		yield return www;
		ArrayList al = new ArrayList ();
		al.Add (image);
		al.Add (www);
		CBobj.SendMessage(funcName, al, SendMessageOptions.DontRequireReceiver);
	}

	public virtual IEnumerator PostWWW(string url, WWWForm form, GameObject CBobj, string funcName)
	{
		// PhoneID is appended after the caller's fields. It must be added before form.data and
		// form.headers are read below, because the body is built from the fields present at that
		// moment.
		form.AddField ("PhoneID", GetPhoneMD5 ());
		var headers = form.headers;
		byte[] rawData = form.data;
		// The Authorization value is "Basic " plus the Base64 of the ASCII bytes of GetID(), a
		// colon and a fixed password literal. If no name is stored, "Unknown" is sent as the user.
		headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(GetID() + ":AUTH_PASSWORD"));
		WWW www = new WWW (url, rawData, headers);
		yield return www;
		string msg = string.Empty;
		GameObject popupUI;
		popupUI = null;
		GameObject go;
		go = null;
		// Transport failure: calls SMUtil.escapeKey, then instantiates the network-error popup
		// prefab from Resources and sets its label to the NETERROR text.
		if (www.error != null) {
			SMUtil.escapeKey ();
			popupUI = (UnityEngine.GameObject)UnityEngine.Object.Instantiate (Resources.Load ("PopupUI/Panel-PopupNetError", typeof(GameObject)));
			((PopupUI)popupUI.GetComponent (typeof(PopupUI))).m_PopupLabel.text = ChangeLanguagePack.GetText (TextType.NETERROR);
			// In the Login scene the login pop panel is hidden, if it is found. In any other scene
			// m_Quit is set on the popup instead.
			if (Application.loadedLevelName.Equals ("Login")) {
				go = GameObject.Find ("/UI Root (2D)/UICamera-login/Anchor/UI_Login/Offset - Pop");
				if (go != null)
					go.SetActiveRecursively (false);
			} else {
				((PopupUI)popupUI.GetComponent (typeof(PopupUI))).m_Quit = true;
			}
			// Handlers read the code before '#', and "-1" marks failure. Here the WWW error text
			// follows, for example "-1#" plus the error message.
			msg = "-1#" + www.error;
		} else {
			msg = WWW.UnEscapeURL (www.text, System.Text.Encoding.UTF8);
			// Replies are split on ':'. "-1:-2:x" gives ["-1","-2","x"] and takes the
			// session-error branch. "-1:5" or "1:ok" fall through and become "0#-1:5" or "0#1:ok",
			// which leaves the detail for the handler.
			string[] res = msg.Split (new char[] {
				':'
			});
			if (res.Length > 1 && res [0].Equals ("-1")) {
				if (res [1].Equals ("-1") || res [1].Equals ("-2")) {
					SMUtil.escapeKey ();
					popupUI = (UnityEngine.GameObject)UnityEngine.Object.Instantiate (Resources.Load ("PopupUI/Panel-PopupNetError", typeof(GameObject)));
					((PopupUI)popupUI.GetComponent (typeof(PopupUI))).m_PopupLabel.text = ChangeLanguagePack.GetText (TextType.MESSAGE93);
					// Unlike the transport-error branch, this one looks up and hides the login pop
					// panel in every scene.
					go = GameObject.Find ("/UI Root (2D)/UICamera-login/Anchor/UI_Login/Offset - Pop");
					if (go != null)
						go.SetActiveRecursively (false);

					if (!Application.loadedLevelName.Equals ("Login")) {
						((PopupUI)popupUI.GetComponent (typeof(PopupUI))).m_Quit = true;
						// Outside Login the popup is marked to quit, and SMUtil.MakeTimer is given
						// the popup, a 3-second delay and "OnBtnOKClick".
						SMUtil.MakeTimer (popupUI.gameObject, 3f, "OnBtnOKClick", null);
					}

					// The whole reply stays after the prefix, so "-1:-2" reaches the handler as
					// "-1#-1:-2".
					msg = "-1#" + msg;

				} else {
					msg = "0#" + msg;
				}
			} else {
				msg = "0#" + msg;
			}
		}
		CBobj.SendMessage(funcName, msg, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Takes the form from para["form"], adds id, token and PhoneID itself, and posts with the same
	/// Authorization header as PostWWW. The popups follow PostWWW's rules, but no prefixed string
	/// is sent. The handler gets para back with the finished WWW under "www" and reads the error or
	/// the text from it.
	/// </summary>
	public virtual IEnumerator PostWWW2(string url, Hashtable para, GameObject CBobj, string funcName)
	{
		SharedData m_SharedData = (SharedData)GameObject.Find ("/SharedData").GetComponent (typeof(SharedData));
		// The 'as' cast yields null if "form" is missing or is not a WWWForm. SendInvite,
		// SendLogOut and SendSignOut all store a WWWForm under that key.
		WWWForm form = para ["form"] as WWWForm;
		form.AddField ("id", SMUtil.Encoding64 ((string)m_SharedData.getData("Name")));
		form.AddField ("token", SMUtil.Encoding64 ((string)m_SharedData.getData ("SessionKey")));
		form.AddField ("PhoneID", GetPhoneMD5 ());
		var headers = form.headers;
		byte[] rawData = form.data;
		headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(GetID() + ":AUTH_PASSWORD"));
		WWW www = new WWW (url, rawData, headers);
		yield return www;
		string msg = string.Empty;
		GameObject popupUI;
		popupUI = null;
		GameObject go;
		go = null;
		if (www.error != null) {
			SMUtil.escapeKey ();
			popupUI = (UnityEngine.GameObject)UnityEngine.Object.Instantiate (Resources.Load("PopupUI/Panel-PopupNetError", typeof(GameObject)));
			((PopupUI)popupUI.GetComponent (typeof(PopupUI))).m_PopupLabel.text = ChangeLanguagePack.GetText (TextType.NETERROR);
			// In this variant the login pop panel is hidden in every scene, and m_Quit is set
			// outside Login.
			go = GameObject.Find ("/UI Root (2D)/UICamera-login/Anchor/UI_Login/Offset - Pop");
			if (go != null)
				go.SetActiveRecursively (false);
			if (!Application.loadedLevelName.Equals ("Login")) {
				((PopupUI)popupUI.GetComponent (typeof(PopupUI))).m_Quit = true;
			}
		} else {
			msg = WWW.UnEscapeURL (www.text, System.Text.Encoding.UTF8);
			string[] res = msg.Split (new char[] {
				':'
			});
			if (res.Length > 1 && res [0].Equals ("-1")) {
				if (res [1].Equals ("-1") || res [1].Equals ("-2")) {
					SMUtil.escapeKey ();
					popupUI = (UnityEngine.GameObject)UnityEngine.Object.Instantiate (Resources.Load ("PopupUI/Panel-PopupNetError", typeof(GameObject)));
					((PopupUI)popupUI.GetComponent (typeof(PopupUI))).m_PopupLabel.text = ChangeLanguagePack.GetText (TextType.MESSAGE93);
					go = GameObject.Find ("/UI Root (2D)/UICamera-login/Anchor/UI_Login/Offset - Pop");
					if (go != null)
						go.SetActiveRecursively (false);
					if (!Application.loadedLevelName.Equals ("Login")) {
						((PopupUI)popupUI.GetComponent (typeof(PopupUI))).m_Quit = true;
						SMUtil.MakeTimer (popupUI.gameObject, 3f, "OnBtnOKClick", null);
					}
				}
			}
		}
		// Hashtable.Add throws if "www" is already present, so a para table can go through this
		// coroutine only once.
		para.Add ("www", www);
		CBobj.SendMessage (funcName, para, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Posts with PhoneID and the Authorization header and waits for completion, but it neither
	/// checks nor reports the result. No popup appears and no callback runs.
	/// </summary>
	public virtual IEnumerator PostWWW3(string url, WWWForm form)
	{
		form.AddField ("PhoneID", GetPhoneMD5 ());
		var headers = form.headers;
		byte[] rawData = form.data;
		headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(GetID() + ":AUTH_PASSWORD"));
		WWW www = new WWW (url, rawData, headers);
		yield return www;
	}
	
	/// <summary>
	/// Follows PostWWW's flow, popups and "-1#"/"0#" prefixes. The differences are that the
	/// Authorization user comes from the id argument rather than GetID(), and that an "os" field is
	/// added.
	/// </summary>
	public virtual IEnumerator PostWWWLogin(string url, WWWForm form, GameObject CBobj, string funcName, string id)
	{
		form.AddField("PhoneID", GetPhoneMD5());
		// 로그인 시 os 를 전송하기 위하여
		string os = "android";
		form.AddField("os", os);
		var headers = form.headers;
		// The form body and headers are read only after PhoneID and os have been added, so both
		// fields are included in the request.
		byte[] rawData = form.data;
		headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(id + ":AUTH_PASSWORD"));
		WWW www = new WWW (url, rawData, headers);
		yield return www;
		string msg = string.Empty;
		GameObject popupUI;
		popupUI = null;
		GameObject go;
		go = null;
		if (www.error != null) {
			SMUtil.escapeKey ();
			popupUI = (UnityEngine.GameObject)UnityEngine.Object.Instantiate (Resources.Load ("PopupUI/Panel-PopupNetError", typeof(GameObject)));
			((PopupUI)popupUI.GetComponent (typeof(PopupUI))).m_PopupLabel.text = ChangeLanguagePack.GetText (TextType.NETERROR);
			if (Application.loadedLevelName.Equals ("Login")) {
				go = GameObject.Find ("/UI Root (2D)/UICamera-login/Anchor/UI_Login/Offset - Pop");
				if (go != null)
					go.SetActiveRecursively (false);
			} else {
				((PopupUI)popupUI.GetComponent (typeof(PopupUI))).m_Quit = true;
			}
			// The same prefix rules apply as in PostWWW, so login handlers can share its parsing.
			msg = "-1#" + www.error;
		} else {
			msg = WWW.UnEscapeURL (www.text, System.Text.Encoding.UTF8);
			string[] res = msg.Split (new char[] {
				':'
			});
			if (res.Length > 1 && res [0].Equals ("-1")) {
				if (res [1].Equals ("-1") || res [1].Equals ("-2")) {
					SMUtil.escapeKey ();
					popupUI = (UnityEngine.GameObject)UnityEngine.Object.Instantiate (Resources.Load ("PopupUI/Panel-PopupNetError", typeof(GameObject)));
					((PopupUI)popupUI.GetComponent (typeof(PopupUI))).m_PopupLabel.text = ChangeLanguagePack.GetText (TextType.MESSAGE93);
					go = GameObject.Find ("/UI Root (2D)/UICamera-login/Anchor/UI_Login/Offset - Pop");
					if (go != null)
						go.SetActiveRecursively (false);
					if (!Application.loadedLevelName.Equals ("Login")) {
						((PopupUI)popupUI.GetComponent (typeof(PopupUI))).m_Quit = true;
						SMUtil.MakeTimer (popupUI.gameObject, 3f, "OnBtnOKClick", null);
					}
					// The full server reply follows the prefix, for example "-1#-1:-1".
					msg = "-1#" + msg;
				} else {
					msg = "0#" + msg;
				}
			} else {
				msg = "0#" + msg;
			}
		}
		CBobj.SendMessage(funcName, msg, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Builds the URL from SharedData's "Domain" directly, not through getDomain, so the SMServer
	/// address is not used as a fallback here.
	/// </summary>
	public virtual void SendUserInfo(GameObject CBobj, string funcName)
	{
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent (typeof(SharedData));
		string id = (string)sData.getData("Name");
		string url = "http://" + sData.getData("Domain")+ "/app/updateKLounge.php";
		WWWForm form = new WWWForm ();
		form.AddField ("id", SMUtil.Encoding64 (id));
		form.AddField ("token", SMUtil.Encoding64 ((string)sData.getData ("SessionKey")));
		// The user info string comes from SMUtil.GetStrUserInfo2 for the current name and is then
		// passed through Encoding64.
		form.AddField ("UserInfo", SMUtil.Encoding64 (SMUtil.GetStrUserInfo2(id)));

		// The car, parts and trial fields are posted as empty strings; only UserInfo carries data.
		form.AddField ("BuyCarInfo", string.Empty);
		form.AddField ("UpdateCarInfo", string.Empty);
		form.AddField ("PartsInfo", string.Empty);
		form.AddField ("TrialInfo", string.Empty);

		StartCoroutine (PostWWW (url, form, CBobj, funcName));
	}
	
	public virtual void SendSingleRank(GameObject CBobj, string funcName)
	{
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent (typeof(SharedData));
		// Gets kRacingDB from the same GameObject that holds SharedData. GetSingleRankStr builds
		// the rank payload for the current name.
		kRacingDB db = (kRacingDB)sData.GetComponent (typeof(kRacingDB));
		string id = (string)sData.getData("Name");
		string SingleRank = db.GetSingleRankStr(id);

		string url = "http://" + sData.getData("Domain")+ "/app/updateSingleRank.php";
		WWWForm form = new WWWForm ();
		form.AddField ("id", SMUtil.Encoding64 (id));
		form.AddField ("token", SMUtil.Encoding64 ((string)sData.getData ("SessionKey")));
		form.AddField ("SingleRank", SMUtil.Encoding64(SingleRank));
		StartCoroutine (PostWWW (url, form, CBobj, funcName));
	}

	/// <summary>
	/// Posts the token, id, nickname and phone number, each passed through SMUtil.Encoding64, using
	/// SharedData's "Domain" directly.
	/// </summary>
	public virtual void SendAuthNum(string phoneNo, GameObject CBobj, string funcName) {
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent(typeof(SharedData));
		string domain = (string)sData.getData ("Domain");

		string url = "http://" + domain + "/app/join/sendAuthNo.php";
		WWWForm wwwForm = new WWWForm ();
		
		string userNick = (string)sData.getData("NickName");
		wwwForm.AddField ("token", SMUtil.Encoding64 ((string)sData.getData ("SessionKey")));
		wwwForm.AddField ("id", SMUtil.Encoding64 ((string)sData.getData ("Name")));
		wwwForm.AddField ("nick", SMUtil.Encoding64 (userNick));
		wwwForm.AddField ("no", SMUtil.Encoding64 (phoneNo));
		
		StartCoroutine  (PostWWW(url, wwwForm, CBobj, funcName));
	}
	
	public virtual void SendJoinPhoneID(string joinID, string phoneNo, GameObject CBobj, string funcName) {

		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent(typeof(SharedData));
		string domain = (string)sData.getData ("Domain");
		
		string url = "http://" + domain + "/app/join/sendJoinPhoneID.php";
		WWWForm wwwForm = new WWWForm ();


		wwwForm.AddField ("id", SMUtil.Encoding64 (joinID));
		// The phone number goes through SMUtil.Md5 before Encoding64, so the raw number is not
		// posted; SendPhoneID does the same.
		wwwForm.AddField ("no", SMUtil.Encoding64 (SMUtil.Md5(phoneNo)));
		StartCoroutine  (PostWWW(url, wwwForm,  CBobj, funcName));
	}
	
	/// <summary>
	/// Sends only the phone number, with no id or token, to the iOS variant of the auth endpoint.
	/// </summary>
	public virtual void SendAuthNumIOS(string phoneNo, GameObject CBobj, string funcName) {
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent(typeof(SharedData));
		string domain = (string)sData.getData ("Domain");

		string url = "http://" + domain + "/app/join/sendAuthNoIOS.php";
		WWWForm wwwForm = new WWWForm ();

		wwwForm.AddField ("no", SMUtil.Encoding64 (phoneNo));
		
		StartCoroutine  (PostWWW(url, wwwForm, CBobj, funcName));
	}

	public virtual void SendCoupon(string couponNo, GameObject CBobj, string funcName) {
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent(typeof(SharedData));
		string domain = (string)sData.getData ("Domain");

		string url = "http://" + domain + "/app/checkCoupon.php";
		WWWForm wwwForm = new WWWForm ();

		// The coupon number is sent with the session token and id, so this post runs under the
		// logged-in user.
		wwwForm.AddField ("token", SMUtil.Encoding64 ((string)sData.getData ("SessionKey")));
		wwwForm.AddField ("id", SMUtil.Encoding64 ((string)sData.getData ("Name")));
		wwwForm.AddField ("no", SMUtil.Encoding64 (couponNo));
		
		StartCoroutine  (PostWWW(url, wwwForm, CBobj, funcName));
	}

	public virtual void SendPlayLog() {
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent(typeof(SharedData));
		string domain = (string)sData.getData ("Domain");

		string url = "http://" + domain + "/app/join/sendPlayLog.php";
		WWWForm wwwForm = new WWWForm ();
		// The mode code is two letters. The first is W, C or S, chosen by SMUtil.isWIFIGame and
		// then isONLINEGame, in that order. The second is M when "selectedMode" converts to false
		// and P otherwise. For example, an online game with selectedMode true gives "CP".
		string mode = null;
		
		if(SMUtil.isWIFIGame())
			mode = (RuntimeServices.ToBool(sData.getData("selectedMode"))==false? "WM":"WP");
		else if(SMUtil.isONLINEGame())
			mode = (RuntimeServices.ToBool(sData.getData("selectedMode"))==false? "CM":"CP");
		else
			mode = (RuntimeServices.ToBool(sData.getData("selectedMode"))==false? "SM":"SP");
		
		SMDebug.Log(sData.getData("Name") +":"+ SMUtil.GetMyPhoneNo() +":"+ sData.getData("selectedStage")+":"+mode);
		
		wwwForm.AddField ("userid", SMUtil.Encoding64((string)sData.getData("Name")));
		wwwForm.AddField("phoneno", SMUtil.Encoding64(SMUtil.GetMyPhoneNo()));
		wwwForm.AddField ("stagename", SMUtil.Encoding64((string)sData.getData("selectedStage")));
		wwwForm.AddField ("mode", SMUtil.Encoding64(mode));
		
		
		// Uses PostWWW3, so this log raises no popup and calls no handler.
		StartCoroutine  (PostWWW3(url, wwwForm));
	}

	public virtual void SendInvite(Hashtable para,GameObject CBobj, string funcName) {
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent(typeof(SharedData));
		string domain = (string)sData.getData ("Domain");
		string url = "http://" + domain + "/app/join/sendInviteMsgT.php";

		WWWForm wwwForm = new WWWForm ();

		wwwForm.AddField ("nick", SMUtil.Encoding64 ((string)sData.getData ("NickName")));
		// Packs the contact as "name|phoneno" from para. A missing entry formats as empty, so a
		// name "A" with no phone number gives "A|".
		string no = string.Format( "{0}|{1}", para["name"], para["phoneno"] );
		wwwForm.AddField ("no", SMUtil.Encoding64 (no));
		// MYphone and store are added as plain text, without Encoding64, unlike the other fields.
		wwwForm.AddField ("MYphone", SMUtil.GetMyPhoneNo ());
		wwwForm.AddField ("store", SMServer.Instance().getStore() );

		// The form travels inside para so that PostWWW2 can add id, token and PhoneID. Any other
		// entries the caller put in para come back to the handler together with "www".
		para.Add ("form", wwwForm);
		
		StartCoroutine (PostWWW2 (url, para, CBobj, funcName));
	}

	public virtual void GetBanner(string bid, GameObject CBobj, string funcName) {
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent (typeof(SharedData));
		string domain = (string)sData.getData ("Domain");
		string zone = (string)sData.getData ("Zone");

		// bid and zone are concatenated into the query unescaped, and the request is a plain GET
		// without an auth header.
		string url = "http://" + domain + "/app/join/getBanner.php?BannerID=" + bid + "&Zone=" + zone;

		StartCoroutine (getWWW (url, CBobj, funcName));
	}

	public virtual void FindPW(string email, GameObject CBobj, string funcName) {
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent (typeof(SharedData));
		string domain = (string)sData.getData ("Domain");
		
		string url = "http://" + domain + "/app/passwd/findPW.php";
		WWWForm wwwForm = new WWWForm ();

		// Only the email is sent. PostWWW still adds PhoneID and the header and shows its popups
		// on failure.
		wwwForm.AddField ("email", SMUtil.Encoding64 (email));
		
		StartCoroutine (PostWWW (url, wwwForm, CBobj, funcName));
	}
	
	public virtual void SendPhoneID(string phoneNo, GameObject CBobj, string funcName) {
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent(typeof(SharedData));
		string domain = (string)sData.getData ("Domain");

		string url = "http://" + domain + "/app/setPhoneID.php";
		WWWForm wwwForm = new WWWForm ();
		
		wwwForm.AddField ("token", SMUtil.Encoding64 ((string)sData.getData ("SessionKey")));
		wwwForm.AddField ("id", SMUtil.Encoding64 ((string)sData.getData ("Name")));
		// Like SendJoinPhoneID, sends the hashed phone number, here together with the session
		// token and id.
		wwwForm.AddField ("phoneID", SMUtil.Encoding64 (SMUtil.Md5(phoneNo)));
		StartCoroutine  (PostWWW(url, wwwForm,  CBobj, funcName));
	}
	
	public virtual void SendLogOut(GameObject CBobj, string funcName) {
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent (typeof(SharedData));
		string domain = (string)sData.getData ("Domain");
		
		string url = "http://" + domain + "/app/reqLogOut.php";
		// The form starts empty and PostWWW2 fills in id, token and PhoneID. A fresh Hashtable is
		// used because PostWWW2 adds "www" to it.
		Hashtable para = new Hashtable ();
		
		WWWForm wwwForm = new WWWForm ();
		para.Add ("form", wwwForm);
		
		StartCoroutine (PostWWW2 (url, para, CBobj, funcName));
	}
	
	public virtual void SendSignOut(GameObject CBobj, string funcName) {
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent (typeof(SharedData));
		string domain = (string)sData.getData ("Domain");
		
		string url = "http://" + domain + "/app/reqSignOut.php";
		Hashtable para = new Hashtable ();
		
		// Same setup as SendLogOut, posted to the sign-out endpoint.
		WWWForm wwwForm = new WWWForm ();
		para.Add ("form", wwwForm);
		
		StartCoroutine (PostWWW2 (url, para, CBobj, funcName));
	}
	
	public virtual void GetNotice(GameObject CBobj, string funcName) {
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent (typeof(SharedData));
		string domain = (string)sData.getData ("Domain");
		string zone = (string)sData.getData ("Zone");

		// Zone is inserted unescaped, and os is always "android".
		string url = "http://" + domain + "/app/join/getNotice.php?Zone=" + zone;
		
		string os = "android";
		url = url + "&os=" + os;
		StartCoroutine (getWWW (url, CBobj, funcName));
	}
	
	
	public virtual void getChallengeOK(GameObject CBobj, string funcName) {
		string url = "http://" + getDomain() + "/app/getChallengeOK.php";
		StartCoroutine (getWWW (url, CBobj, funcName));
	}
	
	public virtual void getChallengeEvent(GameObject CBobj, string funcName) {
		string url = "http://" + getDomain() + "/app/getChallengeEvent.php";
		StartCoroutine (getWWW (url, CBobj, funcName));
	}
	
	public virtual void isCommentBonus(GameObject CBobj, string funcName)
	{
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent (typeof(SharedData));
		string id = (string)sData.getData ("Name"); 
		// The id from SharedData is URL-escaped as UTF-8 before it goes into the query.
		string url = "http://" + getDomain() + "/app/isCommentBonus.php?userid="+WWW.EscapeURL(id, System.Text.Encoding.UTF8);
		
		StartCoroutine (getWWW (url, CBobj, funcName));
	}
	public virtual void setCommentBonus(GameObject CBobj, string funcName)
	{
		SharedData sData = (SharedData)GameObject.Find ("/SharedData").GetComponent (typeof(SharedData));
		string id = (string)sData.getData ("Name"); 
		// Both the user id and the device phone number are escaped, because either may contain
		// characters that are reserved in a query string.
		string url = "http://" + getDomain() + "/app/setCommentBonus.php?userid="+ WWW.EscapeURL(id, System.Text.Encoding.UTF8)+"&phoneno="+WWW.EscapeURL(SMUtil.GetMyPhoneNo(), System.Text.Encoding.UTF8);
		
		StartCoroutine (getWWW (url, CBobj, funcName));
	}
	
	
	/// <summary>
	/// Opens the store redirect URL with Application.OpenURL and reads no response.
	/// </summary>
	public virtual void gotoStore() {
		string url = "http://" + getDomain() + "/apphelp/urlT.php?store="+SMServer.Instance().getStore();
		Application.OpenURL (url);
	}
	
	public virtual void getReturnTimeFromUSA_WEST(GameObject CBobj,string funcName) {
		// Uses SMServer's US West address and port instead of getDomain, so the SharedData domain
		// has no effect here.
		string url = "http://" + SMServer.Instance().getUSAWestIP() + ":" + SMServer.Instance().getUSAWestPORT() + "/app/getReturnTime.php" ;
		StartCoroutine (getWWW (url, CBobj, funcName));
	}
	

	public virtual void getReturnTimeFromUSA_EAST(GameObject CBobj,string funcName) {
		// This is the US East counterpart of getReturnTimeFromUSA_WEST, with the same path and the
		// same callback handling.
		string url = "http://" + SMServer.Instance().getUSAEastIP() + ":" + SMServer.Instance().getUSAEastPORT() + "/app/getReturnTime.php" ;
		StartCoroutine (getWWW (url, CBobj, funcName));
	}


	public virtual void Main ()
	{
	}
}
