using UnityEngine;
using System.Collections;
using System.IO;
using UnityScript.Lang;

[System.Serializable]
public class Parser : MonoBehaviour
{
	public GameObject		AdFold;
	public Camera			m_Camera;
	public string			ADtype;
	public string			ADid;
	public object			xmlText;
	public XMLNode			node;
	public float			width;
	public float			height;
	public float			halfWidth;
	public float			halfHeight;
	public GameObject		subAdRoll;
	public GameObject		subAdRoll_BG;
	public object			zoneIndex;
	public object			adIndex;
	public object			Link;
	public UnityScript.Lang.Array	linkURL = new UnityScript.Lang.Array();
	public UnityScript.Lang.Array	savedTexture = new UnityScript.Lang.Array();
	public GameObject		m_AdFoldBG;
	
	private float			AdFoldImgPosY;
	private float			AdRollImgPosX;
	private bool			foldButtonOff = false;
	private bool			rollButtonOff = false;
	private bool			AdDown = false;
	private bool			AdUp = false;
	private bool			AdLeft = false;
	private bool			AdRight = false;
	private bool			LocalFileToTextureComplete = false;
		
	//--------------------------------------------------------
	// STEP NO.1
	// Start Function
	// Load Latest image and Standard Texture
	//--------------------------------------------------------
	
	public virtual void Start()
	{
		width = Screen.width;
		height = Screen.height;
		halfWidth = width * 0.5f;
		halfHeight = height * 0.5f;
		// Half the screen height as orthographic size makes one world unit equal one screen pixel.
		// The pixel maths in hideAD, Positioning and both UploadPNG overloads depends on this.
		m_Camera.orthographicSize = height * 0.5f;
		// Cached images are loaded before the network config, so a banner can show while
		// config.xml downloads. This also lets error() tell whether something is already on
		// screen.
		StartCoroutine(this.imageToTexture());
		Positioning();
		SMDebug.Log("What's");
		StartCoroutine(this.Parsing());
		SMDebug.Log("Wrong?");
	}
	//-------------------------------------
	
	//--------------------------------------------------------
	// STEP NO.5
	// Image down Function per Frame
	//--------------------------------------------------------	
	
	public virtual void Update ()
	{
		if(AdDown)
			this.hideAD();
		if(AdUp)
			this.appearAD();
		if(AdLeft)
			this.hideAD();			
		if(AdRight)
			this.appearAD();
	}
	
	
	public virtual void hideAD()
	{
		switch(ADid)
		{
			case "ad3" :
			{
				Vector3 stopped;
				Vector3 moved;
				moved = AdFold.transform.position;
				moved.y -= 50;
				AdFold.transform.position = moved;
				// The banner moves 50 units a frame until it is fully below the screen edge plus a
				// 10-unit margin, then snaps there and stops.
				if(!(AdFold.transform.position.y >= -halfHeight-AdFold.transform.localScale.y*0.5f-10))
				{
					stopped = AdFold.transform.position;
					stopped.y = -halfHeight-AdFold.transform.localScale.y*0.5f-10;
					AdFold.transform.position = stopped;
					AdDown = false;
				}
				break;
			}
			case "ad1":
			{
				Vector3 stopped;
				Vector3 moved;
				moved = subAdRoll.transform.position;
				moved.x -= 50;
				subAdRoll.transform.position = moved;
				// The roll slides left until its right edge has passed the left screen edge.
				if(!(subAdRoll.transform.position.x >= -halfWidth-subAdRoll.transform.localScale.x*0.5f))
				{
					stopped = subAdRoll.transform.position;
					stopped.x = -halfWidth-subAdRoll.transform.localScale.x*0.5f;
					subAdRoll.transform.position = stopped;
					AdLeft = false;
				}
				break;
			}
		}
	}
	
