using UnityEngine;
using System.Collections;

/// <summary>
/// Main of the networked speed race (Wi-Fi or online room), on "/Main". The cars come from the
/// network under CarRoot and the race starts on every peer when the server says
/// CalldGameStartCounter. A player crossing the finish tells the host's server
/// (wifi_WSpeedGameClear "nick:time:guid:0"); the first finish starts the host's game-over count,
/// at whose end (or when all finished) the rest retire and every peer shows the result. Peers
/// that do not host take the ranking the host broadcasts (updateSpdRank).
/// </summary>
public class WSpeedGameMain : SpeedGameMain
{
	public KRacerClient m_KRacerClient;
	public float m_GameOverCountTime = 10;
	public bool m_NetStarted = false;
	public bool m_SentGameClear = false;
	public ArrayList m_ClearPlayers = new ArrayList();

	public override void Awake()
	{
		base.Awake();
		GameObject online = GameObject.Find("/NetConnection/OnlineNetwork");
		if(online != null)
			m_KRacerClient = (KRacerClient)online.GetComponent(typeof(KRacerClient));
	}

	// The countdown waits for the server (CalldGameStartCounter).
	public override void Start()
	{
	}

	public override void Update()
	{
		if(m_NetStarted)
			base.Update();
	}

	public virtual void CalldGameStartCounter()
	{
		foreach(Transform car in CarRoot.transform)
			if(!Cars.Contains(car.FindChild("Car").gameObject))
				SetupCar(car.gameObject);
		m_NetStarted = true;
		// An observer has no car of its own: it watches without the countdown.
		if(!Boo.Lang.Runtime.RuntimeServices.ToBool(sharedData.getData("ObserverMode")))
			base.Start();
	}

	public override void SetupCar(GameObject car)
	{
		base.SetupCar(car);
		CarGameLogic carLogic = (CarGameLogic)car.transform.FindChild("Car").GetComponent(typeof(CarGameLogic));
		carLogic.speedGameMain = null;
		carLogic.wspeedGameMain = this;
	}

	public virtual bool IsNetHost()
	{
		return m_KRacerClient != null ? m_KRacerClient.isHost : Network.isServer;
	}

	public virtual void NetSendToServer(string msg, string val1, string val2)
	{
		if(m_KRacerClient != null)
			((NetworkLevelLoad_Online)m_KRacerClient.GetComponent(typeof(NetworkLevelLoad_Online))).wifi_sendMsgToServer(msg, val1, val2);
		else
			((NetworkLevelLoad)GameObject.Find("/NetConnection/WifiNetwork").GetComponent(typeof(NetworkLevelLoad))).wifi_sendMsgToServer(msg, val1, val2);
	}

	public override void increaseLapCount(GameObject car)
	{
		base.increaseLapCount(car);
		CarGameLogic carLogic = (CarGameLogic)car.GetComponent(typeof(CarGameLogic));
		if(car == myCar && carLogic.m_GameClear && !m_SentGameClear) {
			m_SentGameClear = true;
			string guid = m_KRacerClient != null ? m_KRacerClient.GUID : Network.player.guid;
			NetSendToServer("wifi_WSpeedGameClear", carLogic.getUserInfo() + ":" + carLogic.totalLapTime + ":" + guid + ":0", string.Empty);
		}
	}

	/// <summary>
	/// "nick:time:guid:gameover" of a player who finished: that car is done on this peer too.
	/// </summary>
	public virtual void addGameClearPlayer(string val)
	{
		m_ClearPlayers.Add(val);
		Transform car = CarRoot.transform.FindChild(val.Split(':')[0]);
		if(car != null && car.FindChild("Car").gameObject != myCar)
			((CarGameLogic)car.FindChild("Car").GetComponent(typeof(CarGameLogic))).GameClear();
	}

	public virtual void startGameOverCount()
	{
		Invoke("GameOverCountEnd", m_GameOverCountTime);
	}

	public virtual void stopGameOverCount()
	{
		CancelInvoke("GameOverCountEnd");
	}

	public virtual void GameOverCountEnd()
	{
		NetSendToServer("wifi_WSpeedForceGameClear", string.Empty, string.Empty);
	}

	/// <summary>
	/// Cars still racing retire.
	/// </summary>
	public virtual void RetireCars()
	{
		foreach(GameObject car in Cars) {
			CarGameLogic carLogic = (CarGameLogic)car.GetComponent(typeof(CarGameLogic));
			if(!carLogic.m_GameClear)
				carLogic.Retire();
		}
	}

	public virtual void ForceShowResult(bool show)
	{
		if(gameOver || !show)
			return;
		RetireCars();
		gameClear();
		showResult(myCarLogic.m_SpeedGameRetire == false);
	}

	public virtual void addSpdRankUser(string nick)
	{
		SMDebug.Log("addSpdRankUser : " + nick);
	}

	/// <summary>
	/// The host's ranking "nick|lapTime:nick|lapTime...": each car takes its place.
	/// </summary>
	public virtual void updateSpdRank(string log)
	{
		if(IsNetHost())
			return;
		string[] entries = log.Split(':');
		for(int rank = 0; rank < entries.Length; rank++) {
			Transform car = CarRoot.transform.FindChild(entries[rank].Split('|')[0]);
			if(car != null)
				((CarGameLogic)car.FindChild("Car").GetComponent(typeof(CarGameLogic))).SetSpeedRank(rank);
		}
	}

	public virtual void disconnectedPlayer(string nick)
	{
		SMDebug.Log("disconnectedPlayer : " + nick);
		Transform car = CarRoot.transform.FindChild(nick);
		if(car != null) {
			CarGameLogic carLogic = (CarGameLogic)car.FindChild("Car").GetComponent(typeof(CarGameLogic));
			carLogic.m_Connected = false;
			carLogic.Retire();
		}
	}

	public virtual void OnChangeModerator()
	{
		SMDebug.Log("OnChangeModerator: this player hosts the race now");
	}
}
