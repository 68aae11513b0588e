/*
 * Prepares a mission race behind a loading screen. Start reads the selected mission from the
 * database, fills the goal, reward and title labels, then starts LoadStage and NextLevel as
 * concurrent coroutines. LoadStage can reload the stage, stops its fountain, collects start
 * positions and launches one LoadCar per car. LoadCar loads each car's scene additively, then
 * places, names and configures the car and leaves it inactive under m_LoadedCar. NextLevel waits
 * until the player's car and every non-empty AI entry sit there, keeps the stage and cars alive
 * and loads the next scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MLoadingMain : LoadingMain {

	public UILabel m_L_MissionGoal;
	public UILabel m_L_RewardKP;
	public UILabel m_L_RewardEXP;
	public UISprite m_BGSprite;

	private kRacingDB m_Database;
	private ArrayList m_MissionList;
	private int m_MissionNo;
	private Hashtable myMission;
	/// <summary>
	/// Set in Start when gameMode is "MSmart"; LoadCar then loads the "SM" variant of each car and
	/// skips SetAbility.
	/// </summary>
	private bool isSmartMission = false;

	public override void Start() {
		m_SharedData = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		m_Database = (kRacingDB)m_SharedData.GetComponent(typeof(kRacingDB));
		m_MissionList = m_Database.GetMissionList();
		m_MissionNo = Convert.ToInt32(m_SharedData.getData("MissionNo"));
		// MissionNo is 1-based, so mission 1 reads list index 0.
		myMission = m_MissionList[m_MissionNo-1] as Hashtable;
		// The reward string holds two '/'-separated pairs of KP:EXP; for example "100:50/30:10"
		// gives 100 KP and 50 EXP on the first side and 30 KP and 10 EXP on the second.
		string[] rewards = (myMission["reward"] as string).Split('/');
		string[] win_rewards = rewards[0].Split(':');
		string[] lose_rewards = rewards[1].Split(':');
		string userName = (string)m_SharedData.getData("Name");
		Hashtable userCurMission = m_Database.GetUserInfo(userName)[0] as Hashtable;
		// " "[0] is the space character, so the first space-separated token of the user's mission
		// field is parsed as the current mission number.
		int curMissionNo = int.Parse((userCurMission["mission"] as string).Split(" "[0])[0]);
		// Localized texts are stored as ':'-separated variants, indexed by the current language
		// value.
		m_L_MissionGoal.text = (myMission["clear_desc"] as string).Split(':')[(int)ChangeLanguagePack.language];
		// When the user's current mission number is greater than this mission's, the second reward
		// pair is shown; otherwise the first.
		if(curMissionNo > m_MissionNo) { 
			m_L_RewardKP.text = lose_rewards[0];
			m_L_RewardEXP.text = lose_rewards[1];	
		}
		else {
			m_L_RewardKP.text = win_rewards[0];
			m_L_RewardEXP.text = win_rewards[1];	
		}

		m_StageString.text = (myMission["mis_name"] as string).Split(':')[(int)ChangeLanguagePack.language];
		m_StageShadowString.text = m_StageString.text;
		m_BGSprite.spriteName = myMission["etc"] as string;

		if((myMission["gameMode"] as string).Equals("MSmart"))
			isSmartMission = true;
		
		StartCoroutine("LoadStage", m_SharedData.getData("selectedStage"));
    	StartCoroutine("NextLevel");
	}

	public override IEnumerator LoadStage(String stage) {
		// The stage scene is only loaded here when an OldLoadedStage object exists; otherwise an
		// existing LoadedStage is used as is.
		GameObject oldLoadStage = GameObject.Find("OldLoadedStage");
		if(oldLoadStage != null) {
			Destroy(oldLoadStage);
			AsyncOperation async = Application.LoadLevelAdditiveAsync(stage);
			while(!async.isDone)
				yield return null;
		}		

		m_Stage = GameObject.Find("LoadedStage");

		GameObject checkObj = m_Stage.transform.FindChild("Effect").gameObject;  
		int childCount = checkObj.transform.GetChildCount();
		FountainManager fountain = null;
		
		for(int i = 0; i < childCount; i++) {
			GameObject child = checkObj.transform.GetChild(i).gameObject;
			if(child.name.Equals("Ef_Event_Fountain_01")) {
				fountain = (FountainManager)child.GetComponent(typeof(FountainManager));
				break;
			}
		}
		if(fountain != null)
			fountain.StopFountain();
	
		checkObj = m_Stage.transform.FindChild("Position").gameObject;  
		childCount = checkObj.transform.GetChildCount();
		for(var i = 0; i < childCount; i++) {
			GameObject child = checkObj.transform.GetChild(i).gameObject;
			// Positions are collected in child order: index 0 is the player's, and index i+1
			// belongs to AI entry i.
			if(child.name.Equals("Position_Start"))
				m_CarPositions.Add(child.transform);
		}
		
		object userCarModel = m_SharedData.getData("CarModel");		
		object userName = m_SharedData.getData("Name");
		StartCoroutine( LoadCar("user", userName as string, userCarModel as string, ( (m_CarPositions[0]) as Transform).position, new Vector3( 0, (m_CarPositions[0] as Transform).rotation.eulerAngles.y, 0 ) ));	
		string joinAI = myMission["joinAI"] as string;
		string[] AIs = joinAI.Split('/');
		
		for(int i = 0; i < AIs.Length; i++) {
			// Empty entries still use up a position index, so in "a:1//b:2" entry "b:2" gets
			// position 3.
			if(AIs[i].Length > 0) {
				string[] AIdata = AIs[i].Split(':');
				// The whole entry is passed as partStr; its first ':' field is the AI user name,
				// and LoadCar applies the remaining fields as part IDs.
				StartCoroutine( LoadCar("ai", AIdata[0] , AIs[i] ,( ((m_CarPositions[i+1]) as Transform).position), new Vector3( 0, ((m_CarPositions[i+1]) as Transform).rotation.eulerAngles.y, 0 )));
			}
		}
	}	
	
	public override IEnumerator LoadCar(String userType, String userName, String partStr, Vector3 position, Vector3 rotation) {

		// Only the first row of each query result is used.
		Hashtable userinfo = m_Database.GetUserInfo(userName)[0] as Hashtable;
		Hashtable carinfo = m_Database.GetDefaultCarInfo(userName, Convert.ToInt32(userinfo["defaultcarid"]))[0] as Hashtable;
		String carname = m_Database.GetCarName(Convert.ToInt32(carinfo["carid"]));
		
		// Smart missions load the scene named with an "SM" suffix, so car "X" loads scene "XSM".
		if(isSmartMission)
			carname = carname + "SM";
			
		SMDebug.Log("model : " + carname + " / " + userName);
		AsyncOperation async = Application.LoadLevelAdditiveAsync(carname);
		while(!async.isDone)
			yield return null;

		GameObject car = GameObject.Find(carname);
        GameObject carObj = car.transform.FindChild("Car").gameObject;
 
		// Apply User Data to Car
        carObj.transform.position = position;
        Quaternion carRotation = carObj.transform.rotation;
        carRotation.eulerAngles = rotation;
        carObj.transform.rotation = carRotation;        

		// Once renamed, a later GameObject.Find for the same model name no longer returns this
		// car.
		car.gameObject.name = userinfo["nickname"] as string;
		car.transform.parent = m_LoadedCar.transform;
		
		// SetController
		CarControl carcontrol = carObj.GetComponent(typeof(CarControl)) as CarControl;
		CarGameLogic carLogic = (CarGameLogic)carObj.GetComponent(typeof(CarGameLogic));
		CarParts carParts = (CarParts)carObj.GetComponent(typeof(CarParts));
		string carColor = carinfo["carColor"] as string;
		// Colour strings of three characters or fewer leave m_CustomColor unchanged.
		if(carColor.Length>3) 
			carParts.m_CustomColor = carColor;
		carParts.SetParts(Convert.ToInt32(carinfo["carid"]), Convert.ToInt32(carinfo["p_bumperID"]), true);
		carParts.SetParts(Convert.ToInt32(carinfo["carid"]), Convert.ToInt32(carinfo["p_wheelID"]), true);
		carParts.SetParts(Convert.ToInt32(carinfo["carid"]), Convert.ToInt32(carinfo["p_mufflerID"]), true);
		carParts.SetParts(Convert.ToInt32(carinfo["carid"]), Convert.ToInt32(carinfo["p_spoilerID"]), true);
		carParts.SetParts(Convert.ToInt32(carinfo["carid"]), Convert.ToInt32(carinfo["p_colorID"]), true);
		carParts.SetParts(Convert.ToInt32(carinfo["carid"]), Convert.ToInt32(carinfo["p_decalID"]), true);

        if(userType.Equals("user")) {
            carLogic.m_Type = CarGameLogic.userType_MyCar;
			carLogic.m_isMyCar = true;
			if(!isSmartMission)
				carParts.SetAbility();
		}
		else if(userType.Equals("network user"))
			carLogic.m_Type = CarGameLogic.userType_OthersCar;
		else if(userType.Equals("ai")) {
			// An AI nickname with one ':'-free name keeps the name set above; several names pick
			// the current language's variant.
			string[] aiName = (userinfo["nickname"] as string).Split(':');
			if(aiName.Length > 1)
				car.gameObject.name = aiName[(int)ChangeLanguagePack.language];
			carLogic.m_Type = CarGameLogic.userType_AICar;
			string[] parts = partStr.Split(':');
			
			// Starts at 1 because field 0 is the AI user name; each non-empty field after it is
			// applied as an extra part ID.
			for(int i=1; i<parts.Length; i++) {
				if(parts[i].Length > 0)
					carParts.SetParts(Convert.ToInt32(carinfo["carid"]), int.Parse(parts[i]), true);
			}
			if(!isSmartMission) {
				// For mission 3, AI cars get 0.8 as the second SetAbility argument.
				if(m_MissionNo==3)
					carParts.SetAbility(userName, 0.8f);
				else
					carParts.SetAbility(userName);
			}
		}
		else if(userType.Equals("ai2")) {
			carcontrol.readUserInput = false;
			carLogic.m_Type = 3;
		}

		// The car stays inactive under m_LoadedCar, where NextLevel counts it.
		car.SetActiveRecursively(false);
	}

	public override IEnumerator NextLevel() {
		// Wait For Finish loading between SharedData and Loading Screen loading objects
		string joinAI = myMission["joinAI"] as string;
		// Empty entries load no car, so only the others are counted, plus the player.
		string[] AIs = joinAI.Split(new char[] {'/'}, StringSplitOptions.RemoveEmptyEntries);
		while(m_LoadedCar.transform.GetChildCount() < AIs.Length + 1) 
            yield return null;
	
		// Both objects survive the LoadLevel below, which would otherwise unload the current
		// scene's objects.
		DontDestroyOnLoad(m_LoadedCar);
		DontDestroyOnLoad(m_Stage);

		// destroy loading object
		Destroy(GameObject.Find("LoadedSound"));

		// The target scene name comes from the nextScene entry in SharedData.
		String next = (string)m_SharedData.getData("nextScene");
		Application.LoadLevel(next);
	}

}
