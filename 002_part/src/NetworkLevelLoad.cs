/*
 * Runs the networked multiplayer session flow on Unity's legacy networking by routing named
 * messages with two string values through RPCs on one NetworkView. Clients send server-only
 * messages through wifi_sendMsgToServer to rpc_serverOnlyMsg. On the server, that method counts
 * per-player completion of the stage-load, car-load and camera-start phases in SharedData. When a
 * count reaches its target, it sends the next-phase messages through rpc_receiveMsg,
 * rpc_receiverOnlyMsg or the player-list RPCs. m_ConnectedPlayer holds colon-separated player
 * records that buffered rpc_addPlayer and rpc_removePlayer calls keep in step on every peer.
 * m_CarObject caches car objects by spawn index for the gameplay messages that name a car by that
 * index.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Boo.Lang.Runtime;

/// <summary>
/// Every RPC in this class is sent through the attached NetworkView, so the attribute makes Unity
/// add one alongside this component.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(NetworkView))]

public class NetworkLevelLoad : MonoBehaviour
{
	/// <summary>
	/// Holds the level prefix of the most recent load; each wifi_loadLevel uses this value plus
	/// one, so Unity drops RPCs stamped with an older level's prefix.
	/// </summary>
	private int lastLevelPrefix;
	
	/// <summary>
	/// Receives ShowWaitReadyPlayer or GameStart from the wifi_preGameStart handler.
	/// </summary>
	public GameObject m_ServerEvtHandler;
	/// <summary>
	/// Set by the first live finisher in wifi_WSpeedGameClear so startGameOverCount is sent once
	/// per round; wifi_preGameStart clears it.
	/// </summary>
	public bool m_GameClear = false;
	/// <summary>
	/// Each entry is a ':'-separated string read by field position: [0] ID, [2] network guid, [3]
	/// ready flag 0 or 1, [4] car info string, [5] name.
	/// </summary>
	public ArrayList m_ConnectedPlayer = new ArrayList();
	
	/// <summary>
	/// Indexed by slot number when netPlayerIDs is padded for slots that no connected player fills,
	/// so the order of the Add calls in Awake decides which ID each slot gets.
	/// </summary>
	private ArrayList m_AI_IDs = new ArrayList();
	
	/// <summary>
	/// Together with the two flags below, this latches a phase on the server so later reports for
	/// the same phase return early; wifi_resetDoneLoadStageNum clears all three.
	/// </summary>
	public bool m_doneLoadStage = false;
	public bool m_doneLoadCar = false;
	public bool m_doneCamStart = false;
	
	/// <summary>
	/// Last stage value received through wifi_changeStage.
	/// </summary>
	public string m_StageInfo;
	/// <summary>
	/// Filled when wifi_StartCounter arrives, slot n holding the car whose spawn index is n;
	/// getCarObjectFromIdx reads it with a bounds check against its length.
	/// </summary>
	public GameObject[] m_CarObject = new GameObject[4];
	private int carGroup = 10;
	
	/// <summary>
	/// Rebuilt when the stage phase completes and broadcast as netPlayerIDs.
	/// </summary>
	private string mNetUserIDs = string.Empty;
	private int maxPlayer = 4;
	/// <summary>
	/// Counts wifi_ObserverLoadStage requests handled by the server.
	/// </summary>
	private int observerPlayer = 0;
	
	public virtual void Awake()
	{
		// RPCs from this view go into group 1, which wifi_removeRPCs clears along with group 0;
		// wifi_processLoadLevelInClient pauses sending only for group 0.
		networkView.group = 1;
		
		m_AI_IDs.Add("AIRay");
		m_AI_IDs.Add("AIK3");
		m_AI_IDs.Add("AIK5");
		m_AI_IDs.Add("AIMorning");
		m_AI_IDs.Add("AISorentoR");
		m_AI_IDs.Add("AISportageR");
	}

	/// <summary>
	/// Unity callback on losing the connection. Clients that set WantDisconnect themselves have
	/// that flag cleared; any other client disconnect is flagged as DisconnectedFromServer instead.
	/// </summary>
	public virtual void OnDisconnectedFromServer()
	{
		// Turns off the wheel colliders of the first child of TempCar before the level changes.
		GameObject tempCar  = GameObject.Find("TempCar");
		if (tempCar && tempCar.transform.GetChild(0) != null)
			SMUtil.SetActiveCarWheelCollider(tempCar.transform.GetChild(0).gameObject, false);
		SharedData data = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		// Marks that the host list should be shown again once MultiPlayMain is reached.
		data.setData ("RedirectHostList", true);
		
		if (Network.isServer)
			SMDebug.Log("Server Application.loadedLevelName : " + Application.loadedLevelName);
		else
		{
			SMDebug.Log("Client Application.loadedLevelName : " + Application.loadedLevelName);
			if (data.getData("WantDisconnect") != null && (bool)data.getData("WantDisconnect"))
				data.removeData("WantDisconnect");
			else
				data.setData("DisconnectedFromServer", true);
			
			// A client whose prevLevel is MultiPlayMain returns here and does not call LoadLevel;
			// the server and every other client fall through and load MultiPlayMain.
			if (data.getData("prevLevel") != null && object.Equals(data.getData("prevLevel"), "MultiPlayMain"))
				return;
		}
		Application.LoadLevel("MultiPlayMain");
	}
	
	/// <summary>
	/// Server callback for a client leaving. RemoveRPCs drops that player's buffered RPCs so later
	/// joiners do not replay them.
	/// </summary>
	public virtual void OnPlayerDisconnected(NetworkPlayer player)
	{
		SMDebug.Log("OnPlayerDisconnected --------------- !!");
		SMDebug.Log("Server destroying player");
		Network.RemoveRPCs(player);
		
		SharedData data = (SharedData) GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		object prevLevel = data.getData("prevLevel");
		// Outside the room and loading levels, each phase that is not yet done gets one extra
		// count on the leaver's behalf, so the phase counters can still reach wifi_PlayerCount.
		if (!object.Equals(prevLevel, "MultiRoom") && !object.Equals(prevLevel, "loading"))
		{
			if (!m_doneLoadStage)
				rpc_serverOnlyMsg("wifi_doneLoadStage", string.Empty, string.Empty);
			if (!m_doneLoadCar)
			{
				rpc_serverOnlyMsg("wifi_doneLoadCar", string.Empty, string.Empty);
			}
			if (!m_doneCamStart)
				rpc_serverOnlyMsg("wifi_doneCamStartView", string.Empty, string.Empty);
			
			// In the two game modes, finds the leaver's record by guid (field 2) and broadcasts
			// its name (field 5) to disconnectedPlayer. The return skips the removal at the end so
			// it is not sent twice.
			if (object.Equals(prevLevel, "WSpeedMode") || object.Equals(prevLevel, "WSmartMode"))
			{
				for (int i=0; i<m_ConnectedPlayer.Count; i++)
				{
					string[] items = (m_ConnectedPlayer[i] as string).Split(':');
					if (items[2] == player.guid)
					{
						wifi_sendMsgToServer("wifi_removeClientPlayer", string.Format("{0}", player.guid), string.Empty);
						networkView.RPC("rpc_disconnectedPlayer", RPCMode.AllBuffered, items[5]);
						return;
					}
				}
			}
		}
		wifi_sendMsgToServer("wifi_removeClientPlayer", string.Format("{0}", player.guid), string.Empty);
	}
	
	/// <summary>
	/// Pausing removes this player's buffered RPCs and disconnects; resuming loads selectMode
	/// instead of rejoining.
	/// </summary>
	public virtual void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus == true)
		{
			Network.RemoveRPCs(Network.player);
			Network.Disconnect();
		}
		else
		{
			Application.LoadLevel("selectMode");
		}
	}
	
	public virtual void wifi_removeRPCs()
	{
		// Clears buffered RPCs in group 0 and in group 1, the group this view uses.
		Network.RemoveRPCsInGroup(0);
		Network.RemoveRPCsInGroup(1);
	}
	
	/// <summary>
	/// When the target is this player, the handler is called directly rather than through
	/// networkView.RPC.
	/// </summary>
	public virtual void wifi_sendMsg(NetworkPlayer netPlayer, string msg, string val1, string val2)
	{
		if (netPlayer == Network.player)
			rpc_receiverOnlyMsg(msg, val1, val2);
		else
			networkView.RPC("rpc_receiverOnlyMsg", netPlayer, msg, val1, val2);
	}
	
	[RPC]
	public virtual void rpc_receiverOnlyMsg(string msgStr, string val1, string val2)
	{
		if ("wifi_loadCar" == msgStr)
		{
			GameObject networkSpawn = GameObject.Find("/NetworkSpawn");
			networkSpawn.SendMessage("OnNetworkSpawnCar", val1 + ":" +val2, SendMessageOptions.DontRequireReceiver);
		}
		else if ("wifi_loadAICar" == msgStr)
		{
			GameObject networkSpawn = GameObject.Find("/NetworkSpawn");
			networkSpawn.SendMessage("OnNetworkSpawnAICar", val1 + ":" +val2, SendMessageOptions.DontRequireReceiver);
		}
		else if ("wifiOsv_setData" == msgStr)
		{
			SharedData sharedData = (SharedData) GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
			sharedData.setData(val1, val2);
			// In observer mode, receiving either netPlayerIDs or netPlayerList marks the observer
			// ready; the full list also carries car customisation, so it is applied to the spawned
			// cars.
			if (Convert.ToBoolean(sharedData.getData("ObserverMode")) && "netPlayerIDs" == val1)
				sharedData.setData("ObserverReady", true);
			else if(Convert.ToBoolean(sharedData.getData("ObserverMode")) && "netPlayerList" == val1)
			{
				sharedData.setData("ObserverReady", true);
				UpdateUsersData(val2);
			}
		}
	}
	
	/// <summary>
	/// data holds '/'-separated player records. Field 4 of each is parsed by
	/// SMUtil.SetStrUserCarInfo into user and car tables. The CarRoot child whose name equals the
	/// user's Nick gets that car's colour and six part IDs.
	/// </summary>
	public virtual void UpdateUsersData(string data)
	{
		SMDebug.Log("UpdateUsersData() :" + data);
		GameObject carRoot = GameObject.Find("/CarRoot");
		string[] arrUsersData = data.Split('/');
		for (int i=0; i<arrUsersData.Length; i++)
		{
			string user=arrUsersData[i];
			string[] arrData = user.Split(':');
			// Every record needs at least five ':' fields, because field 4 is read without a
			// length check.
			Hashtable htData = SMUtil.SetStrUserCarInfo(arrData[4], true);
			Hashtable htUserInfo = (Hashtable)htData["htUserInfo"];
			Hashtable htCarInfo = (Hashtable)htData["htCarInfo"];
			
			if (carRoot != null)
			{
				for (int j=0; j<carRoot.transform.childCount; j++)
				{
					if (carRoot.transform.GetChild(j).name == (string)htUserInfo["Nick"])
					{
						GameObject carObj = carRoot.transform.GetChild(j).FindChild("Car").gameObject;
						CarParts carParts = (CarParts)carObj.GetComponent(typeof(CarParts));
						carParts.m_CustomColor = (string)htCarInfo["carColor"];
						
						int carIdx = (int)htCarInfo["carid"];
						carParts.SetParts(carIdx, (int)htCarInfo["p_bumperID"], true);
						carParts.SetParts(carIdx, (int)htCarInfo["p_wheelID"], true);
						carParts.SetParts(carIdx, (int)htCarInfo["p_mufflerID"], true);
						carParts.SetParts(carIdx, (int)htCarInfo["p_spoilerID"], true);
						carParts.SetParts(carIdx, (int)htCarInfo["p_colorID"], true);
						carParts.SetParts(carIdx, (int)htCarInfo["p_decalID"], true);
						// Only the first child with a matching name is updated.
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Linear search that matches field 2 against the player's guid and returns field 0. It returns
	/// an empty string when nothing matches, and callers read that as not registered. Records with
	/// fewer than three fields are logged and skipped.
	/// </summary>
	public virtual string findIDFromConnectedPlayers(NetworkPlayer netPlayer)
	{
		for (int i=0; i<m_ConnectedPlayer.Count; i++)
		{
			string[] items = (m_ConnectedPlayer[i] as string).Split(':');
			if (items.Length < 3)
				SMDebug.LogWarning("Error!: m_ConnectedPlayer < 3 : " + (m_ConnectedPlayer[i] as string));
			else
			{
				string ID = items[0];
				string guid = items[2];
				if (guid.Equals(netPlayer.guid))
					return ID;
			}
		}
		
		SMDebug.LogWarning("Can't find player: " + netPlayer.guid);
		return string.Empty;
	}
	
	public virtual void wifi_sendMsgToServer(string msgStr, string val1, string val2)
	{
		// On the server the handler runs at once; a client sends the RPC to the server only.
		if (Network.isServer)
			rpc_serverOnlyMsg(msgStr, val1, val2);
		else
			networkView.RPC("rpc_serverOnlyMsg", RPCMode.Server, msgStr, val1, val2);
	}

	[RPC]
	public virtual void rpc_serverOnlyMsg(string msgStr, string val1, string val2)
	{
		
		SMDebug.Log("rpc_serverOnlyMsg():" + msgStr + "," + val1 + "," + val2);
		SharedData data = (SharedData) GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		
		if (!Network.isServer)
			SMDebug.LogError("Client receives server only message!!!");
		else if ("wifi_doneLoadStage" == msgStr)
		{
			if (m_doneLoadStage) return;
			// Expects wifi_doneLoadStageNum to already hold an int, as set by
			// wifi_resetDoneLoadStageNum. For example, with wifi_PlayerCount 3 the third report
			// reads 2, and 2+1 >= 3 finishes the phase.
			int doneLoadStageNum = (int)data.getData("wifi_doneLoadStageNum");
			data.setData("wifi_doneLoadStageNum", doneLoadStageNum + 1);
			SMDebug.Log("wifi_doneLoadStage====OK(" + doneLoadStageNum + ")");
			int connectedPlayerCnt = Network.connections.Length;
			int playerCnt = (int)data.getData("wifi_PlayerCount");

			if ((doneLoadStageNum+1) >= playerCnt)
			{
				SMDebug.Log("Network connections : " + connectedPlayerCnt);
				m_doneLoadStage = true;
				mNetUserIDs = string.Empty;
				
				// The number of records is the first slot left to an AI. For example, two records
				// with playerCnt 4 append m_AI_IDs[2] and m_AI_IDs[3], giving
				// "c1:h:AIK5:AIMorning" for client ID c1 and host name h.
				int aiNum = m_ConnectedPlayer.Count;
				for (int i=0; i<connectedPlayerCnt; i++)
				{
					// Connections without a registered record are left out of the ID list.
					if (findIDFromConnectedPlayers(Network.connections[i]) != string.Empty)
						mNetUserIDs += findIDFromConnectedPlayers(Network.connections[i]) +":";
				}
				
				mNetUserIDs += (data.getData("Name") as string);
				
				for (int i=aiNum;i<playerCnt;i++)
					mNetUserIDs += ":" + m_AI_IDs[i];
				
				wifi_broadcastBufMsg("wifi_setData", "netPlayerIDs", mNetUserIDs, true);
				
				// Spawn indices go to registered clients in connection order from 0, and the
				// server takes the next one. With two registered clients they get 0 and 1, and the
				// server gets 2.
				int AICarIdx = 0;
				
				// Client Spawn 
				for (int i=0; i < connectedPlayerCnt; i++)
				{
					string idFromPlayer = findIDFromConnectedPlayers(Network.connections[i]);
					if (idFromPlayer != string.Empty)
					{
						wifi_sendMsg(Network.connections[i], "wifi_loadCar", string.Format("{0}", AICarIdx++), idFromPlayer);
					}
				}
				wifi_sendMsg(Network.player, "wifi_loadCar", AICarIdx.ToString(), (string)data.getData("Name"));
			}
		}
		else if ("wifi_doneLoadCar" == msgStr)
		{
			// Unlike the stage phase, this count starts at 0 when the key is absent, and the phase
			// fires only when the new count equals wifi_PlayerCount exactly.
			if (m_doneLoadCar) return;
			
			int doneLoadCarNum;
			if (data.getData("wifi_doneLoadCarNum") != null)
				doneLoadCarNum = (int)data.getData("wifi_doneLoadCarNum");
			else
				doneLoadCarNum = 0;
				
			int playerCnt = (int)data.getData("wifi_PlayerCount");
			SMDebug.Log("wifi_doneLoadCar====OK(" + doneLoadCarNum + ") wifi_PlayerCount=" + playerCnt);
			data.setData("wifi_doneLoadCarNum", doneLoadCarNum + 1);
			if ((doneLoadCarNum+1) == playerCnt)
			{
				GameObject mainLevel = GameObject.Find("/Main");
				if (mainLevel != null)
				{
					WSmartGameMain wsmartGameMain = (WSmartGameMain)mainLevel.GetComponent(typeof(WSmartGameMain));
					if (wsmartGameMain != null)
					{
						int lowest = wsmartGameMain.getLowestLevel();
						// A lowest level of 40 or more is replaced by a random value: Range(0, 8)
						// gives 0 to 7, and adding 31 gives 31 to 38.
						if (lowest >= 40)
						{
							int min = 31;
							int max = 8;
							lowest = UnityEngine.Random.Range(0, max) + min; // min ~ (min+max-1)
						}
						// Clients receive the prepare message buffered but the server skips it
						// (runInServer false). The server prepares its own box directly and then
						// requests the question.
						wifi_broadcastBufMsg("wifi_prepareMunjeBox", lowest.ToString(), string.Empty, false);
						wsmartGameMain.prepareMunjeBox(lowest);
						wsmartGameMain.requestMunjeToServer();
					}
					
					SMDebug.Log("broadcast -------> wifi_startGame");
					// The start message runs on every peer, server included, with the player count
					// as its value, and is sent only when /Main exists.
					wifi_broadcastBufMsg("wifi_startGame", string.Format("{0}", playerCnt), string.Empty, true);
				}
			}
		}
		else if ("wifi_resetDoneLoadStageNum" == msgStr)
		{
			// Resets the stage and camera counters and all three phase latches. The car counter
			// has its own reset message below.
			data.setData("wifi_doneLoadStageNum", 0);
			m_doneLoadStage = false;
			m_doneLoadCar = false;
			m_doneCamStart = false;
			data.setData("wifi_doneCamStartViewNum", 0);
		}
		else if ("wifi_resetDoneLoadCarNum" == msgStr)
		{
			data.setData("wifi_doneLoadCarNum", 0);
		}
		else if ("wifi_preGameStart" == msgStr)
		{
			// With a single record there is nobody to wait for, so nothing happens.
			if (m_ConnectedPlayer.Count == 1) return;
			
			for (int i=0; i<m_ConnectedPlayer.Count; i++)
			{
				string[] items = (m_ConnectedPlayer[i] as string).Split(':');
				// A not-ready record blocks the start only if its guid belongs to a current
				// connection. The server's own record never blocks, because Network.connections on
				// the server lists remote players only.
				if (int.Parse(items[3]) == 0)
				{
					for (int j=0; j<Network.connections.Length; j++)
					{
						if (Network.connections[j].guid == items[2])
						{
							m_ServerEvtHandler.SendMessage("ShowWaitReadyPlayer");
							return;
						}
					}
				}
			}
			
			// Every ready flag is cleared back to 0 so players must ready up again for the next
			// round.
			for (int i=0; i<m_ConnectedPlayer.Count; i++)
			{
				string[] items = (m_ConnectedPlayer[i] as string).Split(':');
				if (int.Parse(items[3]) == 1)
					m_ConnectedPlayer[i] = string.Format("{0}:{1}:{2}:{3}:{4}:{5}", items[0], items[1], items[2], 0, items[4], items[5]);
			}
			
			m_GameClear = false;
			m_ServerEvtHandler.SendMessage("GameStart");
		}
		else if ("wifi_WSpeedGameClear" == msgStr)
		{
			SMDebug.Log("wifi_WSpeedGameClear : " +val1);
			
			// Rank
			string[] items = val1.Split(':'); // [2]guid, [3]gameover
			
			// val1 is a player record. Every player receives it buffered for the result list,
			// whatever field 3 holds.
			networkView.RPC("rpc_addGameClearPlayer", RPCMode.AllBuffered, val1);
			
			// Only records whose field 3 is "0" count as live finishers. The first stores 1; later
			// ones add 1 to the stored value.
			if (items[3] == "0")
			{
				int gameClearAlive = 1;
				
				if (data.getData("wifi_clearPlayerNum") != null)
				{
					gameClearAlive = (int)data.getData("wifi_clearPlayerNum");
					++gameClearAlive;
				}
				data.setData("wifi_clearPlayerNum", gameClearAlive);
				
				// Once the live finishers reach the number of records, the counter is removed, the
				// countdown stops and the server forces the clear.
				if (gameClearAlive >= m_ConnectedPlayer.Count)
				{
					data.removeData("wifi_clearPlayerNum");
					GameObject mainLevel = GameObject.Find("/Main");
					mainLevel.SendMessage("stopGameOverCount");
					rpc_serverOnlyMsg("wifi_WSpeedForceGameClear", string.Empty, string.Empty);
				}
				
				// Only the first live finisher of a round starts the game-over countdown.
				if (!m_GameClear)
				{
					m_GameClear = true;
					
					GameObject mainLevel = GameObject.Find("/Main");
					mainLevel.SendMessage("startGameOverCount");
				}
			}
		}
		else if ("wifi_addClientPlayer" == msgStr)
			networkView.RPC("rpc_addPlayer", RPCMode.AllBuffered, val1);
		else if ("wifi_removeClientPlayer" == msgStr)
			networkView.RPC("rpc_removePlayer", RPCMode.AllBuffered, val1);
		else if ("wifi_doneCamStartView" == msgStr)
		{
			// The threshold here is Network.connections.Length rather than playerCnt. With two
			// clients connected, the second report starts the counter on every peer.
			if (m_doneCamStart) return;
			int doneCamStartViewNum;
			if (data.getData("wifi_doneCamStartViewNum") != null)
				doneCamStartViewNum = (int)data.getData("wifi_doneCamStartViewNum");
			else
				doneCamStartViewNum = 0;
				
			data.setData("wifi_doneCamStartViewNum", doneCamStartViewNum + 1);
			
			int connectedPlayerCnt = Network.connections.Length;
			int playerCnt = (int)data.getData("wifi_PlayerCount");
			if ((doneCamStartViewNum+1) >= connectedPlayerCnt)
			{
				m_doneCamStart = true;
				wifi_broadcastBufMsg("wifi_StartCounter", string.Empty, string.Empty, true);
			}
		}
		else if ("wifi_makeMunje" == msgStr)
		{
			// val1 is a category level and val2 a comma-separated list of counts. The category
			// type comes from WSmartGameMain when it exists; otherwise it is random in 0 to
			// level-1.
			int categoryLevel = int.Parse(val1);
			string[] munjeArray = val2.Split(',');
			
			// set categoryMunjeType
			int categoryMunjeType = UnityEngine.Random.Range(0, categoryLevel);
			
			GameObject mainLevel = GameObject.Find("/Main");
			if (mainLevel)
			{
				WSmartGameMain wsmartGameMain = (WSmartGameMain)mainLevel.GetComponent(typeof(WSmartGameMain));
				if (wsmartGameMain)
					categoryMunjeType = wsmartGameMain.getCategoryMunje(categoryLevel);
				else
					SMDebug.LogWarning("WSmartGameMain script does NOT exist!");
			}
			else
				SMDebug.LogWarning("Main GameObject does NOT exist!");
			
			// set sumubunjiMunjeType
			int sumubunjiNum = UnityEngine.Random.Range(0, munjeArray.Length);
			// A random entry of val2 gives n, and the list 0..n-1 is shuffled. For val2 "4,6" with
			// index 1, the list is a shuffle of 0 to 5.
			int sumubunjiMunjeType = int.Parse(munjeArray[sumubunjiNum]);
			
			// set sumubunji munjeList
			int[] sumubunjiMunjeList = new int[sumubunjiMunjeType];
			for (int i=0; i<sumubunjiMunjeType; i++)
				sumubunjiMunjeList[i] = i;
			sumubunjiMunjeList = (int[])SMUtil.RandomizeArray((UnityScript.Lang.Array)(Array)sumubunjiMunjeList).ToBuiltin(typeof(int));
					
			// Format is category:index:shuffled list, stored on the server and sent buffered to
			// clients only.
			string munjeInfo = categoryMunjeType + ":" + sumubunjiNum + ":" + SMUtil.ArrayToString((UnityScript.Lang.Array)(Array)sumubunjiMunjeList);
			SMDebug.Log ("wifi_makeMunje :" + munjeInfo);
			data.setData("munjeInfo", munjeInfo);
			wifi_broadcastBufMsg("wifi_setData", "munjeInfo", munjeInfo, false);
		}
		else if ("wifi_endGame" == msgStr)
		{
			GameObject mainLevel = GameObject.Find("/Main");
			// The server calls CalldGameClear with true; the broadcast below is skipped on the
			// server and makes clients call it with false.
			mainLevel.SendMessage("CalldGameClear", true);
			
			wifi_broadcastMsg("wifi_endGame", string.Empty, string.Empty, false);
		}
		else if ("wifi_syncPlayerList" == msgStr)
		{
			// Joins every record with '/'. With no records items stays null. The target guid
			// travels in val2, and only that player merges the list.
			string items=null; // order | [0]NetworkPlayer [2]ID [3]RoomPos [5]name 
			for (int i=0; i<m_ConnectedPlayer.Count; i++)
			{
				if (i!=0) items += "/";
				items += m_ConnectedPlayer[i] as string;
			}
			
			wifi_broadcastMsg("wifi_broadSyncPlayerList", items, val1, false);
		}
		else if ("wifi_WSpeedForceGameClear" == msgStr)
		{
			GameObject game = GameObject.Find("/Main");
			WSpeedGameMain wspeedGameMain = (WSpeedGameMain)game.GetComponent(typeof(WSpeedGameMain));
			// Retires the cars on the server, then every peer, the server included, shows the
			// result, unbuffered.
			wspeedGameMain.RetireCars();
			
			wifi_broadcastMsg("wifi_WSpeedForceShowResult", string.Empty, string.Empty, true);
		}
		else if ("wifi_ObserverLoadStage" == msgStr)
		{
			observerPlayer++;
			// If no connection has guid val1, the message goes to a default NetworkPlayer.
			NetworkPlayer observer = new NetworkPlayer();
			for (int i=0; i<Network.connections.Length; i++)
			{
				SMDebug.Log("Network.connections[i] : guid=" + Network.connections[i].guid + " val1" + val1);
				if (Network.connections[i].guid == val1)
				{
					observer = Network.connections[i];
					break;
				}
			}
			
			string items=null; // order | [0]NetworkPlayer [2]ID [3]RoomPos [5]name 
			for (int i=0; i<m_ConnectedPlayer.Count; i++)
			{
				if (i!=0) items += "/";
				items += m_ConnectedPlayer[i] as string;
			}
			wifi_sendMsg(observer, "wifiOsv_setData", "netPlayerList", items);
		}
		else if ("wifi_getGameTimer" == msgStr)
		{
			// Sent to clients only; receivers apply it only in observer mode.
			wifi_broadcastMsg("wifiOsv_resetGameTimer", "timeLeft", getServerGameTimer(), false);
		}
	}
	
	/// <summary>
	/// Unbuffered, so only players connected now receive it. With runInServer false, the server
	/// ignores its own copy in rpc_receiveMsg.
	/// </summary>
	public virtual void wifi_broadcastMsg(string msgStr, string val1, string val2, bool runInServer)
	{
		networkView.RPC("rpc_receiveMsg", RPCMode.All, msgStr, val1, val2, runInServer);
	}
	
	/// <summary>
	/// Buffered, so Unity replays it to players who connect later, such as observers joining
	/// mid-game.
	/// </summary>
	public virtual void wifi_broadcastBufMsg(string msgStr, string val1, string val2, bool runInServer)
	{
		networkView.RPC("rpc_receiveMsg", RPCMode.AllBuffered, msgStr, val1, val2, runInServer);
	}

	public virtual IEnumerator wifi_processLoadLevelInClient(string level, int levelPrefix)
	{
		lastLevelPrefix = levelPrefix;

		// Stops group-0 sending and incoming RPC processing during the load. Otherwise RPCs meant
		// for the new level's objects could run before those objects exist.
		Network.SetSendingEnabled(0, false);
		Network.isMessageQueueRunning = false;
		Network.SetLevelPrefix(levelPrefix);
		Application.LoadLevel(level);
		// Two frames pass so the new level is set up before queued messages resume.
		yield return null;
		yield return null;
		
		Network.isMessageQueueRunning = true;
		Network.SetSendingEnabled(0, true);
	}
	
	/// <summary>
	/// Scans CarRoot children that have a "Car" child and compares each car's CarGameLogic spawn
	/// index with val parsed as int; returns null with a warning when none match.
	/// </summary>
	public virtual GameObject findCarFromSpawnIdx(string val)
	{
		GameObject carRoot = GameObject.Find("/CarRoot");
		int childNum = carRoot.transform.GetChildCount();
		for (int i=0; i<childNum; i++)
		{
			if (carRoot.transform.GetChild(i).transform.FindChild("Car") != null)
			{
				GameObject carObject = carRoot.transform.GetChild(i).transform.FindChild("Car").gameObject;
				CarGameLogic carScript = (CarGameLogic)carObject.GetComponent(typeof(CarGameLogic));
				if (int.Parse(val) == carScript.getSpawnIdx())
				{
					return carObject;
				}
			}
		}
		
		SMDebug.LogWarning("Can't find car from CarIdx:" + val);
		return null;
	}
	
	private GameObject getCarObjectFromIdx(string val)
	{
		int idx;
		// Rejects non-numeric or out-of-range indices. A valid index can still return null if that
		// slot was not found at wifi_StartCounter.
		if (!int.TryParse(val, out idx) || idx < 0 || idx >= m_CarObject.Length)
		{
			SMDebug.LogWarning("Invalid car index:" + val);
			return null;
		}
		return m_CarObject[idx];
	}
	
	/// <summary>
	/// Maps a name in field 5 to the guid in field 2 of the first matching record; returns null
	/// when nothing matches.
	/// </summary>
	public virtual string findNetGUIDFromName(string val)
	{
		for (int i=0; i<m_ConnectedPlayer.Count; i++)
		{
			string[] items = (m_ConnectedPlayer[i] as string).Split(':');
			if (val == items[5])
			{
				return items[2];
			}
		}
		return null;
	}
	
	public virtual string getServerGameTimer()
	{
		WSmartGameMain wsmartGameMain = (WSmartGameMain)GameObject.Find("/Main").GetComponent(typeof(WSmartGameMain));
		return wsmartGameMain.GetGameTimer().ToString();
	}

	[RPC]
	public virtual void rpc_receiveMsg(string msgStr, string val1, string val2, bool runInServer)
	{
		if (Network.isServer && !runInServer) return;
		
		SharedData data = (SharedData) GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		
		if ("wifi_setData" == msgStr)
		{
			// Only these keys are accepted. aiActive is stored as true only for the exact string
			// "true", and the two selected values are parsed as int.
			if ("selectedStage" == val1 || "nextScene" == val1 || "loadedStage" == val1 || "CarModel" == val1 || "munjeInfo" == val1 
				|| "netPlayerIDs" == val1)
				data.setData(val1, val2);
			else if ("aiActive" == val1)
				data.setData(val1, ("true" == val2 ? true : false));
			else if ("selectedLevel" == val1 || "selectedMode" == val1)
			{
				data.setData(val1, int.Parse(val2));
			}
			else
				SMDebug.LogError("rpc_receiveMsg:Not defined setData:" +msgStr + "," + val1 + "," + val2);
		}
		else if ("wifi_loadLevel" == msgStr)
		{
			// Removes the leftover LoadedCar, then loads with the prefix one above the last one
			// used on this peer.
			GameObject carLoaded = GameObject.Find("LoadedCar");
			if (carLoaded != null)
				Destroy(carLoaded);
			StartCoroutine(wifi_processLoadLevelInClient(val1, lastLevelPrefix + 1));
		}
		else if ("wifi_startGame" == msgStr)
		{
			GameObject server = GameObject.Find("/NetworkSpawn");
			server.SendMessage("OnNetworkStartGame", val1, SendMessageOptions.DontRequireReceiver);
		}
		else if ("wifi_gameReady" == msgStr)
		{
			// Sets ready flag field 3 to 1 on the first record whose guid matches val1, then
			// refreshes the user list UI.
			for (int i=0; i<m_ConnectedPlayer.Count; i++)
			{
				string[] items = (m_ConnectedPlayer[i] as string).Split(':');
				if (items[2] == val1)
				{
					m_ConnectedPlayer[i] = string.Format("{0}:{1}:{2}:{3}:{4}:{5}", items[0], items[1], items[2], 1, items[4], items[5]);
					break;
				}
			}
			
			GameObject uiCam = GameObject.Find("UI Root (2D)/UICamera");
			if (uiCam) uiCam.SendMessage("RefreshUserList", m_ConnectedPlayer, SendMessageOptions.DontRequireReceiver);
		}
		else if ("wifi_changeStage" == msgStr)
		{
			m_StageInfo = val1;
			
			GameObject uiCam = GameObject.Find("UI Root (2D)/UICamera");
			if (uiCam) uiCam.SendMessage("ChangeStage", val1, SendMessageOptions.DontRequireReceiver);
		}
		else if ("wifi_resetPreSelectedStage" == msgStr)  
		{
			SMUtil.ResetPreSelectedStage();
		}
		else if ("wifi_removeTempCar" == msgStr)
		{
			GameObject uiCam = GameObject.Find("UI Root (2D)/UICamera");
			if (uiCam) uiCam.SendMessage("RemoveTempCar", SendMessageOptions.DontRequireReceiver);
		}
		else if ("wifi_addSpdRankUser" == msgStr)
		{
			GameObject mainLevel = GameObject.Find("/Main");
			mainLevel.SendMessage("addSpdRankUser", val1);
		}
		else if ("wifi_updateRanking" == msgStr)
		{
			GameObject mainLevel = GameObject.Find("/Main");
			if (mainLevel) mainLevel.SendMessage("updateSpdRank", val1, SendMessageOptions.DontRequireReceiver);
		}
		else if ("wifi_StartCounter" == msgStr)
		{
			GameObject mainLevel = GameObject.Find("/Main");
			mainLevel.SendMessage("CalldGameStartCounter");
			// Fills the car cache for spawn indices 0 to 3, the range m_CarObject holds.
			m_CarObject[0] = findCarFromSpawnIdx("0");
			m_CarObject[1] = findCarFromSpawnIdx("1");
			m_CarObject[2] = findCarFromSpawnIdx("2");
			m_CarObject[3] = findCarFromSpawnIdx("3");
		}
		else if ("wifi_endGame" == msgStr)
		{
			GameObject mainLevel = GameObject.Find("/Main");
			mainLevel.SendMessage("CalldGameClear", false);
		}
		else if ("wifi_broadSyncPlayerList" == msgStr)
		{
			// Only the player whose guid is val2 merges. Records are added when no entry is an
			// exact string match; existing entries are kept.
			if (Network.player.guid == val2)
			{
				string[] items = val1.Split('/');
				for (int i=0; i<items.Length; i++)
				{
					int j=0;
					for (j=0; j<m_ConnectedPlayer.Count; j++)
					{
						if (object.Equals(m_ConnectedPlayer[j], items[i]))
							break;
					}
					if (j == m_ConnectedPlayer.Count)
						m_ConnectedPlayer.Add(items[i]);
				}
			}
		}
		else if ("wifi_transferCoin" == msgStr)
		{
			// val1 is the winner's car index and val2 the loser's; the message is ignored if
			// either slot is empty.
			GameObject winnerCar = getCarObjectFromIdx(val1);
			GameObject loserCar = getCarObjectFromIdx(val2);
			if (winnerCar == null || loserCar == null) return;
			CarGameLogic carLogic = winnerCar.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
			carLogic.transferCoin(loserCar);
		}
		else if ("wifi_destroyShield" == msgStr)
		{
			// The car index is in val2 here. Its front-effect renderers are hidden, and
			// CarGameLogic's lastDecreaseTime is set to now.
			GameObject carObj = getCarObjectFromIdx(val2);
			if (carObj == null) return;
			FrontEffectRenderer[] renderers = carObj.GetComponentsInChildren<FrontEffectRenderer>();
			for (int i=0, length=renderers.Length; i<length; i++)
				renderers[i].isRendered = false;
			
			CarGameLogic carLogic = carObj.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
			if (null != carLogic)
				carLogic.lastDecreaseTime = Time.time;
		}
		else if ("wifi_colCar" == msgStr)
		{
			GameObject carObj = getCarObjectFromIdx(val1);
			if (carObj == null) return;
			CarGameLogic carLogic = carObj.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
			carLogic.colCar(carObj);
		}
		else if ("wifi_increaseCoin" == msgStr)
		{
			// Destroys every answer box, adds val2 coins to the car's logic and clears the
			// question for that car.
			GameObject carObj = getCarObjectFromIdx(val1);
			if (carObj == null) return;
			CarGameLogic carLogic = carObj.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
			GameObject answerBoxRoot = GameObject.Find("/AnswerBoxRoot");
			if (null != answerBoxRoot)
				answerBoxRoot.SendMessage("destroyAllAnswerBox", SendMessageOptions.DontRequireReceiver);
			else
				SMDebug.LogWarning("Cannot find AnswerBosRoot!");
			carLogic.doIncreaseCoin(int.Parse(val2));
			if (null != carLogic.wsmartGameMain)
				carLogic.wsmartGameMain.clearMunje(carObj);
		}
		else if ("wifi_showMunje" == msgStr)
		{
			GameObject mainLevel = GameObject.Find("/Main");
			mainLevel.SendMessage("MakeMunje");
		}
		else if ("wifi_WSpeedForceShowResult" == msgStr)
		{
			GameObject game = GameObject.Find("/Main");
			game.SendMessage("ForceShowResult", true);
		}
		else if ("wifiOsv_resetGameTimer" == msgStr)
		{
			SharedData sharedData = (SharedData) GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
			// Only observers reset their timer to the server's value.
			if(Convert.ToBoolean(sharedData.getData("ObserverMode")))
			{
				WSmartGameMain game = (WSmartGameMain)GameObject.Find("/Main").GetComponent(typeof(WSmartGameMain));
				game.ResetGameTimer(float.Parse(val2));
			}
		}
		else if ("wifi_prepareMunjeBox" == msgStr)
		{
			WSmartGameMain game = (WSmartGameMain)GameObject.Find("/Main").GetComponent(typeof(WSmartGameMain));
			game.prepareMunjeBox(int.Parse( val1 ));
		}
		else
			SMDebug.LogError("rpc_receiveMsg:Not defined Msg:" +msgStr + "," + val1 + "," + val2);
	}
	
	[RPC]
	public virtual void rpc_addPlayer(string val1)
	{
		// Appends without a duplicate check; rpc_removePlayer removes one matching record per
		// call.
		m_ConnectedPlayer.Add(val1);
		GameObject uiCam = GameObject.Find("UI Root (2D)/UICamera");
		if (uiCam != null) uiCam.SendMessage("RefreshUserList", m_ConnectedPlayer, SendMessageOptions.DontRequireReceiver);
	}
	
	[RPC]
	public virtual void rpc_removePlayer(string val1)
	{
		// Removes the first record whose guid field matches val1. The list is unchanged if none
		// match, but the UI is refreshed either way.
		for(int i=0; i<m_ConnectedPlayer.Count; i++)
		{
			string[] items = (m_ConnectedPlayer[i] as string).Split(':');
			if (items[2] == val1)
			{
				m_ConnectedPlayer.RemoveAt(i);
				break;
			}
		}

		GameObject uiCam = GameObject.Find("UI Root (2D)/UICamera");
		if (uiCam != null) uiCam.SendMessage("RefreshUserList", m_ConnectedPlayer, SendMessageOptions.DontRequireReceiver);
	}
	
	[RPC]
	public virtual void rpc_addGameClearPlayer(string val1)
	{
		GameObject mainLevel = GameObject.Find("/Main");
		if (mainLevel != null) mainLevel.SendMessage("addGameClearPlayer", val1, SendMessageOptions.DontRequireReceiver);
	}
	
	[RPC]
	public virtual void rpc_disconnectedPlayer(string val1)
	{
		GameObject mainLevel = GameObject.Find("/Main");
		if (mainLevel != null) mainLevel.SendMessage("disconnectedPlayer", val1, SendMessageOptions.DontRequireReceiver);
	}
	
	[RPC]
	public virtual void rpc_wifi_synccar(string val1)
	{
		// Expects exactly six ':' fields: car index, steer, motor, brake and handbrake floats,
		// then an int gear, such as "1:0.5:1:0:0:2". Any other count is logged and ignored.
		string[] items = val1.Split(':'); // [0]carObjIdx
		if (items.Length != 6)
			SMDebug.Log("rpc_wifi_synccar need more argument : " + val1);
		else
		{
			string	carObjIdx = items[0];
			float	steerInput = float.Parse(items[1]);
			float	motorInput	= float.Parse(items[2]);
			float	brakeInput = float.Parse(items[3]);
			float	handbreakInput = float.Parse(items[4]);
			int		gearInput = int.Parse(items[5]);
			
			GameObject carObject = getCarObjectFromIdx(carObjIdx);
			// Writes the inputs to the cached car's CarControl only when the index names a cached
			// car.
			if (carObject)
			{
				CarControl carControl = carObject.GetComponent(typeof(CarControl)) as CarControl;
				carControl.steerInput = steerInput;
				carControl.motorInput = motorInput;
				carControl.brakeInput = brakeInput;
				carControl.handbrakeInput = handbreakInput;
				carControl.gearInput = gearInput;
			}
		}
	}
	
}
