/// <summary>
/// Builds a vertical strip of scrolling banners from a remote XML ad configuration and lets the
/// user drag through it or tap a banner to open its link. Start launches two coroutines at once:
/// imageToTexture builds banners from PNG and text files cached in persistentDataPath, while
/// Parsing downloads the config and hands off to scrollBanner. scrollBanner downloads each sub-ad
/// image, keeps those whose start and stop times enclose now, replaces any banners already built,
/// and then UploadPNG writes the newest banners back to the cache. Every banner is a clone of the
/// template object aha, stacked downward and named "ScrollBanner" plus a running count. Update
/// routes mouse input to the drag and tap handlers, which move m_Camera between two limits set
/// while banners are built.
/// </summary>
[System.Serializable]
public class ScrollBanner : UnityEngine.MonoBehaviour
{
	public UnityEngine.Camera m_Camera;
	public string ADid;
	public object xmlText;
	public XMLNode node;
	public float width;
	public float height;
	public float halfWidth;
	public float halfHeight;
	/// <summary>
	/// Index of the matching promotion node; Parsing sets it to -1 and tests for -1 to detect that
	/// no zone matched.
	/// </summary>
	public object zoneIndex;
	public object adIndex;
	/// <summary>
	/// Links of banners built from downloaded images, one per accepted sub-ad, in the same order as
	/// the banner names ScrollBanner0, ScrollBanner1 and so on.
	/// </summary>
	public UnityScript.Lang.Array linkURL;
	/// <summary>
	/// Links read from the second line of each cached text file, in the order imageToTexture built
	/// its banners.
	/// </summary>
	public UnityScript.Lang.Array linkLocalURL;
	/// <summary>
	/// Positions of accepted sub-ads inside the ad's subAD list; scrollBanner and UploadPNG use
	/// them to find each banner's XML attributes again.
	/// </summary>
	public UnityScript.Lang.Array linkArr;
	public UnityScript.Lang.Array savedTexture;
	public UnityScript.Lang.Array savedLocalTexture;
	public UnityEngine.GameObject panel;
	public UnityEngine.GameObject aha;
	/// <summary>
	/// Every banner clone currently shown; ClearBanner empties it and UploadPNG reads its first
	/// entries.
	/// </summary>
	public UnityScript.Lang.Array SBanners;
	/// <summary>
	/// Collider hit at press time; it stays set until release, so onInputBegin ignores further
	/// presses until then.
	/// </summary>
	public UnityEngine.GameObject m_OldSelectedBtn;
	public UnityEngine.GameObject clickedBanner;
	/// <summary>
	/// Becomes true on any vertical pointer movement over the panel, which makes the release a
	/// scroll instead of a tap.
	/// </summary>
	private bool isDragging;
	private UnityEngine.GameObject tmpBanner;
	/// <summary>
	/// Set on a press over the panel so that the first movement frame only clears it and does not
	/// move the camera.
	/// </summary>
	private bool panelClicked;
	private float panelSizeY;
	/// <summary>
	/// True when imageToTexture loaded at least one cached banner; error() and the tap handler
	/// depend on it.
	/// </summary>
	private bool LocalFileToTextureComplete;
	private bool UrlFileToTextureComplete;
	private UnityEngine.Vector2 prevPos;
	/// <summary>
	/// Highest camera y allowed after a drag; the lower limit is refreshed each time a banner is
	/// added below the others.
	/// </summary>
	private float bannerYUpperLimit;
	private float bannerYDownLimit;
	/// <summary>
	/// Number of banners named so far; the tap handler checks names ScrollBanner0 up to this count
	/// minus one.
	/// </summary>
	private int bannerCount;
	
	/// <summary>
	/// The arrays are created here, so the coroutines can call Clear and Add on them before
	/// anything else fills them.
	/// </summary>
	public ScrollBanner()
	{
		this.linkURL = new UnityScript.Lang.Array();
		this.linkLocalURL = new UnityScript.Lang.Array();
		this.linkArr = new UnityScript.Lang.Array();
		this.savedTexture = new UnityScript.Lang.Array();
		this.savedLocalTexture = new UnityScript.Lang.Array();
		this.SBanners = new UnityScript.Lang.Array();
	}
	