	public virtual void appearAD()
	{
		switch(ADid)
		{
			case "ad3" :
			{
				Vector3 stopped;
				Vector3 moved;
				moved = AdFold.transform.position;
				moved.y += 50;
				AdFold.transform.position = moved;
				// The banner rises until it reaches the rest position saved by Positioning, then
				// snaps to it.
				if(!(AdFold.transform.position.y <= AdFoldImgPosY))
				{
					stopped = AdFold.transform.position;
					stopped.y = AdFoldImgPosY;
					AdFold.transform.position = stopped;
					AdUp = false;
				}
				break;
			}
			case "ad1":
			{
				Vector3 stopped;
				Vector3 moved;
				moved = subAdRoll.transform.position;
				moved.x += 50;
				subAdRoll.transform.position = moved;
				// The target is the x saved by rollClicked just before sliding out.
				if(!(subAdRoll.transform.position.x <= AdRollImgPosX))
				{
					stopped = subAdRoll.transform.position;
					stopped.x = AdRollImgPosX;
					subAdRoll.transform.position = stopped;
					AdRight = false;
				}
				break;
			}
		}
	}
	

	//--------------------------------------------------------
	// STEP No.2
	// Parsing Function
	// Parsing server's xml file(data) like a type,ad id, zone and etc...
	//--------------------------------------------------------	
	
	public virtual IEnumerator Parsing()
	{
		string url = "http://ads.example/download/ad_test/config.xml";
		WWW www = new WWW(url); 
		yield return www;
		if(www.error != null)
		{
	  		error();
	  		yield break;
		}
		xmlText = www.text;
		XMLParser parser = new XMLParser();
		node = parser.Parse((string)xmlText);
		
		string zone = "korea";	// Fixed at Korea....
		zoneIndex = -1; // zone index number is -1 in firstly. if it is fixed, index number is changed.
		
		string adType = ADtype; // From galvorix.js, entire variable(AdType) is saved at ADtype of parser
		adIndex = -1;	// A index number should be -1 at don't have proper ad id.

		//--------------------------------------------------------
		// Parser process
		// check parsing file for ID, zone, type
		// return zoneIndex, adIndex
		//--------------------------------------------------------
		
		//When we don't know a array position for data we should parse all array position.
		//And save the position
		//Through this, we can get latest ZONE index number
		int i = 0;
		// Promotions are scanned until one lacks a zone attribute, and the first whose zone
		// matches wins.
		while( node.GetValue("config>0>promotionGroup>0>promotion>" + i + ">@zone") != null ){
			if(node.GetValue("config>0>promotionGroup>0>promotion>" + i + ">@zone") == zone){
				zoneIndex = i;
				break;
			}
			i++;
		}
		// zoneIndex holds a boxed int, so Equals(-1) compares values.
		if(zoneIndex.Equals(-1))
		{
			error(); // FATAL ERROR
		}
		else
		{
			i = 0;
			while(node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+i+">@id") != null) {
				if(node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+i+">@id") == ADid){
					adIndex = i;
					// adType is existed. AdType is validation.
					if(node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+">@type") != adType)
					{
						error();
						yield break;
					}
					break;
				}
				i++;
			}
			
			if(node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+">@use") == "off") {
				LocalFileToTextureComplete = false;
				error();
				yield break;
			}
			if(adIndex.Equals(-1)){
				error(); // FATAL ERROR
			}
			else
			{
				string ADtypeStr = adType;
				switch(ADtypeStr)
    			{
        			case "fold":
            			StartCoroutine(this.foldBanner()); // adType is fold, latest imagedownload from server/ this function is executed in class
           				break;
        			case "roll":
            			StartCoroutine(this.rollBanner()); // adType is roll, latest image download from server on rolling
            			break;
    			}
			}
		}// main end
	}
