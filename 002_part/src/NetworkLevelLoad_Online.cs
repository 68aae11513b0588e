/*
 * Turns text messages from a KRacerClient connection into game actions. OnReceiveBroadcastMsg
 * passes lobby messages to the UI camera object and sends everything else to rpc_agent. rpc_agent
 * splits a "name/arg#arg#arg#flag" string and calls rpc_receiverOnlyMsg, rpc_serverOnlyMsg or
 * rpc_receiveMsg. The host counts readiness reports for stage load, car load and camera start view
 * in SharedData and broadcasts the next step once enough have arrived. Receivers then set
 * m_doneLoadStage, m_doneLoadCar or m_doneCamStart and restart a 15 second ForceNextStepCoroutine
 * that lets the host push the sequence on. During a race, rpc_wifi_synccar feeds snapshots into
 * per-car buffers through PushData, and Update moves each active remote car to an interpolated
 * pose 0.1 seconds in the past.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class NetworkLevelLoad_Online : MonoBehaviour
{
	/// <summary>
	/// Incremented on each wifi_loadLevel and stored by wifi_processLoadLevelInClient; here it is
	/// only logged.
	/// </summary>
	private int lastLevelPrefix = 0;
	/// <summary>
	/// Receives "ShowWaitReadyPlayer" and "GameStart" through SendMessage in the wifi_preGameStart
	/// handler, which does not check it for null, so it must be assigned before that message
	/// arrives.
	/// </summary>
	public GameObject m_ServerEvtHandler = null;
	/// <summary>
	/// Set on the first counted clear in wifi_WSpeedGameClear so that startGameOverCount is sent
	/// only once per game; wifi_preGameStart sets it back to false.
	/// </summary>
	public bool m_GameClear = false;
	/// <summary>
	/// Holds the six identifiers added in Awake.
	/// </summary>
	private ArrayList m_AI_IDs = new ArrayList();
    /// <summary>
    /// Step flags checked in order by ForceNextStep, where the first one still false decides what
    /// the host re-sends. rpc_receiveMsg sets each flag when its step message is handled, the
    /// host's counters also set them on completion, and wifi_resetDoneLoadStageNum clears all
    /// three.
    /// </summary>
    public bool m_doneLoadStage = false;
    public bool m_doneLoadCar = false;
    public bool m_doneCamStart = false;
	
	/// <summary>
	/// The last stage string received by wifi_changeStage, which is also copied into
	/// KRacerClient.stageInfo.
	/// </summary>
	public string m_StageInfo = "";
	/// <summary>
	/// Filled in lazily by getKRacerClient; other code reaches the client through that method.
	/// </summary>
	public KRacerClient m_KRacerClient = null;

	/// <summary>
	/// Indexed by spawn index 0 to 3 and filled in when wifi_StartCounter is handled; a slot stays
	/// null if no car with that spawn index was found.
	/// </summary>
	public GameObject[] m_CarObject = new GameObject[4];
	/// <summary>
	/// Each buffer holds 20 snapshots of one remote car, newest at index 0, kept in order by
	/// PushData and read by UpdateCar.
	/// </summary>
	public State[] bufferStateA = new State[20];
	public State[] bufferStateB = new State[20];
	public State[] bufferStateC = new State[20];
	public State[] bufferStateD = new State[20];
	/// <summary>
	/// Lets a car index pick its buffer: element 0 is bufferStateA, 1 is B, 2 is C, 3 is D.
	/// </summary>
	public UnityScript.Lang.Array m_Player_BufferedState;
	/// <summary>
	/// Number of filled slots in each car's buffer, never more than the buffer length of 20.
	/// </summary>
	public int[] m_TimestampCount = new int[4];
	/// <summary>
	/// Set to 1 by rpc_wifi_synctime; Update interpolates only cars whose value is above 0.
	/// </summary>
	public int[] m_IsActiveState = new int[4];
	/// <summary>
	/// Local Time.time minus the sender's Time.time, recorded from wifi_synctime; PushData adds it
	/// to every incoming timestamp so snapshots are on the local clock.
	/// </summary>
	public float[] m_SyncTimeDelta = new float[4];
    private int carGroup = 10;
    /// <summary>
    /// Rebuilt by the wifi_doneLoadStage handler as "id1:id2:" before it is broadcast.
    /// </summary>
    private string mNetUserIDs = string.Empty;
    private int maxPlayer = 4;
    private int observerPlayer;

	/// <summary>
	/// The four-slot array is built here because C# field initializers cannot refer to other
	/// instance fields such as bufferStateA.
	/// </summary>
	public NetworkLevelLoad_Online()
	{
		m_Player_BufferedState = new UnityScript.Lang.Array(new State[][]{bufferStateA, bufferStateB, bufferStateC, bufferStateD});
	}

	public virtual void Awake()
	{
		// Awake registers the six identifiers in a fixed order.
		m_AI_IDs.Add("AIRay");
		m_AI_IDs.Add("AIK3");
		m_AI_IDs.Add("AIK5");
		m_AI_IDs.Add("AIMorning");
		m_AI_IDs.Add("AISorentoR");
		m_AI_IDs.Add("AISportageR");
	}
	
	public virtual void Start()
	{
	}

	//PREGAME FUNCTION
	public virtual void OnApplicationPause( bool pauseStatus)
	{
		// On pause, the client first asks every peer to drop this player by GUID and to announce
		// the disconnect by player name, with the flag "true" so the host handles both too. It
		// leaves the room and disconnects only afterwards, because both broadcasts need the
		// connection. The empty field between "##" becomes an empty val2.
		if(pauseStatus)
		{
			m_KRacerClient.BroadcastMsg(string.Format("rpc_receiveMsg/wifi_removePlayer#{0}##true",
				m_KRacerClient.GUID));
			m_KRacerClient.BroadcastMsg(string.Format("rpc_receiveMsg/wifi_disconnectedPlayer#{0}##true",
				m_KRacerClient.GetPlayerName(m_KRacerClient.GUID)));
			
			m_KRacerClient.LeaveRoom();
			m_KRacerClient.Disconnect();
		}
		else
		{
			// On resume the game does not reconnect; it returns to the "selectMode" scene.
			Application.LoadLevel("selectMode");
		}
	}
	
	//PREGAME FUNCTION
	public virtual void wifi_removeRPCs()
	{
	}

	//PREGAME FUNCTION
	public virtual KRacerClient getKRacerClient()
	{
		// The lookup at the root path "/NetConnection/OnlineNetwork" runs only while the cached
		// client is null, so after a failure every call searches again and logs again.
		if(null == m_KRacerClient)
		{
			GameObject go;
			go = GameObject.Find("/NetConnection/OnlineNetwork");
			if (go) {
				m_KRacerClient = go.GetComponent(typeof(KRacerClient)) as KRacerClient;
			} else {
				SMDebug.LogWarning("Error: Can't find /NetConnection/OnlineNetwork !");
			}
		}
		
		// Returns null after this warning when no client was found.
		if(null == m_KRacerClient)
			SMDebug.LogWarning("Error: m_KRacerClient is NULL!");
			
		return  m_KRacerClient;
	}

	//PREGAME FUNCTION
	public virtual void wifi_sendMsg(string netPlayerUserID, string msg, string val1, string val2)
	{
		// When the target is the local user, rpc_receiverOnlyMsg runs directly instead of going
		// over the network.
		if(netPlayerUserID == getKRacerClient().getUserId())
		{
			rpc_receiverOnlyMsg(msg, val1, val2);
		}
		else
		{
			// Sends "rpc_receiverOnlyMsg/msg#val1#val2" with no flag field; rpc_agent on the
			// receiving side pads the missing field with an empty string.
			getKRacerClient().SendMsg(netPlayerUserID, 
				string.Format("{0}/{1}#{2}#{3}",
					"rpc_receiverOnlyMsg", msg, val1, val2));
		}
	}
	
	//PREGAME FUNCTION
	public virtual void rpc_receiverOnlyMsg(string msgStr, string val1, string val2)
	{
		SMDebug.Log("rpc_receiverOnlyMsg():" + msgStr + "," + val1 + ","+ val2);
		

		// wifiOsv_setData is the only message handled here: the key/value pair is always stored,
		// and only in ObserverMode do netPlayerIDs or netPlayerList also set ObserverReady.
		if(msgStr == "wifiOsv_setData")
		{
			SharedData shd = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
			
			shd.setData(val1, val2);


			if( RuntimeServices.ToBool(shd.getData("ObserverMode")) &&
			    val1 == "netPlayerIDs")
			{
				SMDebug.Log("=========================================wifiOsv_setData Observer Client : setData(" + val1 + "," + val2 + ")");
                shd.setData("ObserverReady", true);
			}
            else if (RuntimeServices.ToBool(shd.getData("ObserverMode")) &&
                     val1 == "netPlayerList")
            {
                // A netPlayerList value also restyles the cars in the scene through
                // UpdateUsersData.
                SMDebug.Log("=========================================wifiOsv_setData Observer Client : setData(" + val1 + "," + val2 + ")");
                shd.setData("ObserverReady", true);
                UpdateUsersData(val2);
            }
		}
	}

    /// <summary>
    /// Users are separated by '/' and fields within a user by ':'. Field 4 is handed to
    /// SMUtil.SetStrUserCarInfo, which returns a table with "htUserInfo" and "htCarInfo". Each user
    /// entry must have at least five fields or the index throws. The car under /CarRoot whose child
    /// name equals the user's "Nick" gets its colour and six part ids from htCarInfo. If /CarRoot
    /// is missing, entries are still parsed but nothing is changed.
    /// </summary>
    public virtual void UpdateUsersData(string data)
    {
        SMDebug.Log("UpdateUsersData() :" + data);
        GameObject carRoot = GameObject.Find("/CarRoot");
        string[] usersData;
        // Because rpc_agent splits only at the first '/', a '/'-separated list passed as val2
        // arrives here whole.
        usersData = data.Split("/"[0]);

        for(int i=0; i<usersData.Length; i++)
        {
            string userData = usersData[i];
            string[] userinfo;
            userinfo = userData.Split(":"[0]);

		    Hashtable userCarInfo = SMUtil.SetStrUserCarInfo(userinfo[4], true);
		    object userInfoObj, carInfoObj;
		    userInfoObj = userCarInfo[("htUserInfo")];
		    // Coerce uses the Boo runtime conversion when a stored value is not already a
		    // Hashtable, so the "as" cast below gets a usable table.
		    if (!((userInfoObj is Hashtable)))
		    {
		        userInfoObj = RuntimeServices.Coerce(userInfoObj, typeof(Hashtable));
		    }
		    Hashtable htUserInfo = ((userInfoObj) as Hashtable);
		    carInfoObj = userCarInfo[("htCarInfo")];
		    if (!((carInfoObj is Hashtable)))
		    {
		        carInfoObj = RuntimeServices.Coerce(carInfoObj, typeof(Hashtable));
		    }
		    Hashtable htCarInfo = ((carInfoObj) as Hashtable);

            if (carRoot != null)
            {
   		        for(int carNum = 0; carNum < carRoot.transform.childCount; carNum++)
   		        {
			        // Uses Boo runtime equality so the string child name can be compared with the
			        // untyped "Nick" value.
			        if(RuntimeServices.EqualityOperator(carRoot.transform.GetChild(carNum).name, htUserInfo["Nick"]))
			        {
				        GameObject carObj = carRoot.transform.GetChild(carNum).FindChild("Car").gameObject;
				        CarParts carParts = ((CarParts)(carObj.GetComponent(typeof(CarParts))));
	
				        object carColorObj = htCarInfo["carColor"];
				        if (!(carColorObj is string))
				        {
				            carColorObj = RuntimeServices.Coerce(carColorObj, typeof(string));
				        }
				        // The colour string is set before any SetParts call, so the colour part
				        // applied below sees it.
				        carParts.m_CustomColor = (string)carColorObj;
				        int carid = RuntimeServices.UnboxInt32(htCarInfo["carid"]);

				        // Every call uses the same car id with a different part id, applied in
				        // this order: bumper, wheel, muffler, spoiler, colour, decal.
				        carParts.SetParts(carid, RuntimeServices.UnboxInt32(htCarInfo["p_bumperID"]), true);
				        carParts.SetParts(carid, RuntimeServices.UnboxInt32(htCarInfo["p_wheelID"]), true);
				        carParts.SetParts(carid, RuntimeServices.UnboxInt32(htCarInfo["p_mufflerID"]), true);
				        carParts.SetParts(carid, RuntimeServices.UnboxInt32(htCarInfo["p_spoilerID"]), true);
				        carParts.SetParts(carid, RuntimeServices.UnboxInt32(htCarInfo["p_colorID"]), true);
				        carParts.SetParts(carid, RuntimeServices.UnboxInt32(htCarInfo["p_decalID"]), true);

				        // Only the first child whose name matches the nick is updated.
				        break;
			        }
		        }
            }
        }
    }

	//PREGAME FUNCTION
	public virtual string findIDFromConnectedPlayers(string netPlayerGUID)
	{
		// Walks the connected list by index and reads the user id and GUID at the same index, so
		// both getters must follow the same order.
		for(int idx = 0; idx < getKRacerClient().connectedPlayer.Count; idx++)
		{
			string userID = getKRacerClient().getClientUserID(idx);
			string guid = getKRacerClient().getClientGUID(idx);
			
			if(guid.Equals(netPlayerGUID))
			{
				return userID;
			}
		}
		
		// Returns an empty string when no connected player has this GUID.
		SMDebug.LogWarning("Can't find player: " + netPlayerGUID);
		return string.Empty;
	}

	//PREGAME FUNCTION
	public virtual void wifi_sendMsgToServer(string msgStr, string val1, string val2)
	{
		// Broadcasts to every peer; rpc_serverOnlyMsg returns early on non-hosts, so only the host
		// acts on it.
		getKRacerClient().BroadcastMsg(string.Format("rpc_serverOnlyMsg/{0}#{1}#{2}",
			msgStr, val1, val2));
	}

    public virtual void StartForceNextStep()
    {
        // Started by name so that the StopCoroutine("ForceNextStepCoroutine") calls in
        // rpc_receiveMsg can cancel it; Unity stops coroutines by string only if they were started
        // by string.
        StartCoroutine("ForceNextStepCoroutine");
    }

    public virtual IEnumerator ForceNextStepCoroutine()
    {
        // Each step message restarts this coroutine, so the 15 seconds count from the most recent
        // step, not from the first one.
        yield return new WaitForSeconds(15.0f);
        // Only the host pushes the sequence on; on clients the coroutine just ends.
        if (getKRacerClient().isHost)
        {
            ForceNextStep();
        }
    }

    /// <summary>
    /// Re-sends the broadcast for the first step not yet done, using the same logic as the counting
    /// handlers in rpc_serverOnlyMsg. It does not set a flag itself; the flags change when the
    /// resulting messages are handled by rpc_receiveMsg. When all three flags are true it does
    /// nothing.
    /// </summary>
    public virtual void ForceNextStep()
    {
        SharedData shd = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
        int doneLoadStageNum = 0;

        if(!m_doneLoadStage){
            // Here the variable holds the expected player count (wifi_PlayerCount), not the number
            // of reports received, so the host goes on without waiting for missing reports.
            doneLoadStageNum = RuntimeServices.UnboxInt32(shd.getData("wifi_PlayerCount"));
            
            string netPlayerIDs = string.Empty;
            
            int netPlayerCount = getKRacerClient().connectedPlayer.Count;
            // Builds ids joined with ':' and a trailing ':', skipping empty ids; for example ids
            // "a", "" and "b" give "a:b:".
            for(int i=0; i<netPlayerCount; i++)
            {
                string netPlayerUserID = getKRacerClient().getClientUserID(i);
                if(netPlayerUserID != string.Empty) 
                    netPlayerIDs += (netPlayerUserID + ":");
            }
            // Every receiver stores this under netPlayerIDs through the wifi_setData whitelist in
            // rpc_receiveMsg.
            wifi_broadcastBufMsg("wifi_setData", "netPlayerIDs", netPlayerIDs, true);
            SMDebug.Log("online-netPlayerIDs:" + netPlayerIDs);
            
            // carIdx counts only slots that have both a user id and a GUID, so spawn indexes stay
            // consecutive; for example, if only slots 0 and 2 are valid, they get spawn indexes 0
            // and 1.
            int carIdx = 0;
            for(int i=0; i<doneLoadStageNum; i++)
            {
                string netPlayerUserID = getKRacerClient().getClientUserID(i);
                string netPlayerGUID = getKRacerClient().getClientGUID(i);

                if((netPlayerUserID != string.Empty) && (netPlayerGUID != string.Empty))
                {
                    // val1 is the spawn index and val2 the user id; receivers pass "index:userId"
                    // to NetworkSpawn.
                    wifi_broadcastMsg("wifi_loadCar", string.Format("{0}", carIdx++), netPlayerUserID, true);
                }
            }
        }
        else if(!m_doneLoadCar){
            // If /Main is not found, neither the box setup nor wifi_startGame is sent on this
            // pass.
            GameObject gameMain = GameObject.Find("/Main");
            if(gameMain != null)
            {
                WSmartGameMain gameMainScript = (WSmartGameMain)gameMain.GetComponent(typeof(WSmartGameMain));
                
                if(gameMainScript != null)
                    {
                        // Levels of 40 or more are replaced by a random level from 31 to 38,
                        // because the integer Random.Range(0, 8) returns 0 to 7; a level of 45,
                        // for example, might become 34. Levels below 40 are kept.
                        int lowestMunjeLevel = gameMainScript.getLowestLevel();
                        if(lowestMunjeLevel >= 40)
                        {
                            int min = 31;
                            int range = 8;
                            lowestMunjeLevel = UnityEngine.Random.Range(0, range) + min;
                        }

                        // Sent with runInServer false so the host skips it in rpc_receiveMsg; the
                        // host prepares its own boxes directly on the next lines instead.
                        wifi_broadcastBufMsg("wifi_prepareMunjeBox", lowestMunjeLevel.ToString(), string.Empty, false);
                        gameMainScript.prepareMunjeBox(lowestMunjeLevel);
                        gameMainScript.requestMunjeToServer();
                    }
				
				SMDebug.Log("broadcast -------> wifi_startGame");
				// val1 carries the player count, which receivers pass on to NetworkSpawn as the
				// OnNetworkStartGame_Online argument.
				wifi_broadcastBufMsg("wifi_startGame", 
				       string.Format("{0}", RuntimeServices.UnboxInt32(shd.getData("wifi_PlayerCount"))), 
				       string.Empty, 
				       true);
            }
        }
		else if ( ! m_doneCamStart ) {
			// Last step: re-sends the start of the counter when the camera-view reports are
			// incomplete.
			wifi_broadcastBufMsg("wifi_StartCounter", string.Empty, 
                string.Empty, true);
		}
    }


	//PREGAME FUNCTION
	//called by wifi_sendMsgToServer
	public virtual void rpc_serverOnlyMsg(string msgStr, string val1, string val2)
	{
		// Host-side handler for messages sent through wifi_sendMsgToServer; each branch keeps its
		// own counter in SharedData.
		SMDebug.Log("rpc_serverOnlyMsg():" + msgStr + "," + val1 + ","+ val2);
		SharedData shd = ((SharedData)(GameObject.Find("/SharedData").GetComponent(typeof(SharedData))));
		
		
		// wifi_sendMsgToServer broadcasts to everyone, so this check is what keeps these messages
		// to the host.
		if(!getKRacerClient().isHost)
		{
			SMDebug.LogWarning("Client receives server only message!!! : " + msgStr);
			return;
		}
		//In Server==================================================================
        if(msgStr == "wifi_doneLoadStage")
        {
			// Reports that arrive after the step has completed are ignored.
			if( m_doneLoadStage )
				return;
        
            // The counter is set to 0 by wifi_resetDoneLoadStageNum and goes up by one per report.
            int doneLoadStageNum = RuntimeServices.UnboxInt32(shd.getData("wifi_doneLoadStageNum"));
            shd.setData("wifi_doneLoadStageNum", doneLoadStageNum + 1);
            SMDebug.Log("wifi_doneLoadStage====OK(" + doneLoadStageNum + ")");
            
            int netPlayerCount = getKRacerClient().connectedPlayer.Count;
            int userPlayerCount = RuntimeServices.UnboxInt32(shd.getData("wifi_PlayerCount"));
            // Uses >=, so for a wifi_PlayerCount of 3 the third report (2 + 1) completes the step,
            // and extra reports arriving before the flag is read would also count.
            if(doneLoadStageNum + 1 >= userPlayerCount)
            {
   				SMDebug.Log("Network connections : " + netPlayerCount);
   				m_doneLoadStage = true;
   				
   				// Cleared before rebuilding so ids from an earlier round do not pile up.
   				mNetUserIDs = string.Empty;
            	for(int i=0; i<netPlayerCount; i++)
            	{
                	string netPlayerUserID = getKRacerClient().getClientUserID(i);
                	if(netPlayerUserID != string.Empty) 
                    	mNetUserIDs += (netPlayerUserID + ":");
            	}
            	wifi_broadcastBufMsg("wifi_setData", "netPlayerIDs", mNetUserIDs, true);
            	SMDebug.Log("online-netPlayerIDs:" + mNetUserIDs);
            
                int carIdx = 0;
                // Loops over the expected player count and hands out consecutive spawn indexes
                // only to slots with both id and GUID, as in ForceNextStep.
                for(int i=0; i<userPlayerCount; i++)
                {
                    string netPlayerUserID = getKRacerClient().getClientUserID(i);
                    string netPlayerGUID = getKRacerClient().getClientGUID(i);

                    if((netPlayerUserID != string.Empty) && (netPlayerGUID != string.Empty))
                    {
                        wifi_broadcastMsg("wifi_loadCar", 
                            string.Format("{0}", carIdx++),
                            netPlayerUserID, 
                            true);
                    }
                }
            }
		}
        else if(msgStr == "wifi_doneLoadCar")
        {
			// Once the car step is done, further reports are ignored.
			if( m_doneLoadCar )
				return;
			int doneLoadCarNum;	
			// An unset counter is treated as 0.
			if( ! RuntimeServices.EqualityOperator(shd.getData("wifi_doneLoadCarNum"), null))
			  doneLoadCarNum = RuntimeServices.UnboxInt32(shd.getData("wifi_doneLoadCarNum"));
			else
				doneLoadCarNum = 0;
            int userPlayerCount = RuntimeServices.UnboxInt32(shd.getData("wifi_PlayerCount"));
			SMDebug.Log("wifi_doneLoadCar====OK(" + (doneLoadCarNum + 1) +
					") wifi_PlayerCount=" + userPlayerCount);
            shd.setData("wifi_doneLoadCarNum", doneLoadCarNum + 1);
            // Uses == rather than >=, so the start fires once, on the report that brings the count
            // up to wifi_PlayerCount; for a count of 2, only the second report triggers it.
            if(doneLoadCarNum + 1 == userPlayerCount)
            {
                // Without /Main nothing is broadcast, and the step is left for ForceNextStep to
                // push later.
                GameObject gameMain = GameObject.Find("/Main");
                if(gameMain != null)
                {
                    WSmartGameMain gameMainScript = (WSmartGameMain)gameMain.GetComponent(typeof(WSmartGameMain));
                    
                    if(gameMainScript != null)
                    {
                        int lowestMunjeLevel = gameMainScript.getLowestLevel();
                        if(lowestMunjeLevel >= 40)
                        {
                            int min = 31;
                            int range = 8;
                            lowestMunjeLevel = UnityEngine.Random.Range(0, range) + min;
                        }

                        // Same box level rule and order as in ForceNextStep: clients are told
                        // first with runInServer false, then the host prepares and requests its
                        // own boxes.
                        wifi_broadcastBufMsg("wifi_prepareMunjeBox", lowestMunjeLevel.ToString(), string.Empty, false);
                        gameMainScript.prepareMunjeBox(lowestMunjeLevel);
                        gameMainScript.requestMunjeToServer();
                    }
                    
	            	SMDebug.Log("broadcast -------> wifi_startGame");
	            	wifi_broadcastBufMsg("wifi_startGame", 
	                    string.Format("{0}", userPlayerCount), 
	                    string.Empty, 
	                    true);
                }
            }
        }
        else if(msgStr == "wifi_resetDoneLoadStageNum")
        {
            // Starts a new round: clears the stage and camera counters and all three step flags;
            // the car counter has its own reset message below.
            shd.setData("wifi_doneLoadStageNum", 0);
			m_doneLoadStage = false;
			m_doneLoadCar = false;
			m_doneCamStart = false;
            shd.setData("wifi_doneCamStartViewNum", 0);
        }
        else if(msgStr == "wifi_resetDoneLoadCarNum")
        {
            // Kept separate from the stage reset so the car counter can be cleared at a different
            // point.
            shd.setData("wifi_doneLoadCarNum", 0);
        }
        else if(msgStr == "wifi_preGameStart")
        {
            // A room with a single connected player never starts.
            if(getKRacerClient().connectedPlayer.Count == 1)
                return;
            
            // Each connected entry is ':'-separated, with field 2 the GUID and field 3 a ready
            // flag of "0" or "1". If any entry is not ready and its GUID matches a client, the
            // host shows the wait prompt and stops.
            for(int idx = 0; idx < getKRacerClient().connectedPlayer.Count; idx++)
            {
                string[] data = (getKRacerClient().connectedPlayer[idx] as string).Split(":"[0]);
                if(UnityBuiltins.parseInt(data[3]) == 0)
                {
                    for(int i = 0; i < getKRacerClient().connectedPlayer.Count; i++)
                    {
                        if(getKRacerClient().getClientGUID(i) == data[2])
                        {
                            m_ServerEvtHandler.SendMessage("ShowWaitReadyPlayer");
                            return;
                        }
                    }
                }
            }
            
   	        // Every player is ready, so each flag is set back to "0" for the next lobby round and
   	        // the entry is rebuilt by rejoining its fields with ':'; for example "a:b:g1:1:x"
   	        // becomes "a:b:g1:0:x".
   	        for(int idx = 0; idx < getKRacerClient().connectedPlayer.Count; idx++)
   	        {
                string[] data = (getKRacerClient().connectedPlayer[idx] as string).Split(":"[0]);
                if(UnityBuiltins.parseInt(data[3]) == 1)
                {
                    data[3] = "0";
        	        // The entry is rebuilt field by field, starting from field 0 and appending ":"
        	        // plus each later field.
        	        getKRacerClient().connectedPlayer[idx] = data[0];
            		for(int i=1; i<data.Length; i++)
            			getKRacerClient().connectedPlayer[idx] = (getKRacerClient().connectedPlayer[idx] + 
            				(":" + data[i]));
                }
            }
            
            // Cleared so the next game can start its game-over countdown once again.
            m_GameClear = false;
            m_ServerEvtHandler.SendMessage("GameStart");
        }		
	    else if(msgStr == "wifi_WSpeedGameClear")
	    {
	        // val1 is a ':'-separated user record; it is first relayed to all peers, host
	        // included, as wifi_addGameClearPlayer.
	        SMDebug.Log("wifi_WSpeedGameClear : " + val1);
	
	        string[] userinfo;
	        userinfo = val1.Split(":"[0]);
	
	    wifi_broadcastMsg("wifi_addGameClearPlayer", val1, string.Empty, true);
		
		// Only records whose field 3 is "0" count toward the clear total.
		if(userinfo[3] == "0")
		{	    
			// The first counted clear stores 1; later ones add one to the stored value.
			int clearPlayerNum = 1;
			
			if( ! RuntimeServices.EqualityOperator(shd.getData("wifi_clearPlayerNum"), null))
			{
				clearPlayerNum = RuntimeServices.UnboxInt32(shd.getData("wifi_clearPlayerNum"));
				clearPlayerNum += 1;
			}
			
			shd.setData("wifi_clearPlayerNum", clearPlayerNum);
	
			// When the count reaches the number of connected players, the counter is removed so
			// the next game starts from scratch. The host then stops the countdown and sends
			// itself wifi_WSpeedForceGameClear.
			if(clearPlayerNum >= getKRacerClient().connectedPlayer.Count)
			{
				shd.removeData("wifi_clearPlayerNum");
				
				GameObject gameMain = GameObject.Find("/Main");
				if(null != gameMain)
					gameMain.SendMessage ("stopGameOverCount");
				else SMDebug.LogWarning("Can't find /Main/stopGameOverCount()");
	
				wifi_sendMsgToServer("wifi_WSpeedForceGameClear", string.Empty, string.Empty);
			}
			
			// The first counted clear of a game starts the game-over countdown, and m_GameClear
			// stops later clears from starting it again.
			if(!m_GameClear)
			{
				m_GameClear = true;
				GameObject gameMain = GameObject.Find ("/Main");
				gameMain.SendMessage ("startGameOverCount");
			}
		}
	    }
        else if(msgStr == "wifi_addClientPlayer")
        {
	        // Relays a client's join request to every peer, host included, as wifi_addPlayer with
	        // the same record.
	        wifi_broadcastMsg("wifi_addPlayer", val1, string.Empty, true);
        }
        else if(msgStr == "wifi_removeClientPlayer")
        {
	        // Relays a removal as wifi_removePlayer; val1 is matched against the GUID field of
	        // each entry.
	        wifi_broadcastMsg("wifi_removePlayer", val1, string.Empty, true);
        }
        else if(msgStr == "wifi_doneCamStartView")
        {
			// Unlike the stage and car steps, this step counts against the number of connected
			// players, not wifi_PlayerCount.
			if( m_doneCamStart )
				return;
        	int doneCamStartViewNum;
			if( ! RuntimeServices.EqualityOperator(shd.getData("wifi_doneCamStartViewNum"), null))
			  	doneCamStartViewNum = RuntimeServices.UnboxInt32(shd.getData("wifi_doneCamStartViewNum"));
			else
				doneCamStartViewNum = 0;

            shd.setData("wifi_doneCamStartViewNum", doneCamStartViewNum + 1);
            
            int netPlayerCount = getKRacerClient().connectedPlayer.Count;
            int userPlayerCount = RuntimeServices.UnboxInt32(shd.getData("wifi_PlayerCount"));
            SMDebug.Log("wifi_doneCamStartView: (" + (doneCamStartViewNum + 1) + "/" + 
            	netPlayerCount + ")");
            // With 4 connected players, the fourth report sets the flag and starts the counter for
            // everyone.
            if(doneCamStartViewNum + 1 >= netPlayerCount)
            {
				m_doneCamStart = true;
                wifi_broadcastBufMsg("wifi_StartCounter",string.Empty, string.Empty, true);
            }
        }

        else if(msgStr == "wifi_makeMunje")
        {
            // val1 is a category count and val2 a comma-separated list of question counts.
            int categoryNum = UnityBuiltins.parseInt(val1);
            string[] questionCount = val2.Split(","[0]);
            
            // This random category is only a fallback, used when /Main or its WSmartGameMain is
            // missing; otherwise getCategoryMunje picks it.
            var randomNum = UnityEngine.Random.Range(0, categoryNum);
            GameObject gameMain = GameObject.Find("/Main");
            if(gameMain)
            {
                var gameMainScript = (WSmartGameMain)gameMain.GetComponent(typeof(WSmartGameMain));
                if(gameMainScript)
                {
                    randomNum = gameMainScript.getCategoryMunje(categoryNum);
                }
                else
                    SMDebug.LogWarning("WSmartGameMain script does NOT exist!");
            }
            else
                SMDebug.LogWarning("Main GameObject does NOT exist!");
            
            // Picks one entry of val2 at random; its position is sent on as the second field, and
            // its value sets how many question ids are made.
            int randomNumQuestion = UnityEngine.Random.Range(0, questionCount.Length);
            int questionidArraySize = UnityBuiltins.parseInt(questionCount[randomNumQuestion]);
            // A negative count is rejected; a count of 0 gives an empty id list.
            if(questionidArraySize < 0)
            {
                SMDebug.LogWarning("wifi_makeMunje: invalid question count : " + val2);
                return;
            }
            // Fills the ids 0 to n-1 before shuffling; for example, for val2 "10,12" with position
            // 1 chosen, the ids are 0 to 11.
            int[] questionIDArray = new int[questionidArraySize];
            
            for(int i=0; i<questionidArraySize; i++)
            {
                questionIDArray[i] = i;
            }
            
            questionIDArray = (int[])SMUtil.RandomizeArray((UnityScript.Lang.Array)(System.Array)questionIDArray).ToBuiltin(typeof(int));
            
            // Result is "category:position:" followed by the shuffled ids as formatted by
            // SMUtil.ArrayToString.
            string munjeStr = string.Empty + (randomNum) + ":" + randomNumQuestion + ":" + SMUtil.ArrayToString((UnityScript.Lang.Array)(System.Array)questionIDArray);
            SMDebug.Log("wifi_makeMunje :" + munjeStr);
            shd.setData("munjeInfo", munjeStr);
            // The host has already stored the value above, so the broadcast uses runInServer false
            // and only clients store it.
            wifi_broadcastBufMsg("wifi_setData", "munjeInfo", munjeStr, false);
        }
        else if(msgStr == "wifi_endGame")
        {
            // The host calls CalldGameClear with true, while clients get false through the
            // wifi_endGame branch of rpc_receiveMsg; runInServer false keeps the host from running
            // that branch as well.
            GameObject goMain = GameObject.Find("/Main");
            goMain.SendMessage("CalldGameClear", true);
            
            wifi_broadcastMsg("wifi_endGame", string.Empty, string.Empty, false);
        }
        else if(msgStr == "wifi_syncPlayerList")
        {
            // Joins every connected entry with '!'. argStr starts as null, which C# concatenation
            // treats as empty, so ["p1", "p2"] gives "p1!p2".
            string argStr = null;
            for(int i=0; i<getKRacerClient().connectedPlayer.Count; i++)
            {
                if(i != 0)
                    argStr = argStr + "!";
                    
                argStr = argStr + (getKRacerClient().connectedPlayer[i] as string);
            }
            SMDebug.Log("wifi_syncPlayerList argStr : " + argStr + ", val1:" + val1);
            // val1 is the requester's GUID, sent as val2 so that only that peer merges the list.
            wifi_broadcastMsg("wifi_broadSyncPlayerList", argStr, val1, false);
        }
        else if(msgStr == "wifi_WSpeedForceGameClear")
        {
            GameObject gameMain = GameObject.Find ("/Main");
	            // Retires the cars on the host, then tells everyone, host included, to show the
	            // result.
	            WSpeedGameMain gameMainScript = (WSpeedGameMain)gameMain.GetComponent(typeof(WSpeedGameMain));
	            gameMainScript.RetireCars();
	            
            wifi_broadcastMsg("wifi_WSpeedForceShowResult", string.Empty, string.Empty, true);
        }
        //=========end of initOnlineGame Msgs=========
	}

	//PREGAME FUNCTION
	public virtual void wifi_broadcastMsg(int rpcmode, string msgStr, string val1, string val2, bool runInServer)
	{
		// Same payload as the overload below, prefixed by the rpcmode number and '$', for example
		// "2$rpc_receiveMsg/msg#a#b#true".
		getKRacerClient().BroadcastMsg(string.Format("{4}$rpc_receiveMsg/{0}#{1}#{2}#{3}",
			msgStr,val1, val2, (runInServer == false)?"false" : "true",
			rpcmode));	
	}

	//PREGAME FUNCTION
	public virtual void wifi_broadcastMsg(string msgStr, string val1, string val2, bool runInServer)
	{
		// Four '#' fields, the last being "true" or "false", which rpc_agent turns back into
		// runInServer; a '#' inside a value would shift the later fields.
		getKRacerClient().BroadcastMsg(string.Format("rpc_receiveMsg/{0}#{1}#{2}#{3}",
			msgStr,val1, val2, (runInServer == false)?"false" : "true"));	
	}

	//PREGAME FUNCTION
	public virtual void wifi_broadcastBufMsg(string msgStr, string val1, string val2, bool runInServer)
	{
		// Sends exactly the same string as wifi_broadcastMsg; the step and setData messages in
		// this class go through this name.
		getKRacerClient().BroadcastMsg(string.Format("rpc_receiveMsg/{0}#{1}#{2}#{3}",
			msgStr, val1, val2, (runInServer == false)?"false" : "true"));	
	}
    
	//PREGAME FUNCTION
	//called by rpc_receiveMsg only in Client
	public virtual IEnumerator wifi_processLoadLevelInClient(string level, int levelPrefix)
	{
		// Records the prefix, loads the level, then yields for two frames.
		SMDebug.Log("Loading level " + level + " with prefix " + levelPrefix);
		lastLevelPrefix = levelPrefix;
		
		Application.LoadLevel(level);
		
		yield return null;
		yield return null;
	}

	//PREGAME FUNCTION
	//called by rpc_receiveMsg
	public virtual GameObject findCarFromSpawnIdx(string val)
	{
		//find my car 
        GameObject carRoot = GameObject.Find("/CarRoot");
		// Needs /CarRoot to exist. Only children that have a "Car" child are checked, and val is
		// parsed again for each one.
		int carRootChildCount = carRoot.transform.GetChildCount();
		for(int idx = 0; idx < carRootChildCount; idx++)
		{
            if(carRoot.transform.GetChild(idx).transform.FindChild("Car") != null)
            {
                GameObject carGo = carRoot.transform.GetChild(idx).transform.FindChild("Car").gameObject;
			    CarGameLogic carLogic = (carGo.GetComponent(typeof(CarGameLogic)) as CarGameLogic);
			    // Compares against the car's spawn index, the number handed out in wifi_loadCar.
			    if(UnityBuiltins.parseInt(val) == carLogic.getSpawnIdx())
			    {
				    return carGo;
			    }
            }
		}
		
		// Returns null with a warning when no car has that spawn index.
		SMDebug.LogWarning ("Can't find car from CarIdx:" +  val);
		return null;
	}
	
	//PREGAME FUNCTION
	public virtual int findMyCarSpawnIdx()
	{
		//find my car 
        GameObject carRoot = GameObject.Find("/CarRoot");
		// Finds the local player's car by its m_Type rather than by its name.
		int carRootChildCount = carRoot.transform.GetChildCount();
		for(int idx = 0; idx < carRootChildCount; idx++)
		{
            if(carRoot.transform.GetChild(idx).transform.FindChild("Car") != null)
            {
                GameObject carGo = carRoot.transform.GetChild(idx).transform.FindChild("Car").gameObject;
			    CarGameLogic carLogic = (carGo.GetComponent(typeof(CarGameLogic)) as CarGameLogic);
			    if(carLogic.m_Type == CarGameLogic.userType_MyCar)
			    {
				    return carLogic.getSpawnIdx();
			    }
            }
		}

		// Returns -1 when no local car exists; a wifi_synctime carrying -1 is then rejected by
		// isCarIndexInRange.
		return -1;
	}
	
	//PREGAME FUNCTION
	public virtual string getServerGameTimer()
	{
		// Requires /Main with a WSmartGameMain and returns its timer as text.
		WSmartGameMain gameMainScript = (WSmartGameMain)GameObject.Find("/Main").GetComponent(typeof(WSmartGameMain));
		string retStr = gameMainScript.GetGameTimer().ToString();
		SMDebug.LogWarning("Server getServerGameTimer TimeLeft" + retStr);
		return retStr;
	}

	//PREGAME FUNCTION
	//called by rpc_agent
	public virtual void rpc_receiveMsg(string msgStr, string val1, string val2, bool runInServer)
	{
		// The host skips messages sent with runInServer false; clients handle every message.
		if(getKRacerClient().isHost == true && (runInServer == false))
			return ;
		
      SharedData shd = ((SharedData)(GameObject.Find("/SharedData").GetComponent(typeof(SharedData))));
      kRacingDB database = ((kRacingDB)(shd.GetComponent(typeof(kRacingDB))));

		if(msgStr == "wifi_synccar")
		{
			rpc_wifi_synccar(val1, val2);
		}
		else if(msgStr == "wifi_setData")
		{
			// Only whitelisted keys are stored: six as strings, aiActive as a bool (true only for
			// the exact text "true"), and three parsed as ints. Any other key is logged as an
			// error and dropped.
			if( val1 == "selectedStage" ||
				val1 == "nextScene" ||
				val1 == "loadedStage" ||
				val1 == "CarModel" ||
				val1 == "munjeInfo" ||
                val1 == "netPlayerIDs" )
				shd.setData(val1, val2);
            else if(val1 == "aiActive")
                shd.setData(val1, (val2 == "true") ? true : false);
            else if(val1 == "selectedLevel" || val1 == "selectedMode" ||
				val1 == "wifi_PlayerCount")
                shd.setData(val1, UnityBuiltins.parseInt(val2));
            else
				SMDebug.LogError("rpc_receiveMsg:Not defined setData:" + msgStr + "," + 
				val1 + "," + val2 );
		}
		else if(msgStr == "wifi_loadLevel")
		{
			// An object named "LoadedCar" is destroyed before the level load; the coroutine gets
			// the next prefix.
			GameObject loadedCar = GameObject.Find("LoadedCar");
			if(loadedCar != null)
				Destroy(loadedCar);
			
			// wifi_processLoadLevelInClient stores this new prefix as lastLevelPrefix.
			StartCoroutine(wifi_processLoadLevelInClient(
					val1, lastLevelPrefix + 1));
		}
		else if(msgStr == "wifi_startGame")
		{
			// Marks the car step as done and restarts the 15 second fallback for the camera step.
			m_doneLoadCar = true;
            
			StopCoroutine("ForceNextStepCoroutine");
            StartCoroutine("ForceNextStepCoroutine");
            
            GameObject networkSpawn = GameObject.Find("/NetworkSpawn");
            // val1 carries the player count sent by the host.
            networkSpawn.SendMessage("OnNetworkStartGame_Online", val1, SendMessageOptions.DontRequireReceiver);
            
            // Each peer broadcasts its Time.time and its own spawn index, for example "12.5:2",
            // with runInServer true, so every peer, the host included, can compute a clock offset
            // for that car.
            wifi_broadcastBufMsg("wifi_synctime", 
            	string.Format("{0}:{1}", Time.time, findMyCarSpawnIdx()), 
            	string.Empty, true);
		}
		else if(msgStr == "wifi_synctime")
		{
			// rpc_wifi_synctime records the offset and marks the car active for interpolation.
			rpc_wifi_synctime(val1);
			SMDebug.Log("wifi_synctime:-----------:" + val1);
		}
		else if(msgStr == "wifi_loadCar")
        {
			// Receiving a car spawn means the stage step is over on this peer, so the stage flag
			// is set and the fallback timer is restarted.
			m_doneLoadStage = true;
			
			StopCoroutine("ForceNextStepCoroutine");
            StartCoroutine("ForceNextStepCoroutine");
            
			GameObject networkSpawn = GameObject.Find("/NetworkSpawn");
			// NetworkSpawn gets "spawnIndex:userId".
			networkSpawn.SendMessage("OnNetworkSpawnCar_Online", 
					val1 + ":" + val2,
                SendMessageOptions.DontRequireReceiver);
        }
		else if(msgStr == "wifi_loadAICar")
        {
			    // Same "val1:val2" payload format as a player car, sent to a separate AI spawn
			    // handler.
			    GameObject networkSpawn = GameObject.Find("/NetworkSpawn");
			    networkSpawn.SendMessage("OnNetworkSpawnAICar_Online", 
					val1 + ":" + val2,
                SendMessageOptions.DontRequireReceiver);
        }
		else if(msgStr == "wifi_gameReady")
        {
			// val1 is a GUID; the matching entry's ready field 3 changes from "0" to "1", and an
			// entry already at "1" stays as it is.
			for(int idx = 0; idx < getKRacerClient().connectedPlayer.Count; idx++)
			{
				string[] data = (getKRacerClient().connectedPlayer[idx] as string).Split(":"[0]);
				if(data[2] == val1)
				{
					// The flag only ever goes from "0" to "1" here; wifi_preGameStart sets it back
					// to "0".
					if(data[3] == "0")
						data[3] = "1";
					getKRacerClient().connectedPlayer[idx] = data[0];

					//this loop constructs the player's data record
					for(int i=1; i<data.Length; i++)
					{
						getKRacerClient().connectedPlayer[idx] = (getKRacerClient().connectedPlayer[idx] + 
							(":" + data[i]));
					}
					break;
				}
			}
			
	        // The lobby UI gets the whole connected list after every change.
	        GameObject initalUIWindow = GameObject.Find("UI Root (2D)/UICamera");
	        if(initalUIWindow)
	        {
	    		initalUIWindow.SendMessage("RefreshUserList", getKRacerClient().connectedPlayer,
                SendMessageOptions.DontRequireReceiver);
	        }
        }
        else if(msgStr == "wifi_changeStage")
        {
	        SMDebug.Log("wifi_changeStage : " + val1);
	        // Stored here and in the client so later code can read the stage from either.
	        m_StageInfo = val1;
	        getKRacerClient().stageInfo = val1;
	        
	        GameObject initalUIWindow = GameObject.Find("UI Root (2D)/UICamera");
	        if(initalUIWindow)
	        {
	    		initalUIWindow.SendMessage("ChangeStage", val1,
                SendMessageOptions.DontRequireReceiver);
	        }
        }
        else if(msgStr == "wifi_resetPreSelectedStage")
        {
	        // Delegates to SMUtil with no arguments.
	        SMUtil.ResetPreSelectedStage();
        }
	    else if(msgStr == "wifi_removeTempCar")
        {
	        // Sent with no argument, only the DontRequireReceiver option.
	        GameObject initalUIWindow = GameObject.Find("UI Root (2D)/UICamera");
	        if(initalUIWindow)
	        {
	        	initalUIWindow.SendMessage("RemoveTempCar",
	                    SendMessageOptions.DontRequireReceiver);
	        }
        }
        else if(msgStr == "wifi_addSpdRankUser")
        {
	        // Sent without a null check or DontRequireReceiver, so /Main must exist with a
	        // receiver.
	        GameObject gameMain = GameObject.Find("/Main");
	        gameMain.SendMessage("addSpdRankUser",val1);
        }
        else if(msgStr == "wifi_updateRanking")
        {
	        // Unlike the branch above, this one skips quietly when /Main is absent.
	        GameObject gameMain = GameObject.Find("/Main");
	        if(gameMain)
	        {
	        	gameMain.SendMessage("updateSpdRank",val1,
                    SendMessageOptions.DontRequireReceiver);
	        }
        }
        else if(msgStr == "wifi_StartCounter")
        {
			// After this flag is set, ForceNextStep finds every step done, so the restarted timer
			// ends without effect.
			m_doneCamStart = true;
			StopCoroutine("ForceNextStepCoroutine");
            StartCoroutine("ForceNextStepCoroutine");
            
	        GameObject gameMain = GameObject.Find("/Main");
            gameMain.SendMessage("CalldGameStartCounter");
            
            //init CarObject list
            m_CarObject[0] = findCarFromSpawnIdx("0");
            // Slots 0 to 3 are filled by spawn index (slot 0 on the line above), so m_CarObject[n]
            // is the car whose spawn index is n; the wifi_transferCoin, wifi_colCar,
            // wifi_increaseCoin and wifi_destroyShield branches and the sync code all read from
            // this cache.
            m_CarObject[1] = findCarFromSpawnIdx("1");
            m_CarObject[2] = findCarFromSpawnIdx("2");
            m_CarObject[3] = findCarFromSpawnIdx("3");
        }
        else if(msgStr == "wifi_endGame")
        {
	        GameObject gameMain = GameObject.Find("/Main");
	        // Clients pass false here, while the host passed true in its own wifi_endGame
	        // handling.
	        gameMain.SendMessage("CalldGameClear", false);
        }
        else if(msgStr == "wifi_broadSyncPlayerList")
        {
            // Only the peer whose GUID was named as val2 merges the list.
            if(getKRacerClient().GUID == val2)
            {            
	            string[] userinfoList;
	            
	            // Entries were joined with '!' by the host's wifi_syncPlayerList handler.
	            userinfoList = val1.Split("!"[0]);
	            SMDebug.Log("data.Length : " + userinfoList.Length);
	            if(userinfoList.Length == 0)
        	        getKRacerClient().connectedPlayer.Add(userinfoList[0]);
        	    else
        	    {
            	    // Adds each received entry that is not already present by exact equality and
            	    // keeps the existing order; for local ["a"] and received "a!b", the result is
            	    // ["a", "b"].
            	    for(int i=0; i<userinfoList.Length; i++)
            	    {
            	        int j = 0;
                        for(j = 0; j < getKRacerClient().connectedPlayer.Count; j++)
                        {
            	            if(RuntimeServices.EqualityOperator(getKRacerClient().connectedPlayer[j], userinfoList[i]))
            	            {
            	                break;
            	            }
                        }
            	        // j reaches Count only when the inner loop found no match.
            	        if(j == getKRacerClient().connectedPlayer.Count)
                	        getKRacerClient().connectedPlayer.Add(userinfoList[i]);
            	    }
            	}
	
        	    GameObject initalUIWindow = GameObject.Find("UI Root (2D)/UICamera");
        	    if(initalUIWindow != null)
        	    {
            		initalUIWindow.SendMessage("RefreshUserList", getKRacerClient().connectedPlayer,
            		SendMessageOptions.DontRequireReceiver);
        	    }
            }
        }
        
        else if(msgStr == "wifi_transferCoin")
        {
           SMDebug.Log("rpc_receiveMsg():" + msgStr + "," + val1 + ","+ val2+ ","+ ((runInServer == false)?"false" : "true"));
           
           // val1 is the winner's spawn index and val2 the loser's; both are checked before
           // m_CarObject is indexed.
           int winnerIdx = UnityBuiltins.parseInt(val1);
           int loserIdx = UnityBuiltins.parseInt(val2);
           if(!isCarIndexInRange(winnerIdx) || !isCarIndexInRange(loserIdx))
           {
               SMDebug.LogWarning("wifi_transferCoin: invalid car index : " + val1 + "," + val2);
               return;
           }
           GameObject winnerCarGO = m_CarObject[winnerIdx];
           GameObject loserCarGO = m_CarObject[loserIdx];
           
           CarGameLogic winnerLogic = (winnerCarGO.GetComponent(typeof(CarGameLogic)) as CarGameLogic);
           
           // The coin move is done by the winner's CarGameLogic, which is passed the loser's car.
           winnerLogic.transferCoin(loserCarGO);
        }
        //===============================================================
        else if(msgStr == "wifi_destroyShield")//(own car)
		{
			// The car index comes from val2 here, not from val1 as in the other car messages.
			int shieldCarIdx = UnityBuiltins.parseInt(val2);
			if(!isCarIndexInRange(shieldCarIdx))
			{
				SMDebug.LogWarning("wifi_destroyShield: invalid car index : " + val2);
				return;
			}
			GameObject carGo = m_CarObject[shieldCarIdx];
			
			// Hides every FrontEffectRenderer under the car, then stamps lastDecreaseTime with the
			// current time.
			Component[] effectRenderers = carGo.GetComponentsInChildren(typeof(FrontEffectRenderer));
			for (int i=0; i < effectRenderers.Length; i++)
				((FrontEffectRenderer)effectRenderers[i]).isRendered = false;

            CarGameLogic carLogic;
			carLogic = (carGo.GetComponent(typeof(CarGameLogic)) as CarGameLogic);
			if(null != carLogic)
				carLogic.lastDecreaseTime = Time.time;	
		}
		else if(msgStr == "wifi_colCar")
		{
			// val1 is the spawn index of the car that collided.
			int colCarIdx = UnityBuiltins.parseInt(val1);
			if(!isCarIndexInRange(colCarIdx))
			{
				SMDebug.LogWarning("wifi_colCar: invalid car index : " + val1);
				return;
			}
			GameObject carGo = m_CarObject[colCarIdx];
			
			CarGameLogic carLogic;
			carLogic = (carGo.GetComponent(typeof(CarGameLogic)) as CarGameLogic);
			carLogic.colCar(carGo);
		}
		else if(msgStr == "wifi_increaseCoin")//All
		{
            SMDebug.Log("rpc_receiveMsg():" + msgStr + "," + val1 + ","+ val2+ ","+ ((runInServer == false)?"false" : "true"));
                
            // val1 is the car's spawn index and val2 the number of coins to add.
            int coinCarIdx = UnityBuiltins.parseInt(val1);
            if(!isCarIndexInRange(coinCarIdx))
            {
                SMDebug.LogWarning("wifi_increaseCoin: invalid car index : " + val1);
                return;
            }
            GameObject carGo = m_CarObject[ coinCarIdx ];
            CarGameLogic carLogic;
            carLogic = ((carGo.GetComponent(typeof(CarGameLogic)) as CarGameLogic));
            
            // All answer boxes are cleared before the coins are added.
            GameObject answerBoxRoot = GameObject.Find("/AnswerBoxRoot");//Make clear answers,receiver is always owner
			if(null != answerBoxRoot)
				answerBoxRoot.SendMessage("destroyAllAnswerBox", SendMessageOptions.DontRequireReceiver);
			else SMDebug.LogWarning("Cannot find AnswerBosRoot!");
            
			carLogic.doIncreaseCoin(UnityBuiltins.parseInt(val2));
			
			// Clears the question for this car if its CarGameLogic is linked to a game main.
			if(null != carLogic.wsmartGameMain)
				carLogic.wsmartGameMain.clearMunje(carGo);

		}
        else if(msgStr == "wifi_showMunje")
        {
            // Asks /Main to build the question; no argument is sent.
            GameObject gameMain = GameObject.Find("/Main");
            gameMain.SendMessage("MakeMunje");
        }
		else if(msgStr == "wifi_WSpeedForceShowResult")
		{
			// Sent to /Main with true.
			GameObject gameMain = GameObject.Find ("/Main");
			gameMain.SendMessage ("ForceShowResult", true);
		}
        //=========for osv=========
        else if (msgStr == "wifiOsv_resetGameTimer")   //for Observer
        {
            SharedData sharedData = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));

            // Only observer clients reset their timer; everyone else ignores this message.
            if (RuntimeServices.ToBool(sharedData.getData("ObserverMode")))
            {
                WSmartGameMain gameMainScript =
                    (WSmartGameMain)GameObject.Find("/Main").GetComponent(typeof(WSmartGameMain));

                // val2 is the new timer value as text, parsed as a float.
                gameMainScript.ResetGameTimer(UnityBuiltins.parseFloat(val2));
            }
        }
        //=========end of osv=========
        
        //=========for Munje Online=========
        else if(msgStr == "wifi_addGameClearPlayer")
        {
            // Hands val1, the cleared player's record, to /Main through rpc_addGameClearPlayer.
            rpc_addGameClearPlayer(val1);
        }
        else if(msgStr == "wifi_requestReady")
        {
            // Asks the lobby UI to act as if its ready button had been clicked.
            GameObject multiMainGO = GameObject.Find ("UI Root (2D)/UICamera");
            if(multiMainGO)
            {
                multiMainGO.SendMessage("OnReadyBtnClick", SendMessageOptions.DontRequireReceiver);
            }
            else
                SMDebug.LogWarning("Error: Can't send msg to MultiRoomOnline.unity/UI Root (2D)/UICamera/OnReadyBtnClick()");
        }
        else if(msgStr == "wifi_addPlayer")
        {
            // val1 is a full ':'-separated player record.
            rpc_addPlayer(val1);
        }
        else if(msgStr == "wifi_removePlayer")
        {
            // val1 is the GUID to remove.
            rpc_removePlayer(val1);
        }
        else if(msgStr == "wifi_disconnectedPlayer")
        {
            // val1 is the player name sent from OnApplicationPause.
            rpc_disconnectedPlayer(val1);
        }
        else if(msgStr == "wifi_broadSyncStageInfo")
        {
            // Only the client's copy is updated; m_StageInfo keeps its previous value.
            getKRacerClient().stageInfo = val1;
        }
        
        else if(msgStr == "wifi_prepareMunjeBox")
        {
            // val1 is the box level chosen by the host.
            GameObject gameMain = GameObject.Find("/Main");
            var gameMainScript = (WSmartGameMain)gameMain.GetComponent(typeof(WSmartGameMain));
            gameMainScript.prepareMunjeBox(UnityBuiltins.parseInt(val1));
        }
        else
            SMDebug.LogWarning("Error: rpc_receiveMsg:Not defined Msg:" + msgStr + "," + val1 + "," + val2 );
        //============================
	}

	//PREGAME FUNCTION
	public virtual void rpc_addPlayer(string val1)
	{
        // Appends the record without a duplicate check, then refreshes the lobby list.
        SMDebug.Log("rpc_addPlayer : " + val1);
        getKRacerClient().connectedPlayer.Add(val1);
        GameObject initalUIWindow = GameObject.Find ("UI Root (2D)/UICamera");
        if(initalUIWindow != null)
        {
        	initalUIWindow.SendMessage("RefreshUserList", getKRacerClient().connectedPlayer,
                SendMessageOptions.DontRequireReceiver);
        }
	}

	//PREGAME FUNCTION
	public virtual void rpc_removePlayer(string val1)
	{
        // Removes the first entry whose field 2 equals the GUID; the break stops the loop before
        // the list shift could skip an entry.
        for(int idx = 0; idx < getKRacerClient().connectedPlayer.Count; idx++)
        {
            string[] data = (getKRacerClient().connectedPlayer[idx] as string).Split(":"[0]);
            if(data[2] == val1)
            {
                getKRacerClient().connectedPlayer.RemoveAt(idx);
                break;
            }
        }
        // The UI is refreshed even when no entry matched.
        GameObject initalUIWindow = GameObject.Find ("UI Root (2D)/UICamera");
        if(initalUIWindow != null)
        {
        	initalUIWindow.SendMessage("RefreshUserList", getKRacerClient().connectedPlayer,
                SendMessageOptions.DontRequireReceiver);
        }
	}
    
    //ONLINE
    public virtual void rpc_addGameClearPlayer(string val1)
    {
        // Passes the record to /Main's addGameClearPlayer; nothing happens if /Main is missing.
        GameObject gameMain = GameObject.Find("/Main");
        if(gameMain != null)
            gameMain.SendMessage("addGameClearPlayer", val1, SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// Passes the player name to /Main's disconnectedPlayer handler, if /Main exists.
    /// </summary>
    public virtual void rpc_disconnectedPlayer(string val1)
    {
        GameObject gameMain = GameObject.Find("/Main");
        if(gameMain != null)
            gameMain.SendMessage("disconnectedPlayer", val1, SendMessageOptions.DontRequireReceiver);
    }

	//PREGAME FUNCTION
	public virtual void rpc_wifi_synctime(string val1)
	{
		// Expects exactly "time:spawnIndex", as sent when wifi_startGame is handled.
		string[] syncData = val1.Split(":"[0]);
		if(syncData.Length != 2)
		{
			SMDebug.Log("rpc_wifi_synctime need 2 arguments : " + val1);
			return;
		}
	
		float returnTime = UnityBuiltins.parseFloat(syncData[0]);
		int carIdx = UnityBuiltins.parseInt(syncData[1]);
		if(!isCarIndexInRange(carIdx))
		{
			SMDebug.Log("rpc_wifi_synctime invalid car index : " + val1);
			return;
		}
		
		// Marks the car so Update starts interpolating it.
		m_IsActiveState[carIdx] = 1;

		// The offset also includes the message's transit time. For example, with a local time of
		// 30.0 and a sender time of 12.5, the offset is 17.5, so a later snapshot stamped 13.0 is
		// stored as 30.5.
		m_SyncTimeDelta[carIdx] = (Time.time - returnTime); //resolve timer synchronization problems
	}


	/// <summary>
	/// Checks the index against every parallel array; as built here, all have four entries, so the
	/// valid range is 0 to 3.
	/// </summary>
	private bool isCarIndexInRange(int carIdx)
	{
		return carIdx >= 0 && carIdx < m_CarObject.Length &&
			carIdx < m_IsActiveState.Length && carIdx < m_SyncTimeDelta.Length &&
			carIdx < m_TimestampCount.Length && carIdx < m_Player_BufferedState.length;
	}

	//PREGAME FUNCTION
	public virtual void PushData( 
		int carIndex, float timestamp,
		Vector3 pos, Vector3 velocity,
		Quaternion rot, Vector3 angularVelocity)
	{
		// carIndex is not range-checked here; rpc_wifi_synccar validates it before calling.
		State[] Player_BufferedState = m_Player_BufferedState[carIndex] as State[];
		
		// Shifts every snapshot one slot older and drops the oldest to free slot 0.
		for( int i=Player_BufferedState.Length - 1; i >= 1;i-- )
		{
			Player_BufferedState[i] = Player_BufferedState[i - 1];
		}
		
		// The snapshot's time is moved onto the local clock with the offset from wifi_synctime.
		State state = new State();
        //resolve timer synchronization problems (player1 = client1 = client2 = client3...)
		state.timestamp = timestamp + m_SyncTimeDelta[carIndex];
		state.pos = pos;
		state.velocity = velocity;
		state.rot = rot;
		state.angularVelocity = angularVelocity;
		
		Player_BufferedState[0] = state;
		
		// Capped at the buffer length, so after 20 pushes the count stays at 20.
		m_TimestampCount[carIndex] = Mathf.Min(m_TimestampCount[carIndex] + 1, Player_BufferedState.Length);
		
		// Moves a snapshot that arrived out of order down past newer ones. For example, timestamps
		// [10, 9, 8] plus a new 9.5 become [9.5, 10, 9, 8] after the shift and then [10, 9.5, 9,
		// 8]. When the count is 2 or less the loop does not run.
		for( int i = 1;i < m_TimestampCount[carIndex] - 1;i++)
		{
            // If the new state is older than slot i, slot i moves up; otherwise the state settles
            // just above it.
            if (state.timestamp < Player_BufferedState[i].timestamp)
			{
				Player_BufferedState[i-1] = Player_BufferedState[i];
			}
			else
			{
				Player_BufferedState[i-1] = state;
				break;
			}
		}
	}

	public virtual void Update()
	{
		// Only the four car slots are visited, and only cars marked active by wifi_synctime are
		// moved.
		for(int carIndex = 0; carIndex < 4; carIndex++)
		{
			if( m_IsActiveState[carIndex] > 0 ) 
			{
				UpdateCar( carIndex );
			}
		}
	}
	
	/// <summary>
	/// Interpolates a remote car to the time 0.1 seconds before now. If even the newest snapshot is
	/// not later than that time, the car is left to its own physics.
	/// </summary>
	public virtual void UpdateCar (int carIndex)
	{
		GameObject carGameObject = m_CarObject[carIndex];
		if(carGameObject!=null)
		{
			// Slot 0 must be filled, because its timestamp is read before any other check.
			State[] Player_BufferedState = m_Player_BufferedState[carIndex] as State[];
			
			// This is the target playback time of the rigid body
			float interpolationTime = Time.time  - 0.1f;
			
			// Use interpolation if the target playback time is present in the buffer
			if( Player_BufferedState[0].timestamp > interpolationTime )
			{
				// Finds the newest slot at or before the target time, or the oldest filled slot,
				// and pairs it with the next newer slot. For example, slots at 10.00 and 9.90 with
				// a target of 9.95 give t = 0.5.
				for (int i = 0; i < m_TimestampCount[carIndex];i++) 
				{
					// Find the state which matches the target state top time best.
					if (Player_BufferedState[i].timestamp <= interpolationTime || i == m_TimestampCount[carIndex] - 1)
					{
						// The state one slot newer than the best playback state
						State rhs = Player_BufferedState[Mathf.Max(i - 1, 0)];
						
						// The best playback state
						State lhs = Player_BufferedState[i];
						
						// Use the time between the two slots to determine if interpolation is necessary
						float length = rhs.timestamp - lhs.timestamp;
						// Slots less than 0.0001 seconds apart, or the same slot twice, leave t at
						// 0 so the older pose is used without dividing by a near-zero length.
						float t = 0;
						if( length > (0.0001f))
						{
							// If the oldest slot is still newer than the target, t comes out
							// negative; Vector3.Lerp and Quaternion.Slerp clamp it to 0.
							t = (interpolationTime - lhs.timestamp)/length;
						}
						// if t=0 => lhs is used directly
						carGameObject.transform.position = Vector3.Lerp(
							lhs.pos,
							rhs.pos,
							t);
						carGameObject.transform.rotation = Quaternion.Slerp(
							lhs.rot, 
							rhs.rot, 
							t);
						// The rigidbody is set to the interpolated pose so the next physics step
						// starts from it.
						carGameObject.rigidbody.position = carGameObject.transform.position;
						carGameObject.rigidbody.rotation = carGameObject.transform.rotation;
						
						// Velocities are blended with the same t so the car keeps moving in line
						// with the snapshots between updates.
						carGameObject.rigidbody.velocity = Vector3.Lerp(
							lhs.velocity, 
							rhs.velocity, 
							t);
						
						carGameObject.rigidbody.angularVelocity = Vector3.Lerp(
							lhs.angularVelocity, 
							rhs.angularVelocity, 
							t);
						
						// Interpolation is done
						return;
					}
				}
			}
		
		}

	}

	//PREGAME FUNCTION
	// application level rpc. we are also passing the game level timer value of the
	// network player to register it with the local game
	public virtual void rpc_wifi_synccar(string val1, string val2)
	{
		// val1 must be "time:spawnIndex:steer:motor:brake:handbrake:gear", exactly seven fields.
		string[] carData = val1.Split(":"[0]);
		if(carData.Length != 7)
		{
			SMDebug.Log("rpc_wifi_synccar need more argument : " + val1);
			return;
		}
		// syncTime is the sender's clock time, which PushData shifts by the stored offset.
		float syncTime = UnityBuiltins.parseFloat(carData[0]);
		string carIdx = carData[1];
		float syncSteerInput = UnityBuiltins.parseFloat(carData[2]);
		float syncMotorInput = UnityBuiltins.parseFloat(carData[3]);
		float syncBrakeInput = UnityBuiltins.parseFloat(carData[4]);
		float syncHandBrakeInput = UnityBuiltins.parseFloat(carData[5]);
		int syncGearInput = UnityBuiltins.parseInt(carData[6]);
		// The index is parsed from text and checked before m_CarObject is indexed.
		int carIndex = UnityBuiltins.parseInt(carIdx);
		if(!isCarIndexInRange(carIndex))
		{
			SMDebug.Log("rpc_wifi_synccar invalid car index : " + val1);
			return;
		}
		GameObject aNetworkPlayerCar = m_CarObject[carIndex];
	
		// A car missing from the cache is skipped without a log entry.
		if(aNetworkPlayerCar)
		{
			// The driving inputs are applied before val2 is checked, so a malformed val2 still
			// updates the controls.
			CarControl control = (aNetworkPlayerCar.GetComponent(typeof(CarControl)) as CarControl);
			control.steerInput = syncSteerInput;
			control.motorInput = syncMotorInput;
			control.brakeInput = syncBrakeInput;
			control.handbrakeInput = syncHandBrakeInput;
			control.gearInput = syncGearInput;
	
			// val2 must hold 13 comma-separated numbers: position x, y, z, rotation x, y, z, w,
			// velocity x, y, z and angular velocity x, y, z.
			string[]	vals = val2.Split(","[0]);
			if(vals.Length != 13)
			{
				SMDebug.LogWarning("rpc_wifi_synccar: position val2 is invalid: " + val2);
				return;
			}
			else
			{
				Vector3 pos = new Vector3(UnityBuiltins.parseFloat(vals[0]), UnityBuiltins.parseFloat(vals[1]), UnityBuiltins.parseFloat(vals[2]));
				// The Quaternion constructor takes x, y, z, w in that order, matching fields 3 to
				// 6.
				Quaternion rot = new Quaternion(UnityBuiltins.parseFloat(vals[3]), UnityBuiltins.parseFloat(vals[4]), UnityBuiltins.parseFloat(vals[5]), UnityBuiltins.parseFloat(vals[6]));
				
				Vector3 velocity = new Vector3(UnityBuiltins.parseFloat(vals[7]), UnityBuiltins.parseFloat(vals[8]), UnityBuiltins.parseFloat(vals[9]));
				Vector3 angularVelocity = new Vector3(UnityBuiltins.parseFloat(vals[10]), UnityBuiltins.parseFloat(vals[11]), UnityBuiltins.parseFloat(vals[12]));
				
				// Note the argument order: velocity comes before rotation.
				PushData(carIndex, syncTime, pos, velocity, rot, angularVelocity);
			}
		}
		


	}

	//PREGAME FUNCTION
	public virtual void OnDisconnectionNotification()
    {
        // Records the disconnect in SharedData, turns off the wheel colliders of a "TempCar" if
        // one exists, then returns to the "MultiPlayMain" scene.
        SMDebug.Log("OnDisconnectionNotification!!");
        SharedData shd = ((SharedData) 
            GameObject.Find("/SharedData").GetComponent(typeof(SharedData)));
        shd.setData("DisconnectedFromServer", true);
        
        GameObject tempCar = GameObject.Find("TempCar");
        if( tempCar ) {
            // Only the first child of TempCar has its wheel colliders turned off.
            if (tempCar.transform.GetChild(0) != null) {
                SMUtil.SetActiveCarWheelCollider(tempCar.transform.GetChild(0).gameObject, false);
            }
        }
        
        Application.LoadLevel("MultiPlayMain");
    }

	//PREGAME FUNCTION
	public virtual void rpc_agent(string arg)
	{
		// Splits at the first '/' only, so '/' characters inside the arguments are kept.
		string[] agentArgs;
		agentArgs = arg.Split(new char[] {'/'}, 2);
		
		string[] args = null;
		// Without a '/', args stays null and all four argument slots are padded with empty
		// strings.
		if(agentArgs.Length > 1)
			args = agentArgs[1].Split("#"[0]);
		
		System.Collections.ArrayList realArgs = new System.Collections.ArrayList();
		realArgs.Add(agentArgs[0]);
		// Always yields exactly five entries, the name plus four arguments; extra '#' fields are
		// ignored. For example, "rpc_receiveMsg/wifi_setData#selectedLevel#3#true" gives
		// [rpc_receiveMsg, wifi_setData, selectedLevel, 3, true].
		for(int i = 0; realArgs.Count < 5; i++)
		{
			if(null != args && i < args.Length)
				realArgs.Add(args[i]);
			else
				realArgs.Add(string.Empty);
		}

		// Names other than these three are dropped without a log entry.
		if(realArgs[0].Equals("rpc_receiverOnlyMsg"))
		{
			rpc_receiverOnlyMsg((string)(realArgs[1]), (string)(realArgs[2]), (string)(realArgs[3]));
		}
		else if(realArgs[0].Equals("rpc_serverOnlyMsg"))
		{
			rpc_serverOnlyMsg((string)(realArgs[1]), (string)(realArgs[2]), (string)(realArgs[3]));
		}
		else if(realArgs[0].Equals("rpc_receiveMsg"))
		{
			// Only the exact text "true" turns on runInServer; an empty or missing flag counts as
			// false.
			rpc_receiveMsg((string)(realArgs[1]), 
				(string)(realArgs[2]), 
				(string)(realArgs[3]),
				(realArgs[4].Equals("true"))?true :  false);
		}

	}

	/// <summary>
	/// This and the following connection and room callbacks forward the event, without arguments,
	/// to the lobby UI camera object under a name ending in "FromOnline", and do nothing if that
	/// object is absent.
	/// </summary>
	public virtual void OnCreateRoom()
	{
		  GameObject multiMainGO = GameObject.Find ("/UI Root (2D)/UICamera");
		  if(multiMainGO)
		  {
			  multiMainGO.SendMessage("OnCreateRoomFromOnline", SendMessageOptions.DontRequireReceiver);
		  }
	}

	public virtual void OnConnectOK()
	{
		  GameObject multiMainGO = GameObject.Find ("/UI Root (2D)/UICamera");
		  if(multiMainGO)
		  {
			  multiMainGO.SendMessage("OnConnectOKFromOnline", SendMessageOptions.DontRequireReceiver);
		  }
	}
	
	public virtual void OnConnectFailed()
	{
		  GameObject multiMainGO = GameObject.Find ("/UI Root (2D)/UICamera");
		  if(multiMainGO)
		  {
			  multiMainGO.SendMessage("OnConnectFailedFromOnline", SendMessageOptions.DontRequireReceiver);
		  }
	}

    public virtual void OnLoungeConnectOK()
	{
		  GameObject multiMainGO = GameObject.Find ("/UI Root (2D)/UICamera");
		  if(multiMainGO)
		  {
			  multiMainGO.SendMessage("OnLoungeConnectOKFromOnline", SendMessageOptions.DontRequireReceiver);
		  }
	}
	
    public virtual void OnLogPingCheckFailed()
	{
		  GameObject multiMainGO = GameObject.Find ("/UI Root (2D)/UICamera");
		  if(multiMainGO)
		  {
			  multiMainGO.SendMessage("OnLogPingCheckFailedFromOnline", SendMessageOptions.DontRequireReceiver);
		  }
	}
	
	public virtual void OnJoinRoom()
	{
		  GameObject multiMainGO = GameObject.Find ("/UI Root (2D)/UICamera");
		  if(multiMainGO)
		  {
			  multiMainGO.SendMessage("OnJoinRoomFromOnline", SendMessageOptions.DontRequireReceiver);
		  }
	}
	
	public virtual void OnJoinRoomFailed()
	{
		  GameObject multiMainGO = GameObject.Find ("/UI Root (2D)/UICamera");
		  if(multiMainGO)
		  {
			  multiMainGO.SendMessage("OnJoinRoomFailedFromOnline", SendMessageOptions.DontRequireReceiver);
		  }
	}

	
	public virtual void OnJoinedPlayer () {
		  GameObject multiMainGO = GameObject.Find ("/UI Root (2D)/UICamera");
		  if(multiMainGO)
		  {
				multiMainGO.SendMessage("OnJoinedPlayerFromOnline", SendMessageOptions.DontRequireReceiver);
		  }
	}

	/// <summary>
	/// The moderator change goes to the first of the UI camera, /Main or /Main Camera that exists,
	/// and only to that one.
	/// </summary>
	public virtual void OnChangeModerator () {
		  GameObject multiMainGO = GameObject.Find ("/UI Root (2D)/UICamera");
		  if(multiMainGO)
		  {
			multiMainGO.SendMessage("OnChangeModerator", SendMessageOptions.DontRequireReceiver);
		  }
		  else
		  {
			  // Used only when the lobby UI is not in the scene.
			  multiMainGO = GameObject.Find ("/Main");
			  if(multiMainGO)
			  {
					multiMainGO.SendMessage("OnChangeModerator", SendMessageOptions.DontRequireReceiver);
			  }
			  else
			  {
				  // Last fallback when neither the UI camera nor /Main exists.
				  multiMainGO = GameObject.Find ("/Main Camera");
				  if(multiMainGO)
				  {
						multiMainGO.SendMessage("OnChangeModerator", SendMessageOptions.DontRequireReceiver);
				  }
			  }
		  }
	}


	/// <summary>
	/// Entry point for broadcasts received from the client.
	/// </summary>
	public virtual void OnReceiveBroadcastMsg(string msg)
	{
		string[] splitMsgs;
		
		// Only the text before the first '/' decides the route.
		splitMsgs = msg.Split("/"[0]);
		string rpcstr = splitMsgs[0];
		// Lobby messages whose first segment is one of these names go to the UI unchanged. For
		// example, "wifi_gameReady/..." goes to the UI, while "rpc_receiveMsg/wifi_gameReady#..."
		// goes to rpc_agent.
		if(	rpcstr == "wifi_changeStage" ||
			rpcstr == "wifi_addClientPlayer" ||
			rpcstr == "wifi_removeClientPlayer" ||
			rpcstr == "wifi_syncPlayerList" ||
			rpcstr == "wifi_broadSyncPlayerList" || 
			rpcstr == "wifi_gameReady")
		{
			  GameObject multiMainGO = GameObject.Find ("/UI Root (2D)/UICamera");
			  if(multiMainGO)
			  {
					multiMainGO.SendMessage("OnReceiveBroadcastMsgFromOnline", msg,
                SendMessageOptions.DontRequireReceiver);
			  }
			else
				SMDebug.LogWarning("OnReceiveBroadcastMsg multiMainGO not found");
		}
		else
		{
			// Messages built by this class start with an rpc_ name, so they take this path.
			rpc_agent(msg);
		}
	}
	
	//PREGAME FUNCTION
	public virtual void Main()
	{
	}
}