	/// <summary>
	/// Sets the camera to its top limit, then starts the cache loader before the network parser;
	/// the two coroutines then take turns at each yield.
	/// </summary>
	public virtual void Start()
	{
		this.width = UnityEngine.Screen.width;
		this.height = UnityEngine.Screen.height;
		this.halfWidth = this.width * 0.5F;
		this.halfHeight = this.height * 0.5F;
		// Places the top of the view on the bottom edge of the template, which is also the top
		// edge of the first clone; for example, aha at y 0 with height 100 and orthographic size
		// 300 gives -350.
		this.bannerYUpperLimit = this.aha.transform.position.y - this.aha.transform.localScale.y * 0.5F - this.m_Camera.orthographicSize;
		UnityEngine.Vector3 target = this.m_Camera.transform.position;
		target.y = this.bannerYUpperLimit;
		this.m_Camera.transform.position = target;
		this.StartCoroutine_Auto(this.imageToTexture());
		this.StartCoroutine_Auto(this.Parsing());
	}
	
	/// <summary>
	/// The checks form an else-if chain, so a press and a release in the same frame only reach
	/// onInputBegin.
	/// </summary>
	public virtual void Update()
	{
		if (UnityEngine.Input.GetMouseButtonDown(0))
		{
			this.onInputBegin((UnityEngine.Vector2)UnityEngine.Input.mousePosition);
		}
		else
		{
			if (UnityEngine.Input.GetMouseButtonUp(0))
			{
				this.onInputEnded((UnityEngine.Vector2)UnityEngine.Input.mousePosition);
			}
			else
			{
				if (UnityEngine.Input.GetMouseButton(0))
				{
					this.duringInputting((UnityEngine.Vector2)UnityEngine.Input.mousePosition);
				}
			}
		}
	}
	
	public virtual void onInputBegin(UnityEngine.Vector2 inputPos)
	{
		if (!this.m_OldSelectedBtn)
		{
			// The ray comes from this object's own camera property, while scrolling moves
			// m_Camera.
			UnityEngine.Ray ray = this.camera.ScreenPointToRay((UnityEngine.Vector3)inputPos);
			UnityEngine.RaycastHit hitInfo = new UnityEngine.RaycastHit();
			if (UnityEngine.Physics.Raycast(ray, out hitInfo, UnityEngine.Mathf.Infinity))
			{
				this.m_OldSelectedBtn = hitInfo.collider.gameObject;
				// Only objects tagged "panel" start a drag; other hits are kept so that the
				// release can still be handled.
				if (this.m_OldSelectedBtn.tag == "panel")
				{
					this.panelClicked = true;
					this.prevPos = inputPos;
				}
			}
		}
	}
	
	public virtual void duringInputting(UnityEngine.Vector2 inputPos)
	{
		// Horizontal movement alone is ignored; any vertical change marks a drag.
		if (((bool)this.m_OldSelectedBtn && this.m_OldSelectedBtn.tag == "panel") && inputPos.y - this.prevPos.y != 0f)
		{
			this.isDragging = true;
			// prevPos is not updated in this branch, so the next frame measures its change from
			// the press point and no movement is lost.
			if (this.panelClicked)
			{
				this.panelClicked = false;
			}
			else
			{
				UnityEngine.Vector3 target = this.m_Camera.transform.position;
				// The camera moves one world unit per pixel, against the pointer: a pointer moving
				// up 20 pixels lowers the camera y by 20, which scrolls the content upward.
				target.y = this.m_Camera.transform.position.y - (inputPos.y - this.prevPos.y);
				this.m_Camera.transform.position = target;
				this.prevPos = inputPos;
			}
		}
	}
	
