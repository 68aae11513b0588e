/*
 * Shows a rotating set of advertising banner images in a panel that slides between a shown and a
 * hidden position. Start either fetches banner records through an added SMwww component, or reuses
 * a BannerData already cached in SharedData by an earlier instance. Fetched records are parsed in
 * ResGetBanner, and each image is then loaded from the persistent-data cache or from its remote
 * URL. The image callbacks count arrivals and start the rotation once every image is in; Update
 * then cycles entries by interval and retires expired ones. SharedData keys built from m_AdID
 * carry the shown state, the fetch-done flag, the cached data and the no-banner flag across
 * instances.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;

/// <summary>
/// Parallel lists in which index i of every list describes the same banner entry; htTexture maps an
/// adImg name to its loaded texture.
/// </summary>
[System.Serializable]
public class BannerData
{
	public ArrayList interval = null;
	public ArrayList imgUrl = null;
	public ArrayList adImg = null;
	public ArrayList adLink = null;
	public ArrayList startDate = null;
	public ArrayList endDate = null;
	public ArrayList active = null;
	public Hashtable htTexture = null;
	public BannerData()
	{
		interval = new ArrayList();
		imgUrl = new ArrayList();
		adImg = new ArrayList();
		adLink = new ArrayList();
		startDate = new ArrayList();
		endDate = new ArrayList();
		active = new ArrayList();
		htTexture = new Hashtable();
	}
}

[System.Serializable]
public class Banner : MonoBehaviour
{
	public GameObject m_Target;
	public GameObject m_Arrow;
	public UISprite m_News_Sprite;
	public UIButtonTween m_UI_Button_Tween;
	public UITexture m_UI_Texture;
	public Vector3 m_ViewPos = new Vector3(0,0,0);
	public Vector3 m_HidePos = new Vector3(0,-240,0);
	
	public string m_AdID = null;
	
	private bool isAdView = false;
	private bool isBannerGetDone = false;
	private bool isNoBanner = false;
	private SharedData m_SharedData = null;
	private BannerData bannerData = null;
	private SMwww smwww = null;
	public string url = null;
	private bool startBanner = false;
	private float startTime = 0.0f;
	private int curIdx = 0;
	/// <summary>
	/// Unscaled copies taken in Awake, so each rescale multiplies the original y instead of
	/// compounding earlier scaling.
	/// </summary>
	private Vector3 m_ViewOrgPos = new Vector3(0,0,0);
	private Vector3 m_HideOrgPos = new Vector3(0,-240,0);
	/// <summary>
	/// Number of entries marked inactive; the banner keeps running only while adImg.Count minus
	/// this is above zero.
	/// </summary>
	private int disable_cnt = 0;
	public bool isScalable = false;
	public bool isLeft = false;

	public void Awake()
	{
		m_ViewOrgPos = m_ViewPos;
		m_HideOrgPos = m_HidePos;
	}
	
	public void Start()
	{
		GameObject go = GameObject.Find("/SharedData");
		m_SharedData = (SharedData)go.GetComponent(typeof(SharedData));
		
		if(!string.IsNullOrEmpty(m_AdID)){
			isAdView = (bool)m_SharedData.getData(m_AdID);
			isBannerGetDone = (bool)m_SharedData.getData(m_AdID+"ImgGet");
		}else{
			SMDebug.LogError("Banner No ID!!!!");
			return;
		}
		
		// The first instance for an ID fetches; later ones reuse the cached data, count inactive
		// entries and start only if at least one is still active.
		if(!isBannerGetDone)
			SetBannerData();
		else{
			bannerData = m_SharedData.getData(m_AdID+"Data") as BannerData;
			for(int i=0; i<bannerData.adImg.Count; i++){
				if(!(bool)bannerData.active[i])
					disable_cnt++;
			}
			if(bannerData.adImg.Count-disable_cnt > 0){
				initPos();
				startBanner = true;
			}
		}
		
		if(m_Target && isScalable){
			float height = (float)Screen.height;
			float width = (float)Screen.width;
			float ratio = width/height;
			// Scale is 1 at a 1.6 aspect; at 1920x1080 the ratio is about 1.778, giving about
			// 1.111, so a hide y of -240 becomes about -266.7.
			float ratioSet = ratio/1.6f;
			Vector3 scale = m_Target.transform.localScale;
			scale.x = ratioSet;
			scale.y = ratioSet;
			m_Target.transform.localScale = scale;
			m_ViewPos.y = m_ViewOrgPos.y * ratioSet;
			m_HidePos.y = m_HideOrgPos.y * ratioSet;
		}
		
		OnArrowTurn();
	}
	
	public void OnEnable()
	{
		// Repeats Start's scaling so a re-enabled banner picks up the current screen size; the
		// result is the same because it scales from the Awake copies.
		if(m_Target && isScalable){
			float height = (float)Screen.height;
			float width = (float)Screen.width;
			float ratio = width/height;
			float ratioSet = ratio/1.6f;
			Vector3 scale = m_Target.transform.localScale;
			scale.x = ratioSet;
			scale.y = ratioSet;
			m_Target.transform.localScale = scale;
			m_ViewPos.y = m_ViewOrgPos.y * ratioSet;
			m_HidePos.y = m_HideOrgPos.y * ratioSet;
		}
	}

	public void Update()
	{
		// The count check keeps curIdx inside the lists; startBanner stays false until data and
		// images are ready.
		if(startBanner && bannerData.endDate.Count > curIdx){
			DateTime now = DateTime.Now;
			// DateTime.Parse throws FormatException if the stored end date is not a parseable date
			// string.
			DateTime endDate = DateTime.Parse(bannerData.endDate[curIdx] as string);
			// The active check retires each expired entry once; when none remain, the panel is
			// moved far off-screen and the ID is stored as not shown.
			if(now > endDate && (bool)bannerData.active[curIdx]){
				bannerData.active[curIdx] = false;
				disable_cnt++;
				if(bannerData.adImg.Count-disable_cnt <= 0){
					startBanner = false;
					m_SharedData.setData(m_AdID, false);
					m_Target.transform.localPosition = new Vector3(0,-2000,0);
					return;
				}
			}
			
			string img = null;
			float interval = Convert.ToSingle(bannerData.interval[curIdx]);
			bool active = (bool)bannerData.active[curIdx];
			// An interval of 0 on an active entry falls back to 60 seconds; an inactive entry with
			// interval 0 takes the else branch and is skipped on the next frame.
			if(interval == 0 && active){
				if(Time.time-startTime > 60){
					// Rotation advances only while the panel is shown, but the timer keeps
					// running, so the first advance after reopening can come at once.
					if(isAdView){
						curIdx++;
						// Wraps back to the first entry, for example from index 2 to 0 with three
						// images.
						if(curIdx > (bannerData.adImg.Count-1)) curIdx = 0;
						img = bannerData.adImg[curIdx] as string;
						SMDebug.Log(m_AdID+" Banner Image Set "+img+".....OK!");
						if(m_UI_Texture!=null && (bool)bannerData.active[curIdx])
							m_UI_Texture.mainTexture = bannerData.htTexture[img] as Texture2D;
						startTime = Time.time;
					}
				}
			}else{
				if(Time.time-startTime > interval){
					if(isAdView){
						curIdx++;
						if(curIdx > (bannerData.adImg.Count-1)) curIdx = 0;
						img = bannerData.adImg[curIdx] as string;
						if(m_UI_Texture!=null && (bool)bannerData.active[curIdx])
							m_UI_Texture.mainTexture = bannerData.htTexture[img] as Texture2D;
						startTime = Time.time;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Shown: tweens from the current position to the view position; hidden: snaps straight to the
	/// hide position without a tween.
	/// </summary>
	public void initPos()
	{
		SMDebug.Log(m_AdID+" initPos "+isAdView+" "+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
		if(isAdView){
			TweenPosition tp = (TweenPosition)m_Target.GetComponent(typeof(TweenPosition));
			tp.from = m_Target.transform.localPosition;
			tp.to = m_ViewPos;
			m_UI_Button_Tween.tweenTarget = m_Target;
			m_UI_Button_Tween.Play(true);
			m_News_Sprite.spriteName = "close_txt";
		}
		else{
			m_Target.transform.localPosition = m_HidePos;
			m_News_Sprite.spriteName = "news_txt";
		}
	}
	
	/// <summary>
	/// Shows the texture stored for the current entry, or null if it has not loaded yet, and
	/// restarts the rotation timer.
	/// </summary>
	public void SetBannerTexture()
	{
		string img = bannerData.adImg[curIdx] as string;
		SMDebug.Log(m_AdID+" Banner Image Set "+img+".....OK!");
		if(m_UI_Texture!=null && (bool)bannerData.active[curIdx])
			m_UI_Texture.mainTexture = bannerData.htTexture[img] as Texture2D;
		
		startTime = Time.time;
	}
	
	/// <summary>
	/// Toggles between shown and hidden, stores the new state in SharedData and names OnArrowTurn
	/// as the tween's finish callback so the arrow and label change after the slide; hiding also
	/// stops rotation.
	/// </summary>
	public void OnAdBGClick()
	{
		SMDebug.Log(m_AdID+" OnAdBGClick");
		
		TweenPosition tp = (TweenPosition)m_Target.GetComponent(typeof(TweenPosition));
		if(isAdView){
			isAdView = false;
			startBanner = false;
			m_SharedData.setData(m_AdID, false);
			tp.from = m_ViewPos;
			tp.to = m_HidePos;
			m_UI_Button_Tween.tweenTarget = m_Target;
			m_UI_Button_Tween.eventReceiver = this.gameObject;
			m_UI_Button_Tween.callWhenFinished = "OnArrowTurn";
			m_UI_Button_Tween.Play(true);
		}
		else{
			isAdView = true;
			m_SharedData.setData(m_AdID, true);
			tp.from = m_HidePos;
			tp.to = m_ViewPos;
			m_UI_Button_Tween.tweenTarget = m_Target;
			m_UI_Button_Tween.eventReceiver = this.gameObject;
			m_UI_Button_Tween.callWhenFinished = "OnArrowTurn";
			m_UI_Button_Tween.Play(true);
			startBanner = true;
		}
	}
	
	/// <summary>
	/// isLeft chooses which arrow rotation is changed: the y component of the local rotation, or
	/// the x component of the world rotation. The label sprite follows the shown state.
	/// </summary>
	public void OnArrowTurn()
	{
		SMDebug.Log(m_AdID+" Banner OnArrowTurn "+isAdView+".....OK!");
		if(isLeft){
			if(isAdView){
				Quaternion rot = m_Arrow.transform.localRotation;
				rot.y = 0;
				m_Arrow.transform.localRotation = rot;
				m_News_Sprite.spriteName = "close_txt";
			}
			else{
				Quaternion rot = m_Arrow.transform.localRotation;
				rot.y = 180;
				m_Arrow.transform.localRotation = rot;
				m_News_Sprite.spriteName = "news_txt";
			}
		}else{
			if(isAdView){
				Quaternion rot = m_Arrow.transform.rotation;
				rot.x = 180;
				m_Arrow.transform.rotation = rot;
				m_News_Sprite.spriteName = "close_txt";
			}
			else{
				Quaternion rot = m_Arrow.transform.rotation;
				rot.x = 0;
				m_Arrow.transform.rotation = rot;
				m_News_Sprite.spriteName = "news_txt";
			}
		}
	}
	
	public void OnAdLinkClick()
	{
		url = bannerData.adLink[curIdx] as string;
		SMDebug.Log(m_AdID+" OnAdLinkClick img="+bannerData.adImg[curIdx]+" Url="+url);
		if(url.Contains("http://") || url.Contains("https://")){
			SMDebug.Log("Loading URL from ad:"+url);
			if(url.Length>0){
				Application.OpenURL(url);
			}else{
				SMDebug.Log("AdURL is empty string!");
			}
		}else if(url.Contains("unity://")){
			string _url = url.Substring(8);
			SMDebug.Log("Loading unity:"+_url);
			if(_url.Equals("kchallenge")){
				GameObject go = GameObject.Find("/UI Root (2D)/Camera/Panel - Main UI/Anchor - Right/Offset - MultiModeBtn/MultiModeBtn");
				if(null!=go){
					PlayerPrefs.SetInt("goChallenge", 1);
					go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				}else{
					SMDebug.LogWarning("MultiModeButton NOT exist!");
				}
				
			}
		}
	}
	
	/// <summary>
	/// Sends no request once an earlier response has marked this ID as having no banner; otherwise
	/// it asks SMwww for the records, with ResGetBanner named as the callback.
	/// </summary>
	public void SetBannerData()
	{
		isNoBanner = (bool)m_SharedData.getData(m_AdID+"NoBanner");
		if(!isNoBanner){
			bannerData = new BannerData();
			smwww = (SMwww)this.gameObject.AddComponent(typeof(SMwww));
			smwww.GetBanner(m_AdID, this.gameObject, "ResGetBanner");
		}
	}
	
	/// <summary>
	/// The response is "status#records": status "0" means success, records are split by '|' and
	/// columns by '^' in this order: interval, image base URL, image name, link, start date, end
	/// date and an optional status.
	/// </summary>
	public void ResGetBanner(string data)
	{
		string img = null;
		int i=0;
		
		string[] ss = data.Split('#');
		if(ss[0].Equals("0")){
			SMDebug.Log("ResGetBanner OK = "+data);
			string[] seps = ss[1].Split('|');
			for(i=0; i<seps.Length; i++){
				string[] cols = seps[i].Split('^');
				img = cols[2];
				bannerData.interval.Add(int.Parse(cols[0]));
				bannerData.imgUrl.Add(cols[1]);
				bannerData.adImg.Add(img);
				bannerData.adLink.Add(cols[3]);
				bannerData.startDate.Add(cols[4]);
				bannerData.endDate.Add(cols[5]);
				bannerData.active.Add(true);
				
				if(6<cols.Length){
					string status = cols[6];
					string[] sp = status.Split(';');
					// A first field of "0" sets isAdView true, and the following OnAdBGClick flips
					// it, so "0" ends hidden and any other value ends shown; each record repeats
					// this, so the last one decides.
					if(sp[0]=="0"){
						isAdView = true;
					}else{
						isAdView = false;
					}
					OnAdBGClick();
				}else{
					SMDebug.LogWarning("ResGetBanner() col[6] is null!");
				}
				
				if(smwww==null)
					smwww = (SMwww)this.gameObject.AddComponent(typeof(SMwww));
				// A cached file is preferred; the file callback does not save again, while a
				// remote load is written to the cache in ResGetImage.
				if(checkImageFile(img)){
					url = "file:///"+Application.persistentDataPath+"/"+img+".png";
					smwww.StartCoroutine(smwww.GetWWWImage(img, url, this.gameObject, "ResGetFileImage"));
				}else{
					url = cols[1]+img;
					smwww.StartCoroutine(smwww.GetWWWImage(img, url, this.gameObject, "ResGetImage"));
				}
			}
			
			// The data is cached before the images arrive; the image callbacks later fill
			// htTexture in the same shared object.
			if(bannerData.adImg.Count>0){
				m_SharedData.setData(m_AdID+"ImgGet", true);
				m_SharedData.setData(m_AdID+"BannerExist", true);
				m_SharedData.setData(m_AdID+"Data", bannerData);
			}
		}else{
			SMDebug.Log("ResGetBanner NO...= "+data);
			m_SharedData.setData(m_AdID+"NoBanner", true);
			// Marking NoBanner stops later instances from requesting again.
			m_Target.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// data[0] is the image name and data[1] the finished WWW; failed loads are not counted, so one
	/// failure keeps cnt below the total and the banner never starts.
	/// </summary>
	public void ResGetImage(ArrayList data)
	{
		string img = data[0] as string;
		WWW www = data[1] as WWW;
		if(www.error!=null){
			SMDebug.Log("Error = "+www.error);
		}
		else{
			bannerData.htTexture[img] = www.texture;
			saveImageFile(img, www.texture);
			cnt++;
			if(cnt >= bannerData.adImg.Count){
				initPos();
				startBanner = true;
			}
			SetBannerTexture();
		}
	}
	
	/// <summary>
	/// Shared by both image callbacks, so cached and remote loads together count toward
	/// adImg.Count.
	/// </summary>
	private int cnt = 0;
	public void ResGetFileImage(ArrayList data)
	{
		string img = data[0] as string;
		WWW www = data[1] as WWW;
		if(www.error!=null){
			SMDebug.Log("ResGetFileImage Error = "+www.error);
		}
		else{
			bannerData.htTexture[img] = www.texture;
			cnt++;
			if(cnt >= bannerData.adImg.Count){
				initPos();
				startBanner = true;
			}
			SetBannerTexture();
		}
	}
	
	/// <summary>
	/// Resolves a name under persistentDataPath; returns null if the name resolves outside that
	/// folder, such as "../x", or if resolving throws. The separator on the prefix keeps a sibling
	/// folder whose name extends the base from matching.
	/// </summary>
	private string GetImageFilePath(string img)
	{
		try{
			string baseDir = Path.GetFullPath(Application.persistentDataPath);
			string full = Path.GetFullPath(baseDir+"/"+img+".png");
			string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir+Path.DirectorySeparatorChar;
			if(!full.StartsWith(prefix, StringComparison.Ordinal))
				return null;
			return full;
		}catch(Exception){
			return null;
		}
	}
	
	/// <summary>
	/// True only for a valid path to an existing file; the creation time and size are logged.
	/// </summary>
	public bool checkImageFile(string img)
	{
		string path = GetImageFilePath(img);
		if(path!=null && File.Exists(path)){
			FileInfo finfo = new FileInfo(path);
			SMDebug.Log(img+" Create Time "+finfo.CreationTime+" Size "+finfo.Length);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Invalid names are skipped; otherwise the texture is encoded as PNG, replacing any earlier
	/// file.
	/// </summary>
	public void saveImageFile(string img, Texture2D texture)
	{
		SMDebug.Log("saveImageFile "+img);
		string path = GetImageFilePath(img);
		if(path==null){
			SMDebug.LogWarning("saveImageFile invalid image name "+img);
			return;
		}
		byte[] bytes = texture.EncodeToPNG();
		File.WriteAllBytes(path, bytes);
	}
}
