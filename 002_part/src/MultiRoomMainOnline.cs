/*
 * Runs the online multiplayer waiting room, where the host picks a map and the players gather
 * before a race. Start wires up SharedData, the database, the network level loader and
 * KRacerClient, puts a display car in place, then calls InitUI to show either the host or the
 * guest UI. Room state is kept in KRacerClient.connectedPlayer as colon-separated entries
 * "name:carType:GUID:readyLevel:carInfo:nickname". OnReceiveBroadcastMsgFromOnline updates that
 * list from incoming messages, and RefreshUserList redraws the slots from it. The map choice
 * travels as "sprite:textIndex:mapIndex" through wifi_changeStage into ChangeStage, and GameStart
 * broadcasts the race settings before loading the "loading" level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class MultiRoomMainOnline : MonoBehaviour {
	

	// Editor view variables.

	public SharedData m_SharedData;												// in editor view
	public Camera m_MainCamera;													// Main Camera.
	public GameObject m_HostUI;													// Host UI.
	public GameObject m_GuestUI;												// Guest UI.

	public UISprite m_HostMultiModeTitle;										// Title sprite of Host UI.
	public UISprite m_GuestMultiModeTitle;										// Title sprite of Guest UI.
	public string[] m_ModeSpriteNames;											// Sprite name of Title.
	
	public MultiRoomPlayerSlot m_HostSlot;										// Host slot.
	public MultiRoomPlayerSlot[] m_HostPlayerSlot;								// Host slot list.
	public MultiRoomPlayerSlot m_GuestSlot;										// Guest slot.
	public MultiRoomPlayerSlot[] m_GuestPlayerSlot;								// Guest slot list.

	public UISprite m_HostMapSprite;                                            // Selected Map Sprite.
	public UISprite m_GuestMapSprite;                                           // Selected Map Sprite.
	public string[] m_MapSpriteNames;                                           // array for map sprite names.
	public string[] m_RoomSpriteNames;                                          // same sprite for dedicated http server.

	public UILabel m_HostMapNameLabel;
	public UILabel m_HostMapNameLabelShadow;
	public UILabel m_GuestMapNameLabel;
	public UILabel m_GuestMapNameLabelShadow;

	/// <summary>
	/// Index shared by the parallel arrays m_MapSpriteNames, m_MapNames, m_RoomSpriteNames,
	/// m_MapPreLoadedSceneNames and m_BackGroundName. Those arrays must stay aligned and at least
	/// as long as the largest index in use.
	/// </summary>
	public int m_CurSelectedMap;											// Currently selected map.
	public int[] m_MapNames = new int[] {66, 67, 68, 69, 175, 70, 71, 72, 73, 176};	// Textmesh indices for the map names.
	

	public string[] m_MapPreLoadedSceneNames;                                   // Array for preLoadedScene names.
	public string[] m_CarTypeSprites;											// sprite names for carType images according to carType index.
	public string[] m_PingSprites;												// sprite names for ping images accrding to ping level.
	public ArrayList m_Players = new ArrayList();											// Player List.

	public bool m_IsHost;												// true if this user is Host.
	
	public GameObject m_CarPosition;										// Car Position.
	public GameObject m_LoadedStage;												// Loaded Stage.
	public kRacingDB m_Database;												// Database script object.
	public NetworkLevelLoad_Online  m_NetworkLevelLoad;									// Script object for NetworkLoadLevel.
	public string[] m_SmartCarType;													// Smart CarType
	public string[] m_SpeedCarType;													// Speed CarType
	public GameObject m_BackGround;                 										// Selected back groudn
	/// <summary>
	/// Indexed by the map index. Entries 4 and 9 are the random choices, which GameStart turns into
	/// a concrete map.
	/// </summary>
	private string[] m_BackGroundName = new string[] {"smart_exciting",
													"smart_forest",
													"smart_circus",
													"smart_square",
													"smart_random",
													"speed_dream",
													"speed_icecream",
													"speed_rally",
													"speed_sky",
													"speed_random"
													};												// Back Ground Name of the room
	public GameObject m_ReadySprte;                                             // this will be shown only if some one clicks ready button
	public GameObject m_StartDisableBtn;                                         // Game Start Btn which is not available
	public GameObject m_WaitReadyPlayer;                                         // Game Start BUtton in game's eyes
	

	public UDPConnection m_UDPConnection;										// UDP Connection script. (Observer)
	private int carGroup = 10;													// Group of cars for random.

	public GameObject m_ReadyBtn;
	public GameObject m_OnlineNetwork;

	public KRacerClient m_KRacerClient;
	/// <summary>
	/// Either "speed" or "smart". The map arrows only stop on map sprite names that contain this
	/// text.
	/// </summary>
	public string m_QuickJoinMode;

	public GameObject m_BackGroundSoundPrefab;

	/// <summary>
	/// The order matters: InitUI reads the old "prevLevel" value before it is overwritten further
	/// down.
	/// </summary>
	public virtual void Start() {

		m_SharedData = GameObject.Find("/SharedData").GetComponent(typeof(SharedData)) as SharedData;
		m_Database = m_SharedData.GetComponent(typeof(kRacingDB)) as kRacingDB;		// set Database object.


		// In observer mode no display car is built. The observer coroutine removes TempCar and
		// loads the stage directly.
		if((bool)m_SharedData.getData("ObserverMode")){
			
			StartCoroutine(StartObserverProcess());

		}else{			
			
			// TempCar only exists here if an earlier pass through this scene left it behind. Its
			// first child is cloned as the car shown in the room.
			GameObject tmpCar = GameObject.Find("TempCar");
			if(tmpCar){

				// Wheel colliders are turned back on here because OnBackBtnClick turns them off
				// before leaving.
				SMUtil.SetActiveCarWheelCollider(tmpCar.transform.GetChild(0).gameObject, true);
				GameObject newCar = Instantiate(tmpCar.transform.GetChild(0).gameObject) as GameObject;
				GameObject innerNewCar = newCar.transform.FindChild("Car").gameObject;

				newCar.transform.parent = m_CarPosition.transform;
				newCar.transform.localPosition = Vector3.zero;
				newCar.transform.localRotation = default(Quaternion);

				innerNewCar.transform.localPosition = Vector3.zero;
				innerNewCar.transform.localRotation = default(Quaternion);

			}else{				

				// On a first visit, an empty TempCar container is created and SpawnCar fills it.
				// SpawnCar also places the clone at m_CarPosition.
				GameObject tmpCarObj = new GameObject("TempCar");
				GameObject loadedStage = GameObject.Find("LoadedStage");
				Transform parentPosition = loadedStage.transform.FindChild("Position").FindChild("Position_Result_Camera_01").transform;
				Transform dummyCarPosition = parentPosition.FindChild("Position_Result_01").transform;

				StartCoroutine(SpawnCar(tmpCarObj.transform, "user", (string)m_SharedData.getData("NickName")
				                , (string)m_SharedData.getData("CarModel")
				                , dummyCarPosition.position, dummyCarPosition.eulerAngles));
			}			
		}

		m_NetworkLevelLoad = FindObjectOfType(typeof(NetworkLevelLoad_Online)) as NetworkLevelLoad_Online;
		
		m_OnlineNetwork = GameObject.Find("OnlineNetwork");
		m_KRacerClient = m_OnlineNetwork.GetComponent(typeof(KRacerClient)) as KRacerClient;
		
		// Default stage name. GameStart and the observer path later overwrite the stage value.
		m_SharedData.setData("selectedStage", "MidnightCircus");

		if((bool) m_SharedData.getData("useQuickSpeed"))
			m_QuickJoinMode = "speed";
		else
			m_QuickJoinMode = "smart";

		// The music object is created only once. It is renamed so that this Find sees it on later
		// visits, and DontDestroyOnLoad keeps it across scene loads.
		GameObject loadedSound = GameObject.Find("LoadedSound");
		if(loadedSound == null)
		{
			loadedSound = Instantiate(m_BackGroundSoundPrefab) as GameObject;
			loadedSound.audio.volume = SMUtil.musicVolume;
			loadedSound.audio.Play();
			
			loadedSound.transform.name = "LoadedSound";
			DontDestroyOnLoad(loadedSound);
		}

		InitUI();

		// prevLevel must not be null, or Equals throws. After returning from WSmartResult with
		// ChallengeEvent above 0, the back press is simulated at once.
		string prevLevel = m_SharedData.getData("prevLevel") as string ;
		m_SharedData.setData("prevLevel", "MultiRoomOnline");
		if (prevLevel.Equals("WSmartResult")) // if prev level was a WSmartResult level
		{
			int val = PlayerPrefs.GetInt("ChallengeEvent");          // Let's see if challenge event 2 was completed.
			if (val > 0)
			{
				pressBack();
			}
		}
	}	

	/// <summary>
	/// Lays out the UI for the current role. It also registers this GameObject as the event handler
	/// of the level loader. Arriving from MultiPlayMain means a fresh room, so slots are cleared
	/// and this user announces itself. Any other previous level rebuilds the room from the player
	/// list and stage string kept on KRacerClient.
	/// </summary>
	public virtual void InitUI() {

		m_SharedData = GameObject.Find("/SharedData").GetComponent(typeof(SharedData)) as SharedData;
		
		string curNick = m_SharedData.getData("Name")as string;
		string curCarInfo = SMUtil.GetStrUserCarInfo(curNick);
		
		m_HostMultiModeTitle.spriteName = m_ModeSpriteNames[0];

		m_NetworkLevelLoad.m_ServerEvtHandler = gameObject;
		
		
		// The host announces itself with ready level 2, and guests use 1. RefreshUserList and
		// OnChangeModerator read field 3 to tell the host apart.
		if(m_KRacerClient.isHost){									// case :: Game Host.
			m_HostUI.SetActiveRecursively(true);						// Enable Host UI.
			if((m_SharedData.getData("prevLevel") as string) == "MultiPlayMain")
			{
				m_HostSlot.SetUnactiveSlot();
				m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_addClientPlayer", string.Format(				// Add this user to the player list
	                    "{0}:{1}:{2}:{3}:{4}:{5}", curNick
	                  , m_SharedData.getData("CarId"), m_KRacerClient.GUID, 2, curCarInfo, m_SharedData.getData("NickName")), string.Empty);
		
				for(int i = 0; i < m_HostPlayerSlot.Length; i ++)
					m_HostPlayerSlot[i].SetUnactiveSlot();								// make host slot unactive
			}
			else
			{
				RefreshUserList(m_KRacerClient.connectedPlayer);
				ChangeStage(m_KRacerClient.stageInfo);	
			}

			// Index 4 is the smart random map and 9 is the speed random map. This default is
			// broadcast even when ChangeStage has just applied a stored stageInfo, so the host
			// always starts on a random map.
			if((bool) m_SharedData.getData("useQuickSmart"))
				m_CurSelectedMap = 4;
			else
				m_CurSelectedMap = 9;
			
			m_NetworkLevelLoad.wifi_broadcastMsg("wifi_changeStage", string.Format("{0}:{1}:{2}", m_MapSpriteNames[m_CurSelectedMap]
				                                 , m_MapNames[m_CurSelectedMap], m_CurSelectedMap)
			                                   , string.Empty, true);
			
		}else{														// case :: game guest.
			m_GuestUI.SetActiveRecursively(true);						// enable guest UI.

			m_ReadySprte.SetActiveRecursively(false);
			
			if((m_SharedData.getData("prevLevel") as string) == "MultiPlayMain")
			{
				m_GuestSlot.SetUnactiveSlot();								// deactive guest slot.

				for(int i = 0; i < m_GuestPlayerSlot.Length; i ++)
					m_GuestPlayerSlot[i].SetUnactiveSlot();						// deactive remaining guest slot
				
				// A new guest first asks the host for the full list with its own GUID, then adds
				// itself. Observers do neither.
				if(!(bool) m_SharedData.getData("ObserverMode"))
				{
					m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_syncPlayerList", m_KRacerClient.GUID, string.Empty);

					m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_addClientPlayer", string.Format(
	                    "{0}:{1}:{2}:{3}:{4}:{5}", curNick
	                  , m_SharedData.getData("CarId"), m_KRacerClient.GUID, 1, curCarInfo, m_SharedData.getData("NickName")), string.Empty);
				}
			}
			else
			{
				RefreshUserList(m_KRacerClient.connectedPlayer);
				ChangeStage(m_KRacerClient.stageInfo);	
				m_ReadySprte.SetActiveRecursively(true);
			}

			// Guests are marked ready automatically, so the manual ready button is hidden.
			OnReadyBtnClick();
			
			m_ReadyBtn.SetActiveRecursively(false);
			
		}
		
	}
	
	
	
	/// <summary>
	/// Steps the map index back with wrap-around and skips maps that don't match m_QuickJoinMode.
	/// For example, with 10 maps, index 0 goes to 9. At least one sprite name must contain the
	/// mode, or the loop never ends.
	/// </summary>
	public virtual void OnLeftBtnClick() {				// Called on left btn clicked!
		
		SMDebug.Log("OnLeftBtnClick");
		
		m_CurSelectedMap --;
		if(m_CurSelectedMap < 0) m_CurSelectedMap = m_MapSpriteNames.Length - 1;

		while(!m_MapSpriteNames[m_CurSelectedMap].Contains(m_QuickJoinMode)){
			m_CurSelectedMap --;
			if(m_CurSelectedMap < 0) m_CurSelectedMap = m_MapSpriteNames.Length - 1;
		}
		
		UpdateHostInfo(0);
					
	}
	
	
	/// <summary>
	/// Steps forward with modulo wrap-around, for example from 9 to 10 % 10 = 0, then skips maps of
	/// the other mode the same way OnLeftBtnClick does.
	/// </summary>
	public virtual void OnRightBtnClick() {			// Called on right btn clicked!
		
		SMDebug.Log("OnRightBtnClick");			
		
		
		m_CurSelectedMap ++;
		m_CurSelectedMap %= m_MapSpriteNames.Length;

		while(!m_MapSpriteNames[m_CurSelectedMap].Contains(m_QuickJoinMode)){
			m_CurSelectedMap ++;
			m_CurSelectedMap %= m_MapSpriteNames.Length;
		}
		
		UpdateHostInfo(0);
		
	}

	/// <summary>
	/// Broadcasts the current map to the room and publishes it to KRacerClient as a colon-led
	/// string. For example, state 0 with 3 players gives ":&lt;mapName&gt;:&lt;roomSprite&gt;:0:3".
	/// GameStart passes 1 and the room screens pass 0.
	/// </summary>
	public virtual void UpdateHostInfo(int state) {

		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_changeStage", string.Format("{0}:{1}:{2}", m_MapSpriteNames[m_CurSelectedMap]
			                                 , m_MapNames[m_CurSelectedMap], m_CurSelectedMap)
		                                   , string.Empty, true);
		m_KRacerClient.updateHostInfo(
			":" + m_MapNames[m_CurSelectedMap] 		// stageName
			+ ":" + m_RoomSpriteNames[m_CurSelectedMap]		// snecificStageSpriteName
			+ ":" + state	// hostState
			+ ":" + m_KRacerClient.connectedPlayer.Count 		// usearCount
			);
	}

	/// <summary>
	/// Applies a "sprite:textIndex:mapIndex" string from the network. A malformed string, or an
	/// index outside any of the parallel arrays, is logged and ignored, and nothing changes.
	/// </summary>
	public virtual void ChangeStage (string selectedMap) {
		
		string[] selMapData = selectedMap.Split( ':');
		int mapTextIndex, mapIndex;
		if(selMapData.Length < 3
		   || !int.TryParse(selMapData[1], out mapTextIndex)
		   || !int.TryParse(selMapData[2], out mapIndex)
		   || mapIndex < 0 || mapIndex >= m_BackGroundName.Length
		   || mapIndex >= m_MapSpriteNames.Length || mapIndex >= m_MapNames.Length || mapIndex >= m_RoomSpriteNames.Length){
			SMDebug.LogWarning("Invalid stage info: " + selectedMap);
			return;
		}
		
		// Only the sprite and labels of the active role's UI are updated.
		if(m_KRacerClient.isHost){
			m_HostMapSprite.spriteName = selMapData[0];
			m_HostMapNameLabel.text = ChangeLanguagePack.GetText((TextType) int.Parse(selMapData[1]) );
			m_HostMapNameLabelShadow.text = ChangeLanguagePack.GetText((TextType) int.Parse(selMapData[1]) );
		}else{
			m_GuestMapSprite.spriteName = selMapData[0];
			m_GuestMapNameLabel.text = ChangeLanguagePack.GetText((TextType) int.Parse(selMapData[1]) );
			m_GuestMapNameLabelShadow.text = ChangeLanguagePack.GetText((TextType) int.Parse(selMapData[1]) );
		}
		
		SMDebug.Log("selectedMap : " + selectedMap);
		
		// Adopts the received index so that later arrows and broadcasts continue from the map
		// chosen remotely.
		m_CurSelectedMap = int.Parse(selMapData[2]);
		m_BackGround.GetComponent<UISprite>().spriteName = m_BackGroundName[m_CurSelectedMap];
	}
	
	
	
	/// <summary>
	/// Restores the host UI and rebuilds it through InitUI.
	/// </summary>
	public virtual void OnInviteFriendBackBtnClick() {			// Called on back btn clicked in "Friend" menu!
		
		m_HostUI.SetActiveRecursively(true);
		
		InitUI();
		
	}

	/// <summary>
	/// Leaving tells the others to drop this GUID, then clears the client's room state so the next
	/// room starts empty. A TempCar object must exist here, or Find returns null and the call
	/// throws.
	/// </summary>
	public virtual void OnBackBtnClick() {				// Called on back btn clicked!

		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_removePlayer", m_KRacerClient.GUID, string.Empty, true);
		
		m_KRacerClient.LeaveRoom();
		m_KRacerClient.connectedPlayer.Clear();
		m_KRacerClient.isHost = false;
		m_KRacerClient.loungeHostList = string.Empty;

		if(GameObject.Find("TempCar").transform.childCount > 0)
			SMUtil.SetActiveCarWheelCollider(GameObject.Find("TempCar").transform.GetChild(0).gameObject, false);
		else
			SMDebug.LogWarning("TempCar child count is 0!");

		// Tells MultiPlayMain to open the host list on arrival.
		m_SharedData.setData("RedirectHostList", true);
		Application.LoadLevel("MultiPlayMain");
	}

	/// <summary>
	/// The car is detached first, so destroying the TempCar container leaves the car in the scene.
	/// When TempCar has no child, nothing is destroyed.
	/// </summary>
	public virtual void RemoveTempCar() {

		GameObject tempCar = GameObject.Find("TempCar");
		if(tempCar.transform.childCount > 0)
		{
			tempCar.transform.GetChild(0).parent = null;
			Destroy(tempCar);	
		}
	}

	/// <summary>
	/// Marks the room as in play, sets the local race data, and broadcasts the same settings to
	/// every client. It then resets the server's load counters and sends all clients to the
	/// "loading" level. The final wifi_loadLevel broadcast must come last so the settings arrive
	/// first.
	/// </summary>
	public virtual void GameStart() {

		UpdateHostInfo(1);

		string carModel = m_SharedData.getData("CarModel") as string;
		// The car model name needs the "SM" suffix. It is appended once and never doubled.
		if(!carModel.Contains("SM")){
			carModel = carModel + "SM";
			m_SharedData.setData("CarModel", carModel);
		}
		
		m_SharedData.setData("selectedLevel", 0);
		m_SharedData.setData("aiActive", true);
		
		int playerCount = m_KRacerClient.connectedPlayer.Count;
		m_SharedData.setData("wifi_PlayerCount", playerCount);
		
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "wifi_PlayerCount", playerCount.ToString(), false);
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_resetPreSelectedStage", string.Empty, string.Empty, true);
		
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_removeTempCar", string.Empty, string.Empty, true);
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "selectedLevel", 0.ToString(), false);
		
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "aiActive", "false", false);		// continuous play for MultiPlay disabled
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "loadedStage", (string)m_SharedData.getData("loadedStage"), false);
		
		m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_resetDoneLoadStageNum", string.Empty, string.Empty);
		m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_resetDoneLoadCarNum", string.Empty, string.Empty);


		// A random map is turned into a concrete one. Random.Range(1, 5) returns 1 to 4, so index
		// 4 becomes 0 to 3 and index 9 becomes 5 to 8. Entries of m_MapPreLoadedSceneNames have
		// the form "mode:sceneName".
		int preLoadedScene = (m_CurSelectedMap == 4 || m_CurSelectedMap == 9) ? m_CurSelectedMap - Random.Range(1, 5) : m_CurSelectedMap;
		string[] preLoadedSceneNames = m_MapPreLoadedSceneNames[preLoadedScene].Split( ':');
		
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "selectedStage", preLoadedSceneNames[1], true);
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "selectedMode", preLoadedSceneNames[0], true);
		
		// Mode 0 goes to WSmartMode. Any other mode value goes to WSpeedMode.
		if(int.Parse(preLoadedSceneNames[0]) == 0)
			m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "nextScene", "WSmartMode", true);
		else		
			m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "nextScene", "WSpeedMode", true);
		
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_loadLevel", "loading", string.Empty, true);
		
	}

	/// <summary>
	/// Sends the final map choice as a buffered broadcast, then asks the server to begin the
	/// pre-game step. This method does not load anything.
	/// </summary>
	public virtual void OnStartBtnClick() {
		
		m_NetworkLevelLoad.wifi_broadcastBufMsg("wifi_changeStage", 
		                                 string.Format("{0}:{1}:{2}", m_MapSpriteNames[m_CurSelectedMap]
			                               , m_MapNames[m_CurSelectedMap], m_CurSelectedMap)
		                                   , string.Empty, true);	

		m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_preGameStart", string.Empty, string.Empty);
	}

	
	
	/// <summary>
	/// Redraws the slots from the player list. This user's own entry, found by GUID, fills the
	/// role's main slot. Other valid entries fill the remaining slots in list order, and leftover
	/// slots are cleared. Invalid entries are skipped. For example, 3 valid entries including our
	/// own give 2 filled slots plus the main slot.
	/// </summary>
	public virtual void RefreshUserList(ArrayList data) {	// Refresh Player slot list.
		
		MultiRoomPlayerSlot mySlot = null;							// My slot.
		MultiRoomPlayerSlot[] mySlotList = null;					// remained slots.
		
		if(m_KRacerClient.isHost){									// case :: I'm host.
			mySlot = m_HostSlot;
			mySlotList = m_HostPlayerSlot;

			// A host alone in the room sees the start-disabled button in place of start.
			if(data.Count == 1)
				m_StartDisableBtn.SetActiveRecursively(true);
			else
				m_StartDisableBtn.SetActiveRecursively(false);
		}else{														// case :: I'm guest.
			mySlot = m_GuestSlot;
			mySlotList = m_GuestPlayerSlot;
		}
		
		SMDebug.Log("data count : ----------------------------------------" + data.Count);
		
		int slotCount = 0;
		
		for(int i = 0; i < data.Count; i ++){
			
			SMDebug.Log("data(" + i + ")=" + (data[i] as string));
			
			if(!IsValidPlayerEntry(data[i] as string)){
				SMDebug.LogWarning("Invalid player data: " + (data[i] as string));
				continue;
			}
			
			if(slotCount <= mySlotList.Length){
				
				string[] strData = (data[i] as string).Split(':');
				
				string nick = null;
		
				Hashtable netUserInfo = m_SharedData.getData(strData[0]) as Hashtable;
				Hashtable userInfo;
				// On first sighting, user info is built from field 4 and stored under the
				// name in field 0. The user id is appended to NetUserIDs with ':' as separator, for
				// example "12:" then "12:34:".
				if(netUserInfo == null){
					netUserInfo = SMUtil.SetStrUserCarInfo(strData[4], true);
					userInfo = netUserInfo["htUserInfo"] as Hashtable;

					Hashtable storedUserInfo = new Hashtable();
					storedUserInfo.Add("userid", userInfo["userid"]);
					storedUserInfo.Add("nickname",userInfo["nickname"]);
					storedUserInfo.Add("carid",userInfo["defaultcarid"]);
					
					nick = userInfo["nickname"] as string;
		
					m_SharedData.setData(strData[0], storedUserInfo);

					string netUserIDs = m_SharedData.getData("NetUserIDs") as string;
					if(netUserIDs == null){
						netUserIDs = userInfo["userid"] + ":";
						m_SharedData.setData("NetUserIDs", netUserIDs);
					}else{
						netUserIDs += userInfo["userid"] + ":";
						m_SharedData.setData("NetUserIDs", netUserIDs);
					}
					
					SMDebug.Log("Add NetUserInfo : " + netUserIDs + " " + userInfo["userid"] + " : " 
					            + userInfo["nickname"] + " : " + userInfo["defaultcarid"]);

				}else{
					nick = netUserInfo["nickname"] as string;
					SMDebug.Log("NetUserInfo exist!!!!: " + nick);
				}
				
			
				SMDebug.Log("carType : "+ strData[1]);
				if(strData[2] != m_KRacerClient.GUID){			// case :: current slot is user.
					SMDebug.Log("nick : " + nick + ", " + strData[3]);
					if(slotCount >= mySlotList.Length)
						continue;
					// Field 1 selects the car type sprite, which IsValidPlayerEntry has
					// range-checked. The ping icon is always entry 4 of m_PingSprites. Field 3 is
					// passed as the ready level.
					mySlotList[slotCount].SetActiveSlot(nick, m_CarTypeSprites[int.Parse(strData[1])], m_PingSprites[4], int.Parse(strData[3]), strData[2]);  		// set player slot with sprite index as CarType, sprite index as ping, level as ready.					
					slotCount ++;
				}else{										// case :: current slot is host. set host's slot.
					// This user's own slot shows ready level 2 when hosting and 1 as a guest,
					// whatever field 3 holds.
					if(m_KRacerClient.isHost)
						mySlot.SetActiveSlot(nick, m_CarTypeSprites[int.Parse(strData[1])], m_PingSprites[4], 2, strData[2]);
					else
						mySlot.SetActiveSlot(nick, m_CarTypeSprites[int.Parse(strData[1])], m_PingSprites[4], 1, strData[2]);
				}
			}else
				break;
		}

		
		for(; slotCount < mySlotList.Length; slotCount ++)					// Reset remaining slot as unactive slot.
			mySlotList[slotCount].SetUnactiveSlot();

		
		// The host republishes its room info so the user count follows each change to the list.
		if(m_KRacerClient.isHost)
			UpdateHostInfo(0);
		
	}

	/// <summary>
	/// When a player joins, the host rebroadcasts the current map so the newcomer's ChangeStage
	/// shows it.
	/// </summary>
	public virtual void OnJoinedPlayerFromOnline() {
		
		if(m_KRacerClient.isHost)
			m_NetworkLevelLoad.wifi_broadcastMsg("wifi_changeStage", 
			                                 string.Format("{0}:{1}:{2}", m_MapSpriteNames[m_CurSelectedMap]
			                               , m_MapNames[m_CurSelectedMap], m_CurSelectedMap)
		                                   , string.Empty, true);

	}

	/// <summary>
	/// Turns this guest into the host. It swaps to the host UI and republishes the map and room
	/// info. It asks the server to remove the first other entry with ready level 2, which is the
	/// previous host. It then re-adds itself with level 2 and redraws the list.
	/// </summary>
	public virtual void OnChangeModerator() {

		m_HostUI.SetActiveRecursively(true);						// Enable Host UI.
		m_GuestUI.SetActiveRecursively(false);						// Enable Host UI.
		
		m_ReadySprte.SetActiveRecursively(false);
		
		int i = 0;
		for(; i < m_HostPlayerSlot.Length; i ++)
			m_HostPlayerSlot[i].SetUnactiveSlot();								// make host slot unactive

		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_changeStage", 
		                                 string.Format("{0}:{1}:{2}", m_MapSpriteNames[m_CurSelectedMap]
			                               , m_MapNames[m_CurSelectedMap], m_CurSelectedMap)
		                                   , string.Empty, true);

		UpdateHostInfo(0);

		i = 0;
		for(; i < m_KRacerClient.connectedPlayer.Count; i ++){
		string[] strData = ((m_KRacerClient.connectedPlayer[i] as string).Split( ':'));

			if(strData[2] != m_KRacerClient.GUID && (int.Parse(strData[3]) == 2)){
				m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_removeClientPlayer"
			                                          ,strData[2], string.Empty);
				break;
			}

		}
		
		string curNick = m_SharedData.getData("Name")as string;
		string curCarInfo = SMUtil.GetStrUserCarInfo(curNick);
		
		// This user's old entry is removed first, so the re-add does not leave a duplicate with
		// the guest ready level.
		m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_removeClientPlayer"
             ,m_KRacerClient.GUID, string.Empty);

		m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_addClientPlayer", string.Format(				// Add this user to the player list
                    "{0}:{1}:{2}:{3}:{4}:{5}", curNick
                  , m_SharedData.getData("CarId"), m_KRacerClient.GUID, 2, curCarInfo, m_SharedData.getData("NickName")), string.Empty);
		
		RefreshUserList(m_KRacerClient.connectedPlayer);
	}

	/// <summary>
	/// Shows the ready marker locally. Every receiver of wifi_gameReady sets field 3 of the
	/// matching GUID's entry to 1.
	/// </summary>
	public virtual void OnReadyBtnClick() {

		m_ReadySprte.SetActiveRecursively(true);
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_gameReady", m_KRacerClient.GUID, string.Empty, true);
	}
	
	public virtual void ShowWaitReadyPlayer() {
		m_WaitReadyPlayer.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// An entry is valid when it has at least 6 colon-separated fields, field 1 is an integer
	/// within m_CarTypeSprites, and field 3 is an integer. For example, "a:1:G:2:x:n" passes when
	/// there are at least 2 car type sprites. The GUID in field 2 is not checked.
	/// </summary>
	private bool IsValidPlayerEntry(string entry) {
		if(entry == null)
			return false;
		string[] fields = entry.Split(':');
		int carType, readyLevel;
		return fields.Length >= 6
			&& int.TryParse(fields[1], out carType) && carType >= 0 && carType < m_CarTypeSprites.Length
			&& int.TryParse(fields[3], out readyLevel);
	}
	
	
	/// <summary>
	/// Messages have the form "command/arguments", and only the first '#'-separated argument is
	/// used. For wifi_broadSyncPlayerList the host embeds the requesting GUID and the entries with
	/// '/' separators, so parts[1] is that GUID and parts[2] onward are entries.
	/// </summary>
	public virtual void OnReceiveBroadcastMsgFromOnline(string msg) {
			
		string[] parts = msg.Split('/');
		if(parts.Length < 2){
			SMDebug.LogWarning("Error: malformed message in OnReceiveBroadcastMsgFromOnline():" + msg);
			return;
		}
		string[] data = parts[1].Split('#');

		if(parts[0] == "wifi_changeStage")
		{
			// The stage string is stored on the client so that InitUI can restore it when coming
			// back from a race.
			m_KRacerClient.stageInfo = data[0];
			ChangeStage(data[0]);
		}
		else if(parts[0] == "wifi_addClientPlayer")
		{
			if(IsValidPlayerEntry(data[0])){
				m_KRacerClient.connectedPlayer.Add(data[0]);
				RefreshUserList(m_KRacerClient.connectedPlayer);
			}else{
				SMDebug.LogWarning("Invalid player data: " + data[0]);
			}
		}
		else if(parts[0] == "wifi_removeClientPlayer"){
			SMDebug.Log("wifi_removeClientPlayer!");
			// An echo of our own removal is ignored, because OnBackBtnClick already cleared the
			// local list.
			if(data[0] == m_KRacerClient.GUID)
				return;

			int i = 0;
			for(; i < m_KRacerClient.connectedPlayer.Count; i ++){
				string[] strData = ((m_KRacerClient.connectedPlayer[i] as string).Split( ':'));
				if(strData[2] == data[0]){
					m_KRacerClient.connectedPlayer.RemoveAt(i);
					break;
				}
			}
			
			RefreshUserList(m_KRacerClient.connectedPlayer);
		}else if(parts[0] == "wifi_syncPlayerList"){
			// Only the host answers a sync request. It joins every entry with '/', for example
			// "e1/e2", after the requesting GUID.
			if(m_KRacerClient.isHost)
			{
				string playerList = null;
				int i = 0;
				for(; i < m_KRacerClient.connectedPlayer.Count; i ++){
					if(i != 0)
						playerList += "/"; 
					playerList+= m_KRacerClient.connectedPlayer[i];
				}
				
				m_NetworkLevelLoad.wifi_broadcastMsg("wifi_broadSyncPlayerList/" + data[0] + "/" + playerList, string.Empty, string.Empty, true);
			}
		}else if(parts[0] == "wifi_broadSyncPlayerList"){
			
			// Only the guest that asked for the sync applies the reply. Entries are compared by
			// GUID, so a known player whose ready level differs is not added again.
			if(m_KRacerClient.GUID == parts[1])
			{
				SMDebug.Log("wifi_broadSynfPlayerList!");
				// An entry is added only when no existing entry has the same GUID in field 2.
				// Invalid entries are never added.
				for(int i = 2; i < parts.Length; i ++){		
					SMDebug.Log("data : " + parts[i]);
					int j = 0;
					for(; j < m_KRacerClient.connectedPlayer.Count; j ++){
						if(IsValidPlayerEntry(parts[i]) && (m_KRacerClient.connectedPlayer[j] as string).Split(':')[2] == parts[i].Split(':')[2])
							break;
					}
					
					if(j == m_KRacerClient.connectedPlayer.Count && IsValidPlayerEntry(parts[i]))
								m_KRacerClient.connectedPlayer.Add(parts[i]);
				}
				RefreshUserList(m_KRacerClient.connectedPlayer);
			}			
		}else if(parts[0] == "wifi_gameReady"){
			
			int i = 0;
			for(; i < m_KRacerClient.connectedPlayer.Count; i ++){
				
				string[] strData = ((m_KRacerClient.connectedPlayer[i] as string).Split( ':'));
				
				if(strData[2] == data[0]){
					// The entry is rebuilt with field 3 set to 1. For example, "a:3:G:0:x:n"
					// becomes "a:3:G:1:x:n". Only the first match by GUID is changed.
					m_KRacerClient.connectedPlayer[i] = strData[0] + ":" + strData[1] 
						+ ":" + strData[2] + ":" + 1 + ":" + strData[4] + ":" + strData[5];
					break;
				}
			}
			
			RefreshUserList(m_KRacerClient.connectedPlayer);

		}else{
			SMDebug.LogWarning("Error: not defined message in OnReceiveBroadcastMsgFromOnline():" + msg);
		}
	}
	

	
	/// <summary>
	/// Loads the car model scene additively and waits until it finishes. The scene must contain a
	/// root object named after carModel. That object is posed, renamed to username, fitted with
	/// parts, and put under the TempCar container. A copy of it is then placed at m_CarPosition
	/// with a zeroed local transform, the same result as the branch in Start that finds TempCar
	/// already present.
	/// </summary>
	public virtual IEnumerator SpawnCar(Transform parent, string usertype, string username, string carModel, Vector3 spawnPosition, Vector3 spawnRotation) {
		
		AsyncOperation async = Application.LoadLevelAdditiveAsync(carModel);
		while (!async.isDone) {
			yield return null;
		}
		
		GameObject car = GameObject.Find(carModel);
		car.transform.parent = parent;
		GameObject carObj = car.transform.FindChild("Car").gameObject;
		CarControl carcontrol = (CarControl) carObj.GetComponent(typeof(CarControl));
		carcontrol.readUserInput = false;
		carcontrol.transform.position = spawnPosition;

		// Each pass reads the current Euler angles, replaces one axis with the spawn value, and
		// writes the result back, in x, y, z order.
		Quaternion rotation = carcontrol.transform.rotation;
		Vector3 euler = rotation.eulerAngles;
		euler.x = spawnRotation.x;
		rotation.eulerAngles = euler;
		carcontrol.transform.rotation = rotation;

		rotation = carcontrol.transform.rotation;
		euler = rotation.eulerAngles;
		euler.y = spawnRotation.y;
		rotation.eulerAngles = euler;
		carcontrol.transform.rotation = rotation;

		rotation = carcontrol.transform.rotation;
		euler = rotation.eulerAngles;
		euler.z = spawnRotation.z;
		rotation.eulerAngles = euler;
		carcontrol.transform.rotation = rotation;

		car.gameObject.name = username;

		CarParts carParts = carObj.GetComponent(typeof(CarParts)) as CarParts;
		Hashtable carinfo = m_SharedData.getData("CarInfo") as Hashtable ;
		// The six part IDs come from the "CarInfo" table, and each key must hold a boxed int or
		// the cast throws.
		carParts.SetParts((int)carinfo["carid"],(int)carinfo["p_bumperID"],true);
		carParts.SetParts((int)carinfo["carid"],(int)carinfo["p_wheelID"],true);
		carParts.SetParts((int)carinfo["carid"],(int)carinfo["p_mufflerID"],true);
		carParts.SetParts((int)carinfo["carid"],(int)carinfo["p_spoilerID"],true);
		carParts.SetParts((int)carinfo["carid"],(int)carinfo["p_colorID"],true);
		carParts.SetParts((int)carinfo["carid"],(int)carinfo["p_decalID"],true);

		// Motion on x and z stays allowed and y motion is blocked.
		ConstrainMotion constrainMotion = carObj.GetComponent(typeof(ConstrainMotion)) as ConstrainMotion;
		constrainMotion.xMotion = true;
		constrainMotion.yMotion = false;
		constrainMotion.zMotion = true;
		constrainMotion.enabled = true;


		GameObject tempCar = GameObject.Find("TempCar");

		car = Instantiate(tempCar.transform.GetChild(0).gameObject) as GameObject;
		carObj = car.transform.FindChild("Car").gameObject;
		
		car.transform.parent = m_CarPosition.transform;
		car.transform.localPosition = Vector3.zero;
		car.transform.localRotation = default(Quaternion);
		
		carObj.transform.localPosition = Vector3.zero;
		carObj.transform.localRotation = default(Quaternion);
		
	}
	
	
	/// <summary>
	/// Sends an observer straight to the race. It pauses network message handling, removes the
	/// display car, and maps the watched room's sprite to a map index. It then stores the stage,
	/// mode and next scene, loads "loading", and additively loads the stage scene.
	/// </summary>
	public virtual IEnumerator StartObserverProcess() {		
		
		Network.isMessageQueueRunning = false;
		RemoveTempCar();
		
		WaitingRoomListItem item = m_SharedData.getData("ObserverRoomListItem") as WaitingRoomListItem;
		
		int mapidx = 0;
		string spriteName = item.m_SelectedMap.spriteName;
		
		// The room's sprite name must be in m_RoomSpriteNames. If it is not, mapidx ends equal to
		// the array length and the next lookup throws.
		for(mapidx = 0; mapidx < m_RoomSpriteNames.Length; mapidx++){		// get currentMapIdx
			if(m_RoomSpriteNames[mapidx] == spriteName)
				break;
		}
		
		
		string curMap = m_MapPreLoadedSceneNames[mapidx];
		string[] selMapData = curMap.Split( ':');
		
		m_SharedData.setData("selectedStage", selMapData[1]);
		
		int selectedMode = int.Parse(selMapData[0]);
		m_SharedData.setData("selectedMode", selectedMode);
		
		
		string scene = null;
		// As in GameStart, mode 0 goes to WSmartMode and any other value goes to WSpeedMode.
		if(selectedMode == 0) scene = "WSmartMode";
		else scene = "WSpeedMode";
		
		m_SharedData.setData("nextScene", scene);
		
		SMUtil.ResetPreSelectedStage();
		
		Application.LoadLevel("loading");
		
		AsyncOperation async = Application.LoadLevelAdditiveAsync(selMapData[1]);
		
		
		while (!async.isDone) {
			yield return null;
		}
		
		string curNick = m_SharedData.getData("Name")as string;
		string curCarInfo = SMUtil.GetStrUserCarInfo(curNick);
		
		yield break;

	}

	/// <summary>
	/// Used for both the Escape key and the automatic return after a challenge result. When
	/// SMUtil.escapeKey finds nothing, it falls back to a GameObject named "OK" and sends it
	/// OnClick.
	/// </summary>
	public virtual void pressBack() {
		GameObject goKeyCancel = SMUtil.escapeKey();
		if(null == goKeyCancel)
		{
			goKeyCancel = SMUtil.findObjByName("OK", false);
			if(null != goKeyCancel)
			{
				goKeyCancel.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);	
			}
			
			if(null == goKeyCancel)
				SMDebug.Log("No button to process!");
		}
	}
	
	/// <summary>
	/// Reacts on key release, so one press triggers pressBack once.
	/// </summary>
	public virtual void Update () {
		if( Input.GetKeyUp(KeyCode.Escape) ) {
			SMDebug.Log("Back : KeyCode.Escape");
			pressBack();
		}
	}
}
