/*
 * Runs the multiplayer room screen for both host and guest. On start it either hands off to an
 * observer flow or shows the player's car, makes sure one persistent background-music object
 * exists, and builds the host or guest UI. The selected map index m_CurSelectedMap is the shared
 * state. The arrow buttons change it and broadcast a "sprite:nameId:index" string over
 * NetworkLevelLoad, ChangeStage parses a string of that layout back into the index, and
 * UpdateHostInfo advertises it through UDPConnection. RefreshUserList turns the connected-player
 * list into slot contents, and GameStart pushes the chosen stage settings to all peers before
 * loading the "loading" level.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class MultiRoomMain : MonoBehaviour
{
	public SharedData m_SharedData;
	public Camera m_MainCamera;
	
	
	public GameObject m_HostUI;
	public GameObject m_GuestUI;
	
	public UISprite m_HostMultiModeTitle;
	public UISprite m_GuestMultiModeTitle;
	
	/// <summary>
	/// Index 0 is the mode-title sprite used without WIFI and index 1 the one used with WIFI, for
	/// both host and guest.
	/// </summary>
	public String[] m_ModeSpriteNames;
	
	public MultiRoomPlayerSlot m_HostSlot;
	public MultiRoomPlayerSlot[]	m_HostPlayerSlot = null;
	public MultiRoomPlayerSlot m_GuestSlot;
	public MultiRoomPlayerSlot[]	m_GuestPlayerSlot = null;
	
	public UISprite m_HostMapSprite;
	public UISprite m_GuestMapSprite;
	
	public String[] m_MapSpriteNames = null;
	public String[] m_RoomSpriteNames = null;
	
	public UILabel m_HostMapNameLabel;
	public UILabel m_HostMapNameLabelShadow;
	public UILabel m_GuestMapNameLabel;
	public UILabel m_GuestMapNameLabelShadow;
	
	/// <summary>
	/// Index into the parallel map arrays below. Indices 0-4 and 5-9 form two groups of five whose
	/// last entry (4 or 9) is the random pick, as m_BackGroundName shows. The arrow buttons and
	/// ChangeStage change it; UpdateHostInfo and every wifi_changeStage broadcast read it.
	/// </summary>
	public int	m_CurSelectedMap = 0;
	
	/// <summary>
	/// Parallel to m_MapSpriteNames and m_RoomSpriteNames by map index; ChangeStage casts each
	/// value to TextType to fetch the localized map name.
	/// </summary>
	public int[] m_MapNames = {66, 67, 68, 69, 175, 70, 71, 72, 73, 176};
	/// <summary>
	/// Entries are read as "mode:scene". The number before the colon selects WSmartMode when 0 and
	/// WSpeedMode otherwise, and the text after it is the stage scene name.
	/// </summary>
	public String[] m_MapPreLoadedSceneNames;
	public String[] m_CarTypeSprites = null;
	public String[] m_PingSprites = null;
	
	public ArrayList	m_Players = new ArrayList();
	public bool		m_IsHost;
	
	public GameObject	m_CarPosition;
	public GameObject	m_LoadedStage;
	
	public kRacingDB	m_Database;
	
	public NetworkLevelLoad	m_NetworkLevelLoad;
	
	public String[]	m_SmartCarType;
	public String[]	m_SpeedCarType;
		
	public GameObject	m_BackGround;
	/// <summary>
	/// Holds one background per map index, so it must keep the same length and order as the map
	/// arrays, which ChangeStage indexes with the same value.
	/// </summary>
	String[]	m_BackGroundName = {"smart_exciting", "smart_forest", "smart_circus", "smart_square",
								 	"smart_random", "speed_dream", "speed_icecream", "speed_rally", "speed_sky", "speed_random"};
	/// <summary>
	/// This RPC group is cleared together with groups 0 and 1 before the room is rebuilt and before
	/// a game starts.
	/// </summary>
	int		carGroup = 10;
	
	public GameObject m_ReadySprte;
	public GameObject m_StartDisableBtn;
	public GameObject m_WaitReadyPlayer;
	
	public UDPConnection	m_UDPConnection;
	public GameObject		m_ReadyBtn;
	public GameObject		m_BackGroundSoundPrefab;
	
	/// <summary>
	/// Needs /SharedData in the scene and a NetworkLevelLoad object that carries a UDPConnection;
	/// both lookups are used without checks.
	/// </summary>
	public void Start ()
	{
		m_SharedData = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		m_Database = (kRacingDB)m_SharedData.GetComponent(typeof(kRacingDB));
		
		// The observer coroutine runs up to its first yield right here, before the rest of Start
		// executes.
		if(RuntimeServices.ToBool(m_SharedData.getData("ObserverMode")))
		{
			StartCoroutine( StartObserverProcess() );
		}
		else
		{
			// When a TempCar already exists, its first child gets its wheel colliders enabled, and
			// a copy of it is placed at m_CarPosition with zeroed local position and rotation.
			// OnBackBtnClick turns those colliders off again.
			if(GameObject.Find("TempCar"))
			{
				SMUtil.SetActiveCarWheelCollider(GameObject.Find("TempCar").transform.GetChild(0).gameObject, true);
				
				GameObject _tempObject = (GameObject)Instantiate(GameObject.Find("TempCar").transform.GetChild(0).gameObject);
				GameObject _tempCar = _tempObject.transform.FindChild("Car").gameObject;
				_tempObject.transform.parent = m_CarPosition.transform;
				_tempObject.transform.localPosition = new Vector3();
				_tempObject.transform.localRotation = new Quaternion();
				_tempCar.transform.localPosition = new Vector3();
				_tempCar.transform.localRotation = new Quaternion();
			}
			else 
			{
				// Without a TempCar, a new empty one is created and SpawnCar loads the car scene
				// into it at the loaded stage's result-camera position. SpawnCar then makes the
				// same display copy at m_CarPosition.
				GameObject _tempCar = new GameObject("TempCar");
				GameObject _loadedStage = GameObject.Find("LoadedStage");
				Transform _tempPos = _loadedStage.transform.FindChild("Position").FindChild("Position_Result_Camera_01").transform;
				Transform _tempCarPos = _tempPos.FindChild("Position_Result_01").transform;
				
				StartCoroutine(SpawnCar(_tempCar.transform, "user", (string)m_SharedData.getData("NickName"), (string)m_SharedData.getData("CarModel"), _tempCarPos.position, _tempCarPos.eulerAngles));
			}
		}
		
		m_NetworkLevelLoad = (NetworkLevelLoad)FindObjectOfType(typeof(NetworkLevelLoad));
		m_UDPConnection = (UDPConnection)m_NetworkLevelLoad.GetComponent(typeof(UDPConnection));
		
		m_SharedData.setData("selectedStage", "MidnightCircus");
		
		// The music object is created only once, renamed LoadedSound and kept across scene loads,
		// so later visits find it by that name and do not start a second copy.
		GameObject _loadedBGM = GameObject.Find("LoadedSound");
		
		if( _loadedBGM == null )
		{
			_loadedBGM = (GameObject)Instantiate(m_BackGroundSoundPrefab);
			_loadedBGM.audio.volume = SMUtil.musicVolume;
			_loadedBGM.audio.Play();
			
			_loadedBGM.transform.name = "LoadedSound";
			DontDestroyOnLoad(_loadedBGM);
		}
		
		InitUI();
		
		// This is written only after InitUI, because InitUI branches on the value left by the
		// previous scene (MultiPlayMain or something else).
		m_SharedData.setData("prevLevel", "MultiRoom");
	}
	
	/// <summary>
	/// Activates the host or guest panel depending on Network.isServer. Over WIFI, arriving from
	/// MultiPlayMain clears all slots and announces this player to the server with
	/// wifi_addClientPlayer as "Name:CarId:guid:role:carInfo:NickName", using role 2 for the host
	/// and 0 for a guest. Arriving from anywhere else rebuilds the slots from m_ConnectedPlayer and
	/// the stage from m_StageInfo. Without WIFI, only the mode title is set.
	/// </summary>
	public void InitUI()
	{
		m_SharedData = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		
		string	_nick = (String)m_SharedData.getData("Name");
		string _carInfo = SMUtil.GetStrUserCarInfo(_nick);
		
		if(Network.isServer)
		{
			m_HostUI.SetActiveRecursively(true);
			
			if(RuntimeServices.ToBool(m_SharedData.getData("useWIFI")))
			{				
				m_NetworkLevelLoad.m_ServerEvtHandler = gameObject;
				
				if("MultiPlayMain".Equals(m_SharedData.getData("prevLevel")))
				{
					
					// 서버도 자신의 ID를 이름으로 하는 Slot을 활성화하고
					m_HostSlot.SetUnactiveSlot();
					m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_addClientPlayer", 
								(string)m_SharedData.getData("Name") + ":" + 
								m_SharedData.getData("CarId") + ":" + 
								Network.player.guid + ":" + 
								2 + ":" +
								_carInfo + ":" +
								(string)m_SharedData.getData("NickName"), "");

					m_HostMultiModeTitle.spriteName = m_ModeSpriteNames[1];	
					// 클라이언트 접은 모든 Slot 비활성화
					for(int i = 0; i < m_HostPlayerSlot.Length; i++)
						m_HostPlayerSlot[i].SetUnactiveSlot();
				
					// The host broadcasts its current map so the stage shown on every peer matches
					// its own.
					m_NetworkLevelLoad.wifi_broadcastMsg("wifi_changeStage", 
							m_MapSpriteNames[m_CurSelectedMap] + ":" + 
							m_MapNames[m_CurSelectedMap] + ":" + 
							m_CurSelectedMap, "", true);
				}
				else
				{
					// Returning to an existing room: buffered RPCs of the three groups are removed
					// before the slot list and stage are rebuilt from NetworkLevelLoad's stored
					// state.
					Network.RemoveRPCsInGroup(0);
					Network.RemoveRPCsInGroup(1);
					Network.RemoveRPCsInGroup(carGroup);
					
					RefreshUserList(m_NetworkLevelLoad.m_ConnectedPlayer);
					ChangeStage(m_NetworkLevelLoad.m_StageInfo);
				}
			}
			else
			{
				m_HostMultiModeTitle.spriteName = m_ModeSpriteNames[0];			// 싱글 플레이
			}
		}
		else 
		{
			m_GuestUI.SetActiveRecursively(true);
			m_ReadySprte.SetActiveRecursively(false);
			
			if(RuntimeServices.ToBool(m_SharedData.getData("useWIFI")))
			{
				m_GuestMultiModeTitle.spriteName = m_ModeSpriteNames[1];
				
				if("MultiPlayMain".Equals(m_SharedData.getData("prevLevel")))
				{
					m_GuestSlot.SetUnactiveSlot();
					for(int i = 0; i < m_GuestPlayerSlot.Length; i++)
						m_GuestPlayerSlot[i].SetUnactiveSlot();
					
					if(!RuntimeServices.ToBool(m_SharedData.getData("ObserverMode")))
					{
						// The message queue and sending on group 0 are re-enabled before the guest
						// asks the server for the player list and adds itself.
						Network.isMessageQueueRunning = true;
						Network.SetSendingEnabled(0, true);
						m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_syncPlayerList", Network.player.guid, "");
						m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_addClientPlayer", 
								(string)m_SharedData.getData("Name") + ":" + 
								m_SharedData.getData("CarId") + ":" + 
								Network.player.guid + ":" + 
								0 + ":" +
								_carInfo + ":" +
								(string)m_SharedData.getData("NickName"), "");
 					}
				}
				else
				{
					RefreshUserList(m_NetworkLevelLoad.m_ConnectedPlayer);
					ChangeStage(m_NetworkLevelLoad.m_StageInfo);
					m_ReadySprte.SetActiveRecursively(true);
				}
				
				// On this WIFI path a guest is marked ready right away and its ready button is
				// hidden.
				OnReadyBtnClick();
				m_ReadyBtn.SetActiveRecursively(false);
			}
			else
			{
				m_GuestMultiModeTitle.spriteName = m_ModeSpriteNames[0];
			}
		}
	}
	
	public void OnLeftBtnClick()
	{
		SMDebug.Log("OnLeftBtnClick");
		
		// Wraps below zero to the last map; with 10 entries, 0 - 1 gives 9.
		m_CurSelectedMap -= 1;
		if(m_CurSelectedMap < 0)	m_CurSelectedMap = m_MapSpriteNames.Length - 1;
		
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_changeStage",
			m_MapSpriteNames[m_CurSelectedMap] + ":" + 
			m_MapNames[m_CurSelectedMap] + ":" + 
			m_CurSelectedMap, "", true);
		
		// Re-advertises the room with state 0 so the newly selected map is published.
		UpdateHostInfo(0);
	}
	
	public void OnRightBtnClick()
	{
		SMDebug.Log("OnRightBtnClick");
		
		m_CurSelectedMap += 1;
		// The modulo wraps past the end; with 10 entries, 9 + 1 = 10 gives 0.
		m_CurSelectedMap %= m_MapSpriteNames.Length;
			
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_changeStage",
			m_MapSpriteNames[m_CurSelectedMap] + ":" + 
			m_MapNames[m_CurSelectedMap] + ":" + 
			m_CurSelectedMap, "", true);
		
		UpdateHostInfo(0);
	}
	/// <summary>
	/// Sends "NickName:mapNameId:roomSprite:state:playerCount" to UDPConnection.updateHostInfo and
	/// mirrors the map, room sprite and player count into SharedData. With state 1 and a random map
	/// selected, the advertised map is resolved to the concrete preloaded scene whose entry
	/// contains selectedStage.
	/// </summary>
	public void UpdateHostInfo(int state)
	{
		// state 1 : GameStart
		if( state == 1 )
		{
			string	selectedSprite = m_RoomSpriteNames[m_CurSelectedMap];
			
			if(selectedSprite.Equals("list_smart_random") || m_CurSelectedMap == 9)
			{
				string targetSceneName = (string)m_SharedData.getData("selectedStage");
				int preloadScene = 0;
				
				// Only the four preloaded scenes of the random slot's own group are searched. If
				// none contains selectedStage, the loop leaves preloadScene at 4 or 9, the random
				// entry itself.
				for(preloadScene = m_CurSelectedMap - 4; preloadScene < m_CurSelectedMap; preloadScene++)
				{
					// Example: with index 9 the loop checks entries 5 to 8 and stops at the first
					// whose "mode:scene" text contains the current selectedStage.
					if(m_MapPreLoadedSceneNames[preloadScene].Contains(targetSceneName))
					{
						break;
					}
				}
				
				m_UDPConnection.updateHostInfo(((string)m_SharedData.getData("NickName")) + ":" + m_MapNames[preloadScene] +
				                               ":" + m_RoomSpriteNames[preloadScene] + ":" + state + ":" 
					                            + m_NetworkLevelLoad.m_ConnectedPlayer.Count );
			}
			else
			{
				m_UDPConnection.updateHostInfo(((string)m_SharedData.getData("NickName")) + ":" + m_MapNames[m_CurSelectedMap] +
				                               ":" + m_RoomSpriteNames[m_CurSelectedMap] + ":" + state + ":" 
					                           + m_NetworkLevelLoad.m_ConnectedPlayer.Count );
			}
		}
		// state 0
		else
		{
			m_UDPConnection.updateHostInfo(((string)m_SharedData.getData("NickName")) + ":" + m_MapNames[m_CurSelectedMap] + 
				                           ":" + m_RoomSpriteNames[m_CurSelectedMap] + ":" + state + ":" 
					                       + m_NetworkLevelLoad.m_ConnectedPlayer.Count);
		}
		
		
		if(RuntimeServices.ToBool(m_SharedData.getData("WifiMapName")))
		{
			m_SharedData.removeData("WifiMapName");
			m_SharedData.removeData("WifiRoomName");
		}
		
		// SharedData always receives the entries of m_CurSelectedMap itself, even when the host
		// info above named a resolved random stage.
		m_SharedData.setData("WifiMapName", m_MapNames[m_CurSelectedMap]);
		m_SharedData.setData("WifiRoomName", m_RoomSpriteNames[m_CurSelectedMap]);
		
		m_SharedData.setData("WifiPlayerNum", m_NetworkLevelLoad.m_ConnectedPlayer.Count);
	}
	
	/// <summary>
	/// Parses "sprite:nameId:index", then updates the host or guest map sprite and both name
	/// labels, stores the index in m_CurSelectedMap and sets the matching background. Only the
	/// server goes on to broadcast selectedStage, selectedMode and nextScene to all peers.
	/// </summary>
	public void ChangeStage(String selectedMap)
	{
		String[]	token = selectedMap.Split(':');
		
		if(Network.isServer)
		{
			m_HostMapSprite.spriteName = token[0];
			m_HostMapNameLabel.text = ChangeLanguagePack.GetText((TextType)UnityBuiltins.parseInt(token[1]));
			m_HostMapNameLabelShadow.text = ChangeLanguagePack.GetText((TextType)UnityBuiltins.parseInt(token[1]));
		}
		else
		{
			m_GuestMapSprite.spriteName = token[0];
			m_GuestMapNameLabel.text = ChangeLanguagePack.GetText((TextType)UnityBuiltins.parseInt(token[1]));
			m_GuestMapNameLabelShadow.text = ChangeLanguagePack.GetText((TextType)UnityBuiltins.parseInt(token[1]));
		}
		
		SMDebug.Log("selectedMap : " + selectedMap);
		m_CurSelectedMap = UnityBuiltins.parseInt(token[2]);

		m_BackGround.GetComponent<UISprite>().spriteName = m_BackGroundName[m_CurSelectedMap];
		
		// Random entries 4 and 9 resolve to one of the four maps in their own group, since integer
		// Random.Range excludes its upper bound. For 4, 5*(4/5)=0 gives 0-3; for 9, 5*(9/5)=5
		// gives 5-8. A new pick is made on every call, and all other indices are used as they are.
		int stageIndex = (UnityBuiltins.parseInt(token[2]) == 4 || UnityBuiltins.parseInt(token[2]) == 9) ? 
			(UnityEngine.Random.Range(0, 4) + 5*(UnityBuiltins.parseInt(token[2])/5)) : UnityBuiltins.parseInt(token[2]);
		SMDebug.Log("stageIndex : " + stageIndex);
		string[]	preloaded = m_MapPreLoadedSceneNames[stageIndex].Split(':');
		
		SMDebug.Log("parseInt( preloaed[0] )" + UnityBuiltins.parseInt( preloaded[0] ));
		
		if(Network.isServer)
		{
			int gameMode = UnityBuiltins.parseInt( preloaded[0] );
			
			m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "selectedStage", preloaded[1], true);
			m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "selectedMode", preloaded[0], true);
			
			if( gameMode == 0 )		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "nextScene", "WSmartMode", true);
			else					m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "nextScene", "WSpeedMode", true);
		}
	}
	
	/// <summary>
	/// Re-runs InitUI after activating the host panel. By then Start has set prevLevel to
	/// MultiRoom, so a WIFI host takes the rebuild branch unless prevLevel has changed since.
	/// </summary>
	public void OnInviteFriendBackBtnClick()
	{
		// 방장의 메인 화면을 비활성화하고 멀티룸 화면 활성화하면 알아서됨.
		m_HostUI.SetActiveRecursively(true);
		InitUI();
	}
	
	/// <summary>
	/// The host closes the UDP server; a guest first disconnects from Unity networking and then
	/// closes its UDP client. Both then destroy NetConnection, turn off the wheel colliders Start
	/// enabled on TempCar's first child, and set MultiRoomBackBtn in SharedData. TempCar must exist
	/// here.
	/// </summary>
	public void OnBackBtnClick()
	{
		if( Network.isServer )
			m_UDPConnection.CloseServer();
		
		else
		{
			Network.Disconnect();
			m_UDPConnection.CloseClent();
		}
		
		Destroy(GameObject.Find("NetConnection"));
		SMUtil.SetActiveCarWheelCollider(GameObject.Find("TempCar").transform.GetChild(0).gameObject, false);
		
		m_SharedData.setData("MultiRoomBackBtn", true); 
	}
	
	/// <summary>
	/// The first child is detached before TempCar is destroyed so that the child survives. A
	/// TempCar with no children is left in place.
	/// </summary>
	public void RemoveTempCar()
	{
		GameObject	tempCar = GameObject.Find("TempCar");
			
		if(tempCar.transform.childCount > 0)
		{
			tempCar.transform.GetChild(0).parent = null;
			Destroy(tempCar);
		}
	}
	
	/// <summary>
	/// The order of steps matters. Host info goes out with state 1 and local SharedData is prepared
	/// before the RPC groups are cleared. The peers then receive the stage reset, the temp car
	/// removal, the settings and finally the loading level, after which the server's load counters
	/// are reset.
	/// </summary>
	public void GameStart()
	{
		UpdateHostInfo(1);
		
		string _carModel = (string)m_SharedData.getData("CarModel");
		// The SM suffix is added only once; a model name that already contains SM is kept as is.
		if(_carModel.Contains("SM") == false)
		{
			_carModel = _carModel + "SM";
			m_SharedData.setData("CarModel", _carModel);
			
		}
		m_SharedData.setData("selectedLevel", 0);
		m_SharedData.setData("aiActive", true);
		
		int	wifi_PlayerCount = m_NetworkLevelLoad.m_ConnectedPlayer.Count;
		m_SharedData.setData("wifi_PlayerCount", wifi_PlayerCount);
		
		Network.RemoveRPCsInGroup(0);
		Network.RemoveRPCsInGroup(1);
		Network.RemoveRPCsInGroup(carGroup);
		
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_resetPreSelectedStage", "", "", true);
		
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_removeTempCar", "", "", true);
		
		
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "selectedLevel", 0.ToString(), false);
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "aiActive", "false", false);
		
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_setData", "loadedStage", (string)m_SharedData.getData("loadedStage"), false);
		
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_loadLevel", "loading", "", true);
		
		m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_resetDoneLoadStageNum", "", "");
		m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_resetDoneLoadCarNum", "", "");
	}
	
	/// <summary>
	/// The current map is sent through wifi_broadcastBufMsg before wifi_preGameStart reaches the
	/// server.
	/// </summary>
	public void OnStartBtnClick()
	{
		m_NetworkLevelLoad.wifi_broadcastBufMsg("wifi_changeStage", 
			m_MapSpriteNames[m_CurSelectedMap] + ":" + 
			m_MapNames[m_CurSelectedMap] + ":" + 
			m_CurSelectedMap, "", true);
		
		m_NetworkLevelLoad.wifi_sendMsgToServer("wifi_preGameStart", "", "");
	}
	
	/// <summary>
	/// Fills the host or guest slots from colon-separated player strings, read in the field order
	/// InitUI sends: [0] SharedData key, [1] index into m_CarTypeSprites, [2] guid, [3] role, [4]
	/// car info. Role 2 goes to the single host slot. Other entries fill player slots in list order
	/// until those are full, and leftover slots are cleared. The host's start-disable cover is
	/// shown while the list has exactly one entry.
	/// </summary>
	public void RefreshUserList(ArrayList data)
	{
		MultiRoomPlayerSlot _decideSlot = null;
		MultiRoomPlayerSlot[] _decideSlots = null;
		
		if( Network.isServer)
		{
			_decideSlot = m_HostSlot;
			_decideSlots = m_HostPlayerSlot;
			
			if(data.Count == 1)
				m_StartDisableBtn.SetActiveRecursively(true);
			else 
				m_StartDisableBtn.SetActiveRecursively(false);
		}
		else 
		{
			_decideSlot = m_GuestSlot;
			_decideSlots = m_GuestPlayerSlot;
		}
		
		int _slotNum = 0;
		
		for(int i = 0 ; i < data.Count ; i++)
		{
			if(_slotNum < _decideSlots.Length)
			{
				string[] userInfo = ( (string)data[i]).Split(':');
				string _newUserName = null;
				
				// A player seen for the first time gets a SharedData entry under userInfo[0]
				// holding userid, nickname and carid parsed from the car info. Its userid is
				// appended to the colon-terminated NetUserIDs string, e.g. "a:" and then "a:b:".
				// Later refreshes reuse the stored nickname.
				Hashtable _htNetUserInfo = (Hashtable)m_SharedData.getData(userInfo[0]);
				
				
				if(_htNetUserInfo == null)
				{
					_htNetUserInfo = SMUtil.SetStrUserCarInfo(userInfo[4], true);
					
					Hashtable _htUserInfo = _htNetUserInfo["htUserInfo"] as Hashtable;
					
					Hashtable _htTempUserInfo = new Hashtable();
					_htTempUserInfo.Add("userid", _htUserInfo["userid"]);
					_htTempUserInfo.Add("nickname", _htUserInfo["nickname"]);
					_htTempUserInfo.Add("carid", _htUserInfo["defaultcarid"]);
					_newUserName = (string)_htUserInfo["nickname"];
					
					m_SharedData.setData(userInfo[0], _htTempUserInfo);

					string _cur_NetUserIDs = (string)m_SharedData.getData("NetUserIDs"); 
					if(_cur_NetUserIDs == null)
					{
						_cur_NetUserIDs = _htUserInfo["userid"] + ":";
						m_SharedData.setData("NetUserIDs", _cur_NetUserIDs);
					}
					else
					{
						_cur_NetUserIDs = _cur_NetUserIDs + _htUserInfo["userid"] + ":";
						m_SharedData.setData("NetUserIDs", _cur_NetUserIDs);
					}
					
					SMDebug.Log("Add NetUserInfo : " + _cur_NetUserIDs + " " + _htUserInfo["userid"] + " : " 
						+ _htUserInfo["nickname"] + " : "  + _htUserInfo["defaultcarid"]);
				}
				else 
				{
					_newUserName = (string)_htNetUserInfo["nickname"];
					
					SMDebug.Log("NetUserInfo exist!!!!: " + _newUserName);
				}
				
				for (int pingNum = 0; pingNum < Network.connections.Length; pingNum++) 
				{
					if (userInfo[2] == Network.connections[pingNum].guid) {
						break;
					}
				}
				
				SMDebug.Log("carType : " + userInfo[1]);
				
				// The local player's own slot is given state 1 instead of its parsed role; other
				// non-host entries keep their parsed role.
				if((UnityBuiltins.parseInt(userInfo[3]) != 2))
				{
					if(userInfo[2] == Network.player.guid)
						_decideSlots[_slotNum].SetActiveSlot(_newUserName, m_CarTypeSprites[(UnityBuiltins.parseInt(userInfo[1]))], m_PingSprites[4], 1, userInfo[2]);
					else 
						_decideSlots[_slotNum].SetActiveSlot(_newUserName, m_CarTypeSprites[(UnityBuiltins.parseInt(userInfo[1]))], m_PingSprites[4], UnityBuiltins.parseInt(userInfo[3]), userInfo[2]);
					_slotNum++;
				}
				else 
				{
					_decideSlot.SetActiveSlot(_newUserName, m_CarTypeSprites[(UnityBuiltins.parseInt(userInfo[1]))], m_PingSprites[4], 2, userInfo[2]);
				}
			}
			else 
			{
				break;
			}
			
		}
		
		// Slot 정리
		while(_slotNum < _decideSlots.Length)
		{
			_decideSlots[_slotNum].SetUnactiveSlot();
			_slotNum++;
		}
		
		// Re-advertises state 0 so the player count sent to UDPConnection follows the new list.
		UpdateHostInfo(0);
	}
	
	/// <summary>
	/// Unity calls this on the server for each new connection; the current map is broadcast so the
	/// newcomer's stage display matches the host's.
	/// </summary>
	public void OnPlayerConnected(NetworkPlayer player)
	{
		m_NetworkLevelLoad.wifi_broadcastMsg("wifi_changeStage", 
				m_MapSpriteNames[m_CurSelectedMap] + ":" + 
				m_MapNames[m_CurSelectedMap] + ":" + 
				m_CurSelectedMap, "", true);
		
	}
	
	/// <summary>
	/// Shows the ready marker locally and announces this player's guid to the peers with
	/// wifi_gameReady.
	/// </summary>
	public void OnReadyBtnClick()
	{
		m_ReadySprte.SetActiveRecursively(true);
		m_NetworkLevelLoad.wifi_broadcastBufMsg("wifi_gameReady", string.Format("{0}", Network.player.guid), "", true);
	}
	
	public void ShowWaitReadyPlayer()
	{
		m_WaitReadyPlayer.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Loads the scene named after carModel additively, waiting one frame at a time until it is
	/// done, and then expects a root object with that same name that has a Car child. The car is
	/// placed under parent at spawnPosition, turned to spawnRotation one Euler axis at a time,
	/// renamed to username and fitted with parts from SharedData CarInfo. Start passes TempCar as
	/// parent, which gives TempCar the child that is copied to m_CarPosition at the end.
	/// </summary>
	public IEnumerator SpawnCar(Transform parent, String usertype, String username, String carModel,
		                            Vector3 spawnPosition, Vector3 spawnRotation)
	{
		AsyncOperation async = Application.LoadLevelAdditiveAsync(carModel);
		
		while(!async.isDone)
			yield return null;

		GameObject car = GameObject.Find(carModel);
		car.transform.parent = parent;
		GameObject carObj = car.transform.FindChild("Car").gameObject;
		
		CarControl carcontrol = (CarControl)carObj.GetComponent(typeof(CarControl));
		carcontrol.readUserInput = false;
		
		carcontrol.transform.position = spawnPosition;
		
		Quaternion _rotation = carcontrol.transform.rotation;
		Vector3 _euler = _rotation.eulerAngles;
		_euler.x = spawnRotation.x;
		_rotation.eulerAngles = _euler;
		carcontrol.transform.rotation = _rotation;
		
		_rotation = carcontrol.transform.rotation;
		_euler = _rotation.eulerAngles;
		_euler.y = spawnRotation.y;
		_rotation.eulerAngles = _euler;
		carcontrol.transform.rotation = _rotation;
		
		_rotation = carcontrol.transform.rotation;
		_euler = _rotation.eulerAngles;
		_euler.z = spawnRotation.z;
		_rotation.eulerAngles = _euler;
		carcontrol.transform.rotation = _rotation;
		
		car.gameObject.name = username;
		
		CarParts carParts = (CarParts)carObj.GetComponent(typeof(CarParts));
		Hashtable carinfo = (Hashtable)m_SharedData.getData("CarInfo");
		
		// Every part id is applied with the same carid from CarInfo, and the casts require these
		// entries to be boxed ints.
		carParts.SetParts((int)carinfo["carid"], (int)carinfo["p_bumperID"], true);
		carParts.SetParts((int)carinfo["carid"], (int)carinfo["p_wheelID"], true);
		carParts.SetParts((int)carinfo["carid"], (int)carinfo["p_mufflerID"], true);
		carParts.SetParts((int)carinfo["carid"], (int)carinfo["p_spoilerID"], true);
		carParts.SetParts((int)carinfo["carid"], (int)carinfo["p_colorID"], true);
		carParts.SetParts((int)carinfo["carid"], (int)carinfo["p_decalID"], true);
		
		ConstrainMotion constrainMotion = (ConstrainMotion)carObj.GetComponent(typeof(ConstrainMotion));
		constrainMotion.xMotion = true;
		constrainMotion.yMotion = false;
		constrainMotion.zMotion = true;
		constrainMotion.enabled = true;
		
		GameObject tempCar = GameObject.Find("TempCar");
		car = (GameObject)Instantiate(tempCar.transform.GetChild(0).gameObject);
		carObj = car.transform.FindChild("Car").gameObject;
		car.transform.parent = m_CarPosition.transform;
		car.transform.localPosition = new Vector3();
		car.transform.localRotation = new Quaternion();
		carObj.transform.localPosition = new Vector3();
		carObj.transform.localRotation = new Quaternion();
	}

	
	/// <summary>
	/// Observer path: stops the network message queue, drops TempCar, and finds the map index whose
	/// room sprite equals the observed room's selected-map sprite. It copies that map's mode and
	/// scene into SharedData, with nextScene set to WSmartMode for mode 0 and WSpeedMode otherwise.
	/// It then loads the loading level and the stage scene additively, waiting until the stage is
	/// done.
	/// </summary>
	public IEnumerator StartObserverProcess()
	{
		Network.isMessageQueueRunning = false;
		RemoveTempCar();

		WaitingRoomListItem _targetRoom = m_SharedData.getData("ObserverRoomListItem") as WaitingRoomListItem;
		
		int _selectedMap = 0; 
		string _spriteName = _targetRoom.m_SelectedMap.spriteName;
		
		for(_selectedMap = 0; _selectedMap < m_RoomSpriteNames.Length; _selectedMap++)
		{
			if(m_RoomSpriteNames[_selectedMap] == _spriteName)
			{
				break;
			}
		}
		
		String _selStageName = m_MapPreLoadedSceneNames[_selectedMap];
		
		String[] _selStageSN = _selStageName.Split(':');
		
		
		m_SharedData.setData("selectedStage", _selStageSN[1]);
		
		int _selStageNum = UnityBuiltins.parseInt(_selStageSN[0]);
		m_SharedData.setData("selectedMode", _selStageNum);
		
		String _nextScene = null;
		if(_selStageNum == 0)
			_nextScene = "WSmartMode";
		else 
			_nextScene = "WSpeedMode";
		
		m_SharedData.setData("nextScene", _nextScene);
		SMUtil.ResetPreSelectedStage();
		
		Application.LoadLevel("loading");
		
		AsyncOperation async = Application.LoadLevelAdditiveAsync(_selStageSN[1]);
		
		while(!async.isDone)
			yield return null;
		
		string _nick = (String)m_SharedData.getData("Name");
		string _carInfo = SMUtil.GetStrUserCarInfo(_nick);
		
	}
	
	
	/// <summary>
	/// Escape is handed to SMUtil.escapeKey first. Only when that returns nothing is an object
	/// named OK looked up and sent OnClick, and a log line is written when neither is found.
	/// </summary>
	public void Update()
	{
		//뒤로가기 버튼
		if( Input.GetKeyUp(KeyCode.Escape) )
		{
			SMDebug.Log ("Back : KeyCode.Escape");
			
			GameObject _target = SMUtil.escapeKey();
			if( null == _target )
			{
				_target = SMUtil.findObjByName("OK", false); //멀티룸 제외 호스트 접속방법 클릭후에 "Wait..." 텍스트있는 팝업창
				if(null != _target)		_target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);		
			}

			if( null == _target)	SMDebug.Log("No button to process!");
		}
	}
}