	/// <summary>
	/// A release without a drag is a tap that opens a link; after a drag, the camera snaps back
	/// inside its limits.
	/// </summary>
	public virtual void onInputEnded(UnityEngine.Vector2 inputPos)
	{
		if ((bool)this.m_OldSelectedBtn)
		{
			if (!this.isDragging)
			{
				object selectedLink = null;
				string selectedName = this.m_OldSelectedBtn.transform.name;
				// Finds the banner index from its clone name, then reads the link at that index.
				for (int i = 0; i < this.bannerCount; i++)
				{
					if (selectedName == Boo.Lang.Runtime.RuntimeServices.op_Addition("ScrollBanner", i))
					{
						// Links from downloaded banners are used first; cached links are used only
						// when no downloaded banner was kept.
						if (this.UrlFileToTextureComplete)
						{
							selectedLink = this.linkURL[i];
							this.scrollLink((string)Boo.Lang.Runtime.RuntimeServices.Coerce(selectedLink, typeof(string)));
							break;
						}
						if (this.LocalFileToTextureComplete)
						{
							selectedLink = this.linkLocalURL[i];
							this.scrollLink((string)Boo.Lang.Runtime.RuntimeServices.Coerce(selectedLink, typeof(string)));
							break;
						}
					}
				}
			}
			else
			{
				// If the camera is above the upper limit it is set to that limit; otherwise, if it
				// is below the lower limit, it is set to the lower one.
				if (!(this.m_Camera.transform.position.y <= this.bannerYUpperLimit))
				{
					UnityEngine.Vector3 target = this.m_Camera.transform.position;
					target.y = this.bannerYUpperLimit;
					this.m_Camera.transform.position = target;
				}
				else
				{
					if (!(this.m_Camera.transform.position.y >= this.bannerYDownLimit))
					{
						UnityEngine.Vector3 target = this.m_Camera.transform.position;
						target.y = this.bannerYDownLimit;
						this.m_Camera.transform.position = target;
					}
				}
			}
			// Clearing the selection here allows the next press to raycast again.
			this.isDragging = false;
			this.m_OldSelectedBtn = null;
		}
	}
	
	public virtual void hideAD()
	{
	}
	
	public virtual void appearAD()
	{
	}
	
	/// <summary>
	/// Downloads the config up to five times, then finds the promotion whose zone attribute equals
	/// a fixed zone name and, inside it, the ad whose id equals ADid and whose type is "scroll".
	/// </summary>
	public virtual System.Collections.IEnumerator Parsing()
	{
		int errorCount = 0;
		string url = "http://www.adserver.example/download/ad_test/config.xml";
		UnityEngine.WWW www = null;
		int i = 0;
		// Stops at the first download with no error, so i reaches 5 only when all five attempts
		// failed.
		for (; i < 5; i++)
		{
			www = new UnityEngine.WWW(url);
			yield return www;
			
			if (www.error == null)
			{
				break;
			}
		}
		
		if (i >= 5)
		{
			this.error();
			this.aha.active = false;
		}
		else
		{
			this.xmlText = www.text;
			XMLParser parser = new XMLParser();
			this.node = parser.Parse((string)Boo.Lang.Runtime.RuntimeServices.Coerce(this.xmlText, typeof(string)));
			string zone = "korea";
			this.zoneIndex = - 1;
			string adType = "scroll";
			this.adIndex = - 1;
			string adID = this.ADid;
			// Paths given to GetValue and GetNodeList are built by joining node names and child
			// indices with '>', and attributes are marked with '@'.
			XMLNodeList promotions = this.node.GetNodeList("config>0>promotionGroup>0>promotion");
			int promotionCount = promotions.Count;
			for (i = 0; i < promotionCount; i++)
			{
				if (this.node.GetValue(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", i), ">@zone")) == zone)
				{
					this.zoneIndex = i;
					break;
				}
			}
			
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.zoneIndex, - 1))
			{
				this.error();
			}
			else
			{
				XMLNodeList ads = this.node.GetNodeList(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", this.zoneIndex), ">ad"));
				int adCount = ads.Count;
				for (i = 0; i < adCount; i++)
				{
					if (this.node.GetValue(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", this.zoneIndex), ">ad>"), i), ">@id")) == this.ADid)
					{
						this.adIndex = i;
						// When the ad with a matching id is not of the scroll type, the coroutine
						// reports an error and ends without building banners.
						if (this.node.GetValue(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", this.zoneIndex), ">ad>"), this.adIndex), ">@type")) != adType)
						{
							this.error();
							yield break;
						}
						break;
					}
				}
				
				if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.adIndex, - 1))
				{
					this.error();
				}
				else
				{
					// scrollBanner only runs when both a zone and an ad were found.
					this.StartCoroutine_Auto(this.scrollBanner());
					yield break;
				}
			}
		}
	}
	
	/// <summary>
	/// Downloads the images of every sub-ad and turns those inside their date window into banners
	/// that replace any shown before.
	/// </summary>
	public virtual System.Collections.IEnumerator scrollBanner()
	{
		this.linkArr.Clear();
		bool UrlDownOK = false;
		object imageUrl = null;
		int i = 0;
		object subIndex = null;
		XMLNodeList subAds = this.node.GetNodeList(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", this.zoneIndex), ">ad>"), this.adIndex), ">subAD"));
		int subAdCount = subAds.Count;
		object CopyBanner = null;
		object stopDate = null;
		object startDate = null;
		UnityEngine.GameObject prevBanner = null;
		prevBanner = this.aha;
		for (i = 0; i < subAdCount; i++)
		{
			subIndex = i;
			// The image address is the promotion's imageurl attribute followed by the sub-ad's
			// image attribute.
			imageUrl = Boo.Lang.Runtime.RuntimeServices.op_Addition(this.node.GetValue(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", this.zoneIndex), ">@imageurl")), this.node.GetValue(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", this.zoneIndex), ">ad>"), this.adIndex), ">subAD>"), subIndex), ">@image")));
			UnityEngine.WWW www = new UnityEngine.WWW((string)Boo.Lang.Runtime.RuntimeServices.Coerce(imageUrl, typeof(string)));
			yield return www;
			