//end of Ad Type Check before image loading
	
	public virtual IEnumerator foldBanner()
	{
	// imgage feed link
		string imageUrl = node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">@imageurl") +
					 node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+">@image");
	//start of image download and wait for download complete
		WWW www = new WWW(imageUrl);
		yield return www;
		//if imageuse is off, it should be return
		if(node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+">@use") == "off")
		{
			LocalFileToTextureComplete = false;
			error();
			yield break;
		}
		//validation ad by date per fold banner
		string StartDate = node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+">@adStart");
		string StopDate = node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+">@adStop");
		if(!isValidDate(StartDate,StopDate))
		{
			error();
			yield break;
		}
		
		yield return www; // Waiting www complete
		string Error = www.error;
		if (Error != null) { // if www error is not null, FATAL ERROR
	  		error();
   			yield break;
		} else {
			Link = node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+">@link");
			// Fold Image set as www texture
			AdFold.renderer.material.mainTexture = www.texture; 
			StartCoroutine(this.UploadPNG());
		}
	}
//end of foldBanner
	
	public virtual IEnumerator rollBanner()
	{
		XMLNodeList subAds = node.GetNodeList("config>0>promotionGroup>0>promotion>" + zoneIndex + ">ad>" + adIndex + ">subAD"); 
		// How many subAd ? Get SubAD count
		int ADcount = subAds.Count;
		string imageUrl;
		UnityScript.Lang.Array linkArr = new UnityScript.Lang.Array();
		object subIndex; // subscriptID from server
		
		string StartDate;
		string StopDate;
		bool isSavedTextureClear = false;
		bool isUsing = true;
		
		for(int i = 0; i < ADcount; i++)
		{
			subIndex = i;      
            StartDate = node.GetValue("config>0>promotionGroup>0>promotion>" + zoneIndex + ">ad>" + adIndex + ">subAD>" + subIndex + ">@adStart");
        	StopDate = node.GetValue("config>0>promotionGroup>0>promotion>" + zoneIndex + ">ad>" + adIndex + ">subAD>" + subIndex + ">@adStop");
			imageUrl = node.GetValue("config>0>promotionGroup>0>promotion>" + zoneIndex + ">@imageurl") +
				node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>" + adIndex + ">subAD>" + subIndex + ">@image");	
			// For Roll banner, Get subAD count ! And also get each subAD image
			// Saved in List 
			
			WWW www = new WWW(imageUrl); // www receiving
			yield return www;
			
			if(node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+">subAD>"+subIndex+">@use") == "off") 
				isUsing = false;
			else
				isUsing = true;
				
			// validation with date and subAD image's exist.
			// If error occur, pass continue.
			if(www.error != null || !isValidDate(StartDate,StopDate) || isUsing == false)
			{
				continue;
			}
			
			// first get, List will be refresh
			if(!isSavedTextureClear)
			{
				savedTexture.Clear();
				isSavedTextureClear = true;
			}
			// linkArr keeps the XML subAD index, not the position in savedTexture. Links and saved
			// file names still point at the right subAD when earlier ones were skipped.
			linkArr.Add(subIndex);
			savedTexture.Add(www.texture);
		}
		//------------------------end of for
		// texture or linkURL is empty, it shows FATAL ERROR
		if(isSavedTextureClear == false)
		{
			error();
			yield break;
		}
		// set first array image as subAdRoll texture
   		subAdRoll.renderer.material.mainTexture = (Texture)savedTexture[0];
		// group roll banner subscription use the array's first url. and set a link for banner
		// Link is saved in global Parser's Link.
		Link = node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+
		   					">subAD>"+linkArr[0]+">@link");
   		// waiting 3 sec. for banner rolling
   		
   		int rotation = 0;
		bool uploadComplete = false;
		bool DeleteFilesComplete = false;
		// This counts the images that passed the checks, not the subAD entries.
		ADcount = savedTexture.length;
   		while(true)
   		{
   			// Temp latest2 group data set refresh = true
   			// And upload PNG in latest2
   			if(!uploadComplete)
   			{	
   				if(!DeleteFilesComplete)
   				{
   					deleteFiles();
   					DeleteFilesComplete = true;
   				}
   				StartCoroutine(this.UploadPNG((int)linkArr[rotation],rotation));
   			}
   			
   			yield return new WaitForSeconds(3);
   			
   			// Setting rotation to -1 makes the next index 0. Example with 3 textures: shown
   			// indices go 1, 2, then rotation 2 wraps and index 0 is shown.
   			if(rotation >= ADcount - 1) {	// rolling array file count
            	rotation = -1;
            	uploadComplete = true;
            }
            subAdRoll.renderer.material.mainTexture = (Texture)savedTexture[rotation +1]; // image updated
   			Link = node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+
   								">subAD>"+linkArr[rotation+1]+">@link");  // link updated
   			rotation++;
   		}//end of while
   		// Cycle of Array sequence index
   		// At every turn, save images for latest image and
   		// link of each subscription
		
	}