			if (www.error == null)
			{
				stopDate = this.node.GetValue(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", this.zoneIndex), ">ad>"), this.adIndex), ">subAD>"), subIndex), ">@adStop"));
				startDate = this.node.GetValue(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", this.zoneIndex), ">ad>"), this.adIndex), ">subAD>"), subIndex), ">@adStart"));
				// linkArr and savedTexture each get one entry per accepted sub-ad, in the same
				// order, so position i refers to the same sub-ad in both arrays.
				if (this.isValidDate((string)Boo.Lang.Runtime.RuntimeServices.Coerce(startDate, typeof(string)), (string)Boo.Lang.Runtime.RuntimeServices.Coerce(stopDate, typeof(string))))
				{
					this.linkArr.Add(subIndex);
					this.savedTexture.Add(www.texture);
				}
			}
		}
		
		this.linkURL.Clear();
		for (i = 0; i < this.linkArr.Count; i++)
		{
			// Runs only on the first accepted sub-ad, so cached banners are removed and names
			// restart at ScrollBanner0 only when at least one downloaded banner replaces them.
			if (!UrlDownOK)
			{
				this.ClearBanner();
				this.bannerCount = 0;
				UrlDownOK = true;
			}
			
			CopyBanner = UnityEngine.Object.Instantiate(this.aha) as UnityEngine.GameObject;
			subIndex = i;
			this.SBanners.Add(CopyBanner);
			this.tmpBanner = (UnityEngine.GameObject)Boo.Lang.Runtime.RuntimeServices.Coerce(CopyBanner, typeof(UnityEngine.GameObject));
			UnityEngine.Vector3 target = this.tmpBanner.transform.position;
			// Each clone sits one template height below the previous one, starting from the
			// template itself.
			target.y = prevBanner.transform.position.y - this.tmpBanner.transform.localScale.y;
			this.tmpBanner.transform.position = target;
			this.tmpBanner.renderer.material.mainTexture = (UnityEngine.Texture)Boo.Lang.Runtime.RuntimeServices.Coerce(this.savedTexture[Boo.Lang.Runtime.RuntimeServices.UnboxInt32(subIndex)], typeof(UnityEngine.Texture));
			// Moved down with each banner so that, at this limit, the bottom of the view lines up
			// with the bottom of the lowest banner.
			this.bannerYDownLimit = this.tmpBanner.transform.position.y - this.tmpBanner.transform.localScale.y * 0.5F + this.m_Camera.orthographicSize;
			this.tmpBanner.transform.name = Boo.Lang.Runtime.RuntimeServices.op_Addition("ScrollBanner", this.bannerCount);
			prevBanner = this.tmpBanner;
			this.linkURL.Add(this.node.GetValue(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", this.zoneIndex), ">ad>"), this.adIndex), ">subAD>"), this.linkArr[i]), ">@link")));
			this.bannerCount++;
		}
		
		// With no downloaded texture, taps go on using cached links, if there are any.
		if (this.savedTexture.Count == 0)
		{
			this.UrlFileToTextureComplete = false;
		}
		else
		{
			this.UrlFileToTextureComplete = true;
		}
		
		// The cache is refreshed from the new banners before the template object is hidden.
		this.StartCoroutine_Auto(this.UploadPNG());
		this.aha.active = false;
		yield break;
	}
	
	/// <summary>
	/// Pops every banner from SBanners and deactivates it; the objects are deactivated, not
	/// destroyed.
	/// </summary>
	public virtual void ClearBanner()
	{
		for (int i = this.SBanners.Count; i > 0; i--)
		{
			UnityEngine.GameObject banner = null;
			banner = (UnityEngine.GameObject)Boo.Lang.Runtime.RuntimeServices.Coerce(this.SBanners.Pop(), typeof(UnityEngine.GameObject));
			banner.active = false;
		}
	}
	
	/// <summary>
	/// Both date strings and the current time are reduced to 14 digits, yyyyMMddHHmmss, after
	/// removing '/', ':' and spaces; the result is true only when start is strictly before now and
	/// stop is strictly after now.
	/// </summary>
	public virtual bool isValidDate(string startDate, string stopDate)
	{
		bool dateCheck = true;
		string currentDateTime = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
		bool isStart = false;
		bool isStop = false;
		// Strings shorter than 14 characters after this stripping make the Substring calls below
		// throw.
		startDate = startDate.Replace(":", string.Empty);
		startDate = startDate.Replace("/", string.Empty);
		startDate = startDate.Replace(" ", string.Empty);
		stopDate = stopDate.Replace(":", string.Empty);
		stopDate = stopDate.Replace("/", string.Empty);
		stopDate = stopDate.Replace(" ", string.Empty);
		currentDateTime = currentDateTime.Replace(":", string.Empty);
		currentDateTime = currentDateTime.Replace("/", string.Empty);
		currentDateTime = currentDateTime.Replace(" ", string.Empty);
		int sYear = UnityScript.Lang.UnityBuiltins.parseInt(startDate.Substring(0, 4));
		int sMonth = UnityScript.Lang.UnityBuiltins.parseInt(startDate.Substring(4, 2));
		int sDay = UnityScript.Lang.UnityBuiltins.parseInt(startDate.Substring(6, 2));
		int sHour = UnityScript.Lang.UnityBuiltins.parseInt(startDate.Substring(8, 2));
		int sMinute = UnityScript.Lang.UnityBuiltins.parseInt(startDate.Substring(10, 2));
		int sSecond = UnityScript.Lang.UnityBuiltins.parseInt(startDate.Substring(12, 2));
		int dYear = UnityScript.Lang.UnityBuiltins.parseInt(stopDate.Substring(0, 4));
		int dMonth = UnityScript.Lang.UnityBuiltins.parseInt(stopDate.Substring(4, 2));
		int dDay = UnityScript.Lang.UnityBuiltins.parseInt(stopDate.Substring(6, 2));
		int dHour = UnityScript.Lang.UnityBuiltins.parseInt(stopDate.Substring(8, 2));
		int dMinute = UnityScript.Lang.UnityBuiltins.parseInt(stopDate.Substring(10, 2));
		int dSecond = UnityScript.Lang.UnityBuiltins.parseInt(stopDate.Substring(12, 2));
		int cYear = UnityScript.Lang.UnityBuiltins.parseInt(currentDateTime.Substring(0, 4));
		int cMonth = UnityScript.Lang.UnityBuiltins.parseInt(currentDateTime.Substring(4, 2));
		int cDay = UnityScript.Lang.UnityBuiltins.parseInt(currentDateTime.Substring(6, 2));
		int cHour = UnityScript.Lang.UnityBuiltins.parseInt(currentDateTime.Substring(8, 2));
		int cMinute = UnityScript.Lang.UnityBuiltins.parseInt(currentDateTime.Substring(10, 2));
		int cSecond = UnityScript.Lang.UnityBuiltins.parseInt(currentDateTime.Substring(12, 2));
		// The fields are compared from year down to second; the first field that differs decides,
		// for example a start that matches now down to the hour with minute 29 against 30 sets
		// isStart at the minute step.
		if (sYear < cYear)
		{
			isStart = true;
		}
		else
		{
			if (sYear > cYear)
			{
				return false;
			}
		}
		
		if (!isStart)
		{
			if (sMonth < cMonth)
			{
				isStart = true;
			}
			else
			{
				if (sMonth > cMonth)
				{
					return false;
				}
			}
		}
		
		if (!isStart)
		{
			if (sDay < cDay)
			{
				isStart = true;
			}
			else
			{
				if (sDay > cDay)
				{
					return false;
				}
			}
		}
		
		if (!isStart)
		{
			if (sHour < cHour)
			{
				isStart = true;
			}
			else
			{
				if (sHour > cHour)
				{
					return false;
				}
			}
		}
		
		if (!isStart)
		{
			if (sMinute < cMinute)
			{
				isStart = true;
			}
			else
			{
				if (sMinute > cMinute)
				{
					return false;
				}
			}
		}
		
		// If start matches now in every field, down to the second, the method returns false.
		if (!isStart)
		{
			if (sSecond < cSecond)
			{
				isStart = true;
			}
			else
			{
				return false;
			}
		}
		
		// The same field-by-field order is used for the stop time, which must be later than now.
		if (dYear > cYear)
		{
			isStop = true;
		}
		else
		{
			if (dYear < cYear)
			{
				return false;
			}
		}
		
		// dateCheck is always true, so this test means the stop time has not yet been shown to be
		// later.
		if (isStop != dateCheck)
		{
			if (dMonth > cMonth)
			{
				isStop = true;
			}
			else
			{
				if (dMonth < cMonth)
				{
					return false;
				}
			}
		}
		
		if (isStop != dateCheck)
		{
			if (dDay > cDay)
			{
				isStop = true;
			}
			else
			{
				if (dDay < cDay)
				{
					return false;
				}
			}
		}
		
		if (isStop != dateCheck)
		{
			if (dHour > cHour)
			{
				isStop = true;
			}
			else
			{
				if (dHour < cHour)
				{
					return false;
				}
			}
		}
		
		if (isStop != dateCheck)
		{
			if (dMinute > cMinute)
			{
				isStop = true;
			}
			else
			{
				if (dMinute < cMinute)
				{
					return false;
				}
			}
		}
		
		if (isStop != dateCheck)
		{
			if (dSecond > cSecond)
			{
				isStop = true;
			}
			else
			{
				if (dSecond < cSecond)
				{
					return false;
				}
			}
		}
		
		// A stop time equal to now in every field leaves isStop false, so the result is false.
		return isStop == dateCheck;
	}
	
	public virtual void Positioning()
	{
	}
	
	/// <summary>
	/// For at most the first three banners, copies the pixels under each banner from the rendered
	/// screen to a PNG file, and writes a text file holding that PNG's base name and the banner's
	/// link.
	/// </summary>
	public virtual System.Collections.IEnumerator UploadPNG()
	{
		string fileName = null;
		string link = null;
		object text = null;
		object bytes = null;
		float x1;
		x1 = default(float);
		float x2;
		x2 = default(float);
		float y1;
		y1 = default(float);
		float y2;
		y2 = default(float);
		object fileID = null;
		int subAdIndex;
		subAdIndex = default(int);
		for (int i = 0; i < this.SBanners.Count; i++)
		{
			// The loop ends after index 2, so no more than three banners are saved per run.
			if (i > 2)
			{
				break;
			}
			
			// ReadPixels needs the frame to be fully rendered, so each capture waits until the end
			// of the frame.
			yield return new UnityEngine.WaitForEndOfFrame();
			this.tmpBanner = (UnityEngine.GameObject)Boo.Lang.Runtime.RuntimeServices.Coerce(this.SBanners[i], typeof(UnityEngine.GameObject));
			UnityEngine.Texture2D texScroll = new UnityEngine.Texture2D((int)this.tmpBanner.transform.localScale.x, (int)this.tmpBanner.transform.localScale.y, UnityEngine.TextureFormat.RGB24, false);
			// Banner world positions are taken as pixel offsets from the screen centre; for
			// example, an 800x600 screen and a 400x100 banner at (0, -150) give a rectangle at
			// (200, 100) that is 400 wide and 100 tall.
			x1 = this.halfWidth - this.tmpBanner.transform.localScale.x * 0.5F + this.tmpBanner.transform.position.x;
			y1 = this.halfHeight - this.tmpBanner.transform.localScale.y * 0.5F + this.tmpBanner.transform.position.y;
			x2 = x1 + this.tmpBanner.transform.localScale.x;
			y2 = y1 + this.tmpBanner.transform.localScale.y;
			texScroll.ReadPixels(new UnityEngine.Rect(x1, y1, x2 - x1, y2 - y1), 0, 0);
			texScroll.Apply();
			bytes = texScroll.EncodeToPNG();
			UnityEngine.Object.Destroy(texScroll);
			subAdIndex = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(this.linkArr[i]);
			fileName = this.node.GetValue(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", this.zoneIndex), ">ad>"), this.adIndex), ">@id"));
			// The name is the ad id, "subAdScroll", the sub-ad index, an underscore, then the stop
			// date; after the replacements below, the stop date becomes yyyyMMdd_HHmmss.
			fileName = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(fileName, "subAdScroll"), subAdIndex), "_");
			fileName = Boo.Lang.Runtime.RuntimeServices.op_Addition(fileName, this.node.GetValue(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", this.zoneIndex), ">ad>"), this.adIndex), ">subAD>"), subAdIndex), ">@adStop")));
			fileName = fileName.Replace(".jpg", string.Empty);
			fileName = fileName.Replace(".png", string.Empty);
			fileName = fileName.Replace("/", string.Empty);
			fileName = fileName.Replace("\\", string.Empty);
			// Spaces become underscores, so the date and the time end up as the second and third
			// parts that isValidLatestImg splits out.
			fileName = fileName.Replace(" ", "_");
			fileName = fileName.Replace(":", string.Empty);
			link = this.node.GetValue(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", this.zoneIndex), ">ad>"), this.adIndex), ">subAD>"), subAdIndex), ">@link"));
			fileID = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(this.node.GetValue(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("config>0>promotionGroup>0>promotion>", this.zoneIndex), ">ad>"), this.adIndex), ">@id")), "subAdScroll"), subAdIndex);
			string path = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(UnityEngine.Application.persistentDataPath, "/"), fileName), ".png");
			System.IO.File.WriteAllBytes(path, (byte[])Boo.Lang.Runtime.RuntimeServices.Coerce(bytes, typeof(byte[])));
			text = fileName;
			text = Boo.Lang.Runtime.RuntimeServices.op_Addition(text, "\n");
			text = Boo.Lang.Runtime.RuntimeServices.op_Addition(text, link);
			// The text file is named by ad id, "subAdScroll" and index, so imageToTexture finds it
			// with the pattern ADid followed by a wildcard and ".txt".
			string path2 = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(UnityEngine.Application.persistentDataPath, "/"), fileID), ".txt");
			System.IO.File.WriteAllText(path2, (string)Boo.Lang.Runtime.RuntimeServices.Coerce(text, typeof(string)));
		}
	}
	
	/// <summary>
	/// Builds banners from files cached by UploadPNG: reads each matching text file, skips any
	/// whose stop time has passed, and loads the PNG it names through a file URL.
	/// </summary>
	public virtual System.Collections.IEnumerator imageToTexture()
	{
		object fileID = null;
		object url = null;
		int subAdCount;
		subAdCount = default(int);
		int subAdIndex;
		subAdIndex = default(int);
		UnityScript.Lang.Array savedIndex = new UnityScript.Lang.Array();
		string path = UnityEngine.Application.persistentDataPath;
		string searchTxtPattern = Boo.Lang.Runtime.RuntimeServices.op_Addition(this.ADid, "*.txt");
		string[] txtDir = System.IO.Directory.GetFiles(path, searchTxtPattern);
		UnityEngine.GameObject prevBanner = this.aha;
		this.savedLocalTexture.Clear();
		this.linkLocalURL.Clear();
		for (int i = 0; i < txtDir.Length; i++)
		{
			string[] fileName;
			try
			{
				fileName = System.IO.File.ReadAllLines(txtDir[i]);
			}
			catch (System.Exception )
			{
				continue;
			}
			
			if (!this.isValidLatestImg(fileName[0]))
			{
				continue;
			}
			
			url = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("file:///", UnityEngine.Application.persistentDataPath), "/"), fileName[0]), ".png");
			UnityEngine.WWW wwwScroll = new UnityEngine.WWW((string)Boo.Lang.Runtime.RuntimeServices.Coerce(url, typeof(string)));
			yield return wwwScroll;
			
			if (wwwScroll.error != null)
			{
				this.error();
			}
			else
			{
				this.savedLocalTexture.Add(wwwScroll.texture);
				UnityEngine.GameObject CopyBanner = UnityEngine.Object.Instantiate(this.aha) as UnityEngine.GameObject;
				this.SBanners.Add(CopyBanner);
				UnityEngine.Vector3 target = CopyBanner.transform.position;
				// Stacks each cached banner below the previous one, starting from the template,
				// just as scrollBanner does.
				target.y = prevBanner.transform.position.y - prevBanner.transform.localScale.y;
				CopyBanner.transform.position = target;
				CopyBanner.renderer.material.mainTexture = wwwScroll.texture;
				CopyBanner.transform.name = Boo.Lang.Runtime.RuntimeServices.op_Addition("ScrollBanner", this.bannerCount);
				this.bannerYDownLimit = CopyBanner.transform.position.y - CopyBanner.transform.localScale.y * 0.5F + this.m_Camera.orthographicSize;
				prevBanner = CopyBanner;
				this.linkLocalURL.Add(fileName[1]);
				this.bannerCount++;
			}
		}
		
		// This flag lets error() act, and lets taps use linkLocalURL when no downloaded banner was
		// kept.
		if (this.savedLocalTexture.Count == 0)
		{
			this.LocalFileToTextureComplete = false;
		}
		else
		{
			this.LocalFileToTextureComplete = true;
		}
	}
	
	/// <summary>
	/// Splits the cached name on '_' and joins parts 1 and 2, the date and the time, into a
	/// 14-digit stop value; an ad id containing '_' would shift these parts.
	/// </summary>
	public virtual bool isValidLatestImg(string fileName)
	{
		string currentDateTime = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
		string settingDateTime = null;
		bool isValidTime = false;
		string[] splitFileName = fileName.Split(new char[]{'_'});
		string dateTimeToSec = Boo.Lang.Runtime.RuntimeServices.op_Addition(splitFileName[1], splitFileName[2]);
		// The fixed first argument has a year field lower than the current year, so the start
		// check always passes and only the stop time decides.
		isValidTime = this.isValidDate("11111111111111", dateTimeToSec);
		return isValidTime;
	}
	
	/// <summary>
	/// Calls ParsingFail only when cached banners were loaded; otherwise it returns without doing
	/// anything.
	/// </summary>
	public virtual void error()
	{
		if (!this.LocalFileToTextureComplete)
		{
			return;
		}
		
		this.ParsingFail();
	}
	
	public virtual void scrollLink(string link)
	{
		UnityEngine.Application.OpenURL(link);
	}
	
	/// <summary>
	/// Deletes every file in persistentDataPath whose name starts with ADid, which covers both the
	/// cached PNG files and the text files, since both names begin with the ad id.
	/// </summary>
	public virtual void deleteFiles()
	{
		string path = UnityEngine.Application.persistentDataPath;
		string searchFilePattern = Boo.Lang.Runtime.RuntimeServices.op_Addition(this.ADid, "*");
		string[] filePaths = System.IO.Directory.GetFiles(path, searchFilePattern);
		for (int i = 0; i < filePaths.Length; i++)
		{
			System.IO.File.Delete(filePaths[i]);
		}
	}
	
	public virtual void ParsingFail()
	{
	}
	
	public virtual void Main()
	{
	}
}