//end of rollBanner	
	
	public virtual bool isValidDate(string startDate, string stopDate)
	{
		string nowStr = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); // now date
		bool @base = false; // return value
		bool cross = false; // return value
		
		startDate = startDate.Replace(":",string.Empty);
		startDate = startDate.Replace("/",string.Empty);
		startDate = startDate.Replace(" ",string.Empty);
		stopDate = stopDate.Replace(":",string.Empty);
		stopDate = stopDate.Replace("/",string.Empty);
		stopDate = stopDate.Replace(" ",string.Empty);
		
		nowStr = nowStr.Replace(":",string.Empty);
		nowStr = nowStr.Replace("/",string.Empty);
		nowStr = nowStr.Replace(" ",string.Empty);
		
		// Each string must keep at least 14 characters once ':', '/' and ' ' are removed, or
		// Substring throws. Fields are read by position as yyyyMMddHHmmss.
		int startYear = UnityBuiltins.parseInt(startDate.Substring(0,4));
		int startMonth = UnityBuiltins.parseInt(startDate.Substring(4,2));
		int startDay = UnityBuiltins.parseInt(startDate.Substring(6,2));
		int startHour = UnityBuiltins.parseInt(startDate.Substring(8,2));
		int startMin = UnityBuiltins.parseInt(startDate.Substring(10,2));
		int startSEC = UnityBuiltins.parseInt(startDate.Substring(12,2));
		
		int stopYear = UnityBuiltins.parseInt(stopDate.Substring(0,4));
		int stopMonth = UnityBuiltins.parseInt(stopDate.Substring(4,2));
		int stopDay = UnityBuiltins.parseInt(stopDate.Substring(6,2));
		int stopHour = UnityBuiltins.parseInt(stopDate.Substring(8,2));
		int stopMin = UnityBuiltins.parseInt(stopDate.Substring(10,2));
		int stopSEC = UnityBuiltins.parseInt(stopDate.Substring(12,2));
		
		int nowYear = UnityBuiltins.parseInt(nowStr.Substring(0,4));
		int nowMonth = UnityBuiltins.parseInt(nowStr.Substring(4,2));
		int nowDay = UnityBuiltins.parseInt(nowStr.Substring(6,2));
		int nowHour = UnityBuiltins.parseInt(nowStr.Substring(8,2));
		int nowMin = UnityBuiltins.parseInt(nowStr.Substring(10,2));
		int nowSEC = UnityBuiltins.parseInt(nowStr.Substring(12,2));
		
		// Fields are compared from year down to second, and the first one that differs decides. If
		// every field equals now, @base stays false, so start must be strictly before now.
		if(startYear < nowYear)
			@base = true;
		else if(startYear > nowYear)
			return false;
			
		if(@base == false)
			if(startMonth < nowMonth)
				@base = true;
			else if(startMonth > nowMonth)
				return false;
				
		if(@base == false)
			if(startDay < nowDay)
				@base = true;
			else if(startDay > nowDay)
				return false;
			
		if(@base == false)
			if(startHour < nowHour)
				@base = true;
			else if(startHour > nowHour)
				return false;
			
		if(@base == false)
			if(startMin < nowMin)
				@base = true;
			else if(startMin > nowMin)
				return false;
			
		if(@base == false)
			if(startSEC < nowSEC)
				@base = true;
			else if(startSEC > nowSEC)
				return false;
		
		if(@base == false)// not passed.(Fail)
			return false;
		
		// cross validation	
			
		if(stopYear > nowYear)
			cross = true;
		else if(stopYear < nowYear)
			return false;
			
		if(cross != true)
			if(stopMonth > nowMonth)
				cross = true;
			else if(stopMonth < nowMonth)
				return false;
				
		if(cross != true)
			if(stopDay > nowDay)
				cross = true;
			else if(stopDay < nowDay)
				return false;
			
		if(cross != true)
			if(stopHour > nowHour)
				cross = true;
			else if(stopHour < nowHour)
				return false;
			
		if(cross != true)
			if(stopMin > nowMin)
				cross = true;
			else if(stopMin < nowMin)
				return false;
			
		if(cross != true)
			if(stopSEC > nowSEC)
				cross = true;
			else if(stopSEC < nowSEC)
				return false;
				
		if(cross == true)
			return true;
		else
			return false;
	}
	
	//--------------------------------------------------------
	// STEP No.3
	// Positioning Function.
	// Initial Position Setting
	//--------------------------------------------------------	
	
	public virtual void Positioning()
	{
		switch(ADid)
		{
			case "ad1":
			{
				break;
			}
			case "ad2":
			{
				break;
			}
			case "ad3":
			{
				Vector3 dest = AdFold.transform.position;
				dest.x = 0;
				AdFold.transform.position = dest;

				dest = AdFold.transform.position;
				// This rests the banner flush with the bottom edge. The y is stored so appearAD
				// can return to it.
				dest.y = -halfHeight + AdFold.transform.localScale.y*0.5f;
				AdFold.transform.position = dest;
				AdFoldImgPosY = AdFold.transform.position.y;
				break;
			}
		}
	}
	
	//--------------------------------------------------------
	// Upload texture
	//--------------------------------------------------------	
	
	// For Roll banner, Fold banner is uploadable
	public virtual IEnumerator UploadPNG(int subAdIndex, int rotation)
	{
		string fileName;
		string text;
		byte[] bytes;
		float x1;
		float x2;
		float y1;
		float y2;
		string fileID;
		string link;

		// ReadPixels copies from the current screen, so the capture waits until the frame is
		// rendered. It grabs whatever is drawn in the banner's rectangle at that moment.
		yield return new WaitForEndOfFrame();
		
		// The texture size truncates the scale to whole pixels.
		Texture2D tex = 
		new Texture2D((int)subAdRoll.transform.localScale.x,(int)subAdRoll.transform.localScale.y,TextureFormat.RGB24,false);
		// setting x, y position to readpixel for tex
		x1 = halfWidth-subAdRoll.transform.localScale.x*0.5f + subAdRoll.transform.position.x;
		y1 = halfHeight-subAdRoll.transform.localScale.y*0.5f + subAdRoll.transform.position.y;
		x2 = x1 + subAdRoll.transform.localScale.x;
		y2 = y1 + subAdRoll.transform.localScale.y;
		tex.ReadPixels(Rect.MinMaxRect(x1,y1,x2,y2),0,0);
		tex.Apply();
		bytes = tex.EncodeToPNG();
		Destroy(tex);

		
		fileName = node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+
									">@id") + "subAdRoll" + subAdIndex + "_";
		fileName = fileName + node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+
									">subAD>"+subAdIndex+">@adStop");
		
		fileName = fileName.Replace(".jpg",string.Empty);
		fileName = fileName.Replace(".png",string.Empty);
		fileName = fileName.Replace("/",string.Empty);
		fileName = fileName.Replace(" ","_");
		fileName = fileName.Replace(":",string.Empty);
		// make a name to apply difference. For example, name + _ + adStop date 
	    
	    link = node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+
									">subAD>"+subAdIndex+">@link");
	// Texture2d and parsed name change processes are finished
	// In this section, name is changed for savable png and txt file
	// naming rule is latest_date(adStop).
	// there are two seperate files. first is png another is txt
	// png is saved as date and edited parsed name.
	// txt is saved as id and edited parsed name. the parsed name is stuffed inside the txt file
	// this system's goal is changing the fold banner to roll banner without huge bug fixing.
	// because the roll banner check file as png file.
	
	// and the txt file is for having a url of subscription of client.
	// Each Text file should be unic for each subscription, which is the reason of the subAdIndex.

		fileID = node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+
									">@id") + "subAdRoll" + subAdIndex;
		string url = Application.persistentDataPath + "/" + fileName + ".png";
		System.IO.File.WriteAllBytes(url, bytes);
		text = fileName;
		text += "\n";
		text += link;
		url =  Application.persistentDataPath + "/" + fileID + ".txt";
		System.IO.File.WriteAllText(url, text);
		
	}
	
	//--------------------------------------------------------
	// Upload texture
	//--------------------------------------------------------	
	
	// Fold banner is uploadable
	public virtual IEnumerator UploadPNG()
	{
		SMDebug.Log("Fold Check Point");
		string fileName;
		string link;
		string text;
		byte[] bytes;
		float x1;
		float x2;
		float y1;
		float y2;
		string fileID;
		
		string ADtypeStr = ADtype;
		switch(ADtypeStr)
    	{
        	//--------------------------------------------------------
        	case "fold":
            	yield return new WaitForEndOfFrame();
				Texture2D tex = 
				new Texture2D((int)AdFold.transform.localScale.x,(int)AdFold.transform.localScale.y,TextureFormat.RGB24,false);
				x1 = halfWidth-AdFold.transform.localScale.x*0.5f + AdFold.transform.position.x;
				// This is the same world-to-pixel conversion as the roll capture, applied to the
				// fold banner.
				y1 = halfHeight + AdFold.transform.position.y - AdFold.transform.localScale.y*0.5f;
				x2 = x1 + AdFold.transform.localScale.x;
				y2 = y1 + AdFold.transform.localScale.y;
				tex.ReadPixels(
				Rect.MinMaxRect(x1, y1, x2, y2),
				0, 0);
				tex.Apply();
				bytes = tex.EncodeToPNG();
				Destroy(tex);
	
				fileName = node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+
											">@id") + "_";
				fileName = fileName + node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+
											">@adStop");
				
				fileName = fileName.Replace(".jpg",string.Empty);
				fileName = fileName.Replace(".png",string.Empty);
				fileName = fileName.Replace("/",string.Empty);
				fileName = fileName.Replace(" ","_");
				fileName = fileName.Replace(":",string.Empty);
				
				link = node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+
											">@link");
				// This matches imageToTexture, which reads ADid + ".txt". Parsing only reaches
				// here when the XML id equals ADid.
				fileID = node.GetValue("config>0>promotionGroup>0>promotion>"+zoneIndex+">ad>"+adIndex+
											">@id");
				
				string url = Application.persistentDataPath + "/" + fileName + ".png";
				System.IO.File.WriteAllBytes(url, bytes);
				text = fileName;
				text += "\n";
				text += link;
				url =  Application.persistentDataPath + "/" + fileID + ".txt";
				System.IO.File.WriteAllText(url, text);
           		break;
        	//--------------------------------------------------------
        	//Roll banner maked data jump
        	case "roll":
            	break;
    	}
	}

	
	//--------------------------------------------------------
	// STEP No.3
	// Load Latest image and Standard Texture
	//--------------------------------------------------------	
	
	public virtual IEnumerator imageToTexture()
	{
		string fileID;
		string url;
			string ADtypeStr = ADtype;
			switch(ADtypeStr)
    		{
        		//--------------------------------------------------------
        		case "fold":
					fileID = ADid;
		
					string[] fileName;
					try{
						fileName = System.IO.File.ReadAllLines(Application.persistentDataPath + "/" + fileID + ".txt");
					}catch(System.Exception){
						SMDebug.Log("fileError");
						LocalFileToTextureComplete = false;
						yield break;
					}
					if(!isValidLatestImg(fileName[0]))
					{
						SMDebug.Log("No Valid latestImage");
						LocalFileToTextureComplete = false;
						yield break;
					}
					else
					{// LATEST image validation. fileName[0] is latestLoadImg of regen text.
						SMDebug.Log("Valid latestImage");
						url = "file:///" + Application.persistentDataPath + "/" + fileName[0] + ".png";
						Link = fileName[1];
					}						
					while(true)
					{
						WWW www = new WWW(url);
						yield return www;
						//--------------------------------------
						AdFold.renderer.material.mainTexture = www.texture;
						LocalFileToTextureComplete = true;
						yield break;
					}	
					// Get null image from server. path setting like file:///..... at Android side
					// Application.pathstart is at start point like "/var/....
					// If I add before url variable, it appear like that /file:///data/data/
					// In the Packages check file.
		
		//----------------------------------------------------------
        		case "roll":
        
					string path = Application.persistentDataPath;
   					// Roll text files are named ID + "subAdRoll" + index, so this pattern finds
   					// all of them. Fold uses the bare ID + ".txt".
   					string searchTxtPattern = ADid + "*.txt";
   					string[] txtDir = System.IO.Directory.GetFiles(path , searchTxtPattern);
   					savedTexture.Clear();
   					linkURL.Clear();
   					for(int i = 0 ; i < txtDir.Length ; i++)
   					{
   						try{	// if file is save like this "A_SAVE1.txt", it should be error
   							fileName = System.IO.File.ReadAllLines(txtDir[i]);
   						}catch(System.Exception){
   							SMDebug.Log("fileError");
   							continue;
   						}
   						
   						if(!isValidLatestImg(fileName[0]))
						{
							SMDebug.Log("No Valid latestImage");
						} // Before download, LATEST image validationg with txt file
						else{
							url = "file:///" + Application.persistentDataPath + "/" + fileName[0] + ".png";
							WWW wwwRoll = new WWW(url);		
							
							yield return wwwRoll;			
							savedTexture.Add(wwwRoll.texture);
					
							//--------------Allmost Finish LOCAL LATEST-----
							if(LocalFileToTextureComplete == false)
							{
   								subAdRoll.renderer.material.mainTexture = (Texture)savedTexture[0];
								LocalFileToTextureComplete = true;
							}
				// manage for roll link array
							linkURL.Add(fileName[1]); // Last link should be saved
							Link = linkURL[0];
						}//end isValid
					}// end for
					if(savedTexture.Count == 0)
					{
						SMDebug.Log("ClickHere");
						LocalFileToTextureComplete = false;
					}
					break;
			}
	}

	
	//	STEP 6 istime
	//--------------------------------------------------------
	// Latest image date validation.
	//--------------------------------------------------------	
	
	public virtual bool isValidLatestImg(string fileName)
	{
		bool result;
		string startDate;
		
		// The name must look like ID_yyyyMMdd_HHmmss, which is what UploadPNG writes from an
		// adStop in "yyyy/MM/dd HH:mm:ss" form: '/' and ':' are dropped and the space becomes '_'.
		// Parts 1 and 2 rejoin into the 14 digits isValidDate needs, so an ID containing '_'
		// shifts the parts.
		string[] arrFile = fileName.Split("_"[0]);
		startDate = arrFile[1] + arrFile[2];
		//--------
		SMDebug.Log("ITS!! "+startDate);
		// The fixed start parses to year 1111, earlier than the current year, so the start half
		// always passes. Only the saved adStop decides whether the cached image is still shown.
		result = isValidDate("11111111111111",startDate);
		SMDebug.Log("ITS!! "+result);
		//--------------------------
		return result;
	}
	
	
	public virtual void error()
	{
		switch(ADtype)
		{
			case "fold" :
			{
				// A banner that already shows a cached image stays visible. Only when nothing was
				// loaded is it collapsed to zero scale.
				if(!LocalFileToTextureComplete)
				{
					AdFold.transform.localScale = new Vector2(0,0);
					m_AdFoldBG.transform.localScale = new Vector2(0,0);
				}
				break;
			}
			case "roll":
			{
				if(!LocalFileToTextureComplete)
				{
					subAdRoll.transform.localScale = new Vector2(0,0);
					subAdRoll_BG.transform.localScale = new Vector2(0,0);
				}
				else
				{
				// error -> triggered ParsingFail function
					StartCoroutine (this.ParsingFail());
				}
				
				break;
			}
		}

		SMDebug.Log("Error~!");
	}
	
	//--------------------------------------------------------
	// STEP No.8
	//--------------------------------------------------------
	public virtual void destroy()
	{

	}
	
	//--------------------------------------------------------
	// STEP No.7
	// Load triggered when the error is happened during parsing
	//--------------------------------------------------------
	public virtual bool CompleteLatestOrDefaultImageToBanner()
	{
		string ADtypeStr = ADtype;
		bool result = false;
		switch(ADtypeStr)
    	{
        	case "fold":
        		StartCoroutine (this.imageToTexture ());
        		result = true;
            	break;
        	case "roll":
        		StartCoroutine (this.imageToTexture ());
				result = true;
            	break;
    	}
    	return result;
   	}
	
	public virtual void link()
	{
		Application.OpenURL((string)Link);
	}
	
	public virtual void deleteFiles()
	{
		string path = Application.persistentDataPath;
   		// This removes every file whose name starts with ADid, both PNG and txt, so captures from
   		// earlier runs do not pile up.
   		string searchTxtPattern = ADid + "*";
   		string[] txtDir = System.IO.Directory.GetFiles(path , searchTxtPattern);
   		SMDebug.Log("files???" + txtDir.Length);
   		for(int i = 0 ; i < txtDir.Length ; i++)
   		{
   			System.IO.File.Delete(txtDir[i]);
   		}
	}
	
	public virtual IEnumerator ParsingFail()
	{
		string ADtypeStr = ADtype;
		switch(ADtypeStr)
    	{
        	case "fold" :
				
				break;
        	case "roll" :
				int ADcount = savedTexture.Count;
   				int rotation = 0;
   				while(true)
   				{
   					yield return new WaitForSeconds(3);
   			
   					// This is the same wrap as in rollBanner. linkURL and savedTexture are filled
   					// in pairs in imageToTexture, so one index picks a matching image and link.
   					if(rotation >= ADcount - 1)
   					{	// rolling array file count
            			rotation = -1;
            		}
            		subAdRoll.renderer.material.mainTexture = (Texture)savedTexture[rotation +1]; // image updated
   					Link = linkURL[rotation+1];  // link updated
   					rotation++;
   			
   				}//end of while
   				// Cycle of Array sequence index
   				// At every turn, save images for latest image and
   				// link of each subscription
		}
	}
	
	public virtual void foldClicked()
	{
		// Each click toggles the state; Update then animates until the move flag clears.
		if(!foldButtonOff)
		{
			AdDown = true;
			foldButtonOff = true;
		}
		else
		{
			AdUp = true;
			foldButtonOff = false;
		}
	}
	
	public virtual void rollClicked()
	{
		if(!rollButtonOff)
		{
			// The current x is stored before sliding out so appearAD returns here.
			AdRollImgPosX = subAdRoll.transform.position.x;
			AdLeft = true;
			rollButtonOff = true;
		}
		else
		{
			AdRight = true;
			rollButtonOff = false;
		}
	}
}
