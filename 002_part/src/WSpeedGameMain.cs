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
	private KRacerClient m_KRacerClient;

	private bool m_NetStarted = false;

	public override void Awake()
	{
		WSmartGameMain.DropLoadedCars();
		base.Awake();
		m_KRacerClient = WSmartGameMain.FindKRacerClient();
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
		m_NetStarted = true;
		if(WSmartGameMain.SetupNetCars(this))
			base.Start();
	}

	public override bool SendInput(CarControl Car, bool reverseRequiresStop, bool brakeRelease)
	{
		brakeRelease = base.SendInput(Car, reverseRequiresStop, brakeRelease);
		WSmartGameMain.NetSyncCar(m_KRacerClient, myCarLogic, Car);
		return brakeRelease;
	}

	public override void SetupCar(GameObject car)
	{
		base.SetupCar(car);
		CarGameLogic carLogic = (CarGameLogic)car.transform.FindChild("Car").GetComponent(typeof(CarGameLogic));
		carLogic.speedGameMain = null;
		carLogic.wspeedGameMain = this;
	}

	public override void increaseLapCount(GameObject car)
	{
		base.increaseLapCount(car);
		CarGameLogic carLogic = (CarGameLogic)car.GetComponent(typeof(CarGameLogic));
		if(car == myCar && carLogic.m_GameClear) {
			string guid = m_KRacerClient != null ? m_KRacerClient.GUID : Network.player.guid;
			WSmartGameMain.NetSendToServer(m_KRacerClient, "wifi_WSpeedGameClear", carLogic.getUserInfo() + ":" + carLogic.totalLapTime + ":" + guid + ":0", string.Empty);
		}
	}

	/// <summary>
	/// "nick:time:guid:gameover" of a player who finished: that car is done on this peer too.
	/// </summary>
	public virtual void addGameClearPlayer(string val)
	{
		CarGameLogic carLogic = WSmartGameMain.NetCar(this, val.Split(':')[0]);
		if(carLogic != null && carLogic.gameObject != myCar)
			carLogic.GameClear();
	}

	public virtual void startGameOverCount()
	{
		Invoke("GameOverCountEnd", 10);
	}

	public virtual void stopGameOverCount()
	{
		CancelInvoke("GameOverCountEnd");
	}

	public virtual void GameOverCountEnd()
	{
		WSmartGameMain.NetSendToServer(m_KRacerClient, "wifi_WSpeedForceGameClear", string.Empty, string.Empty);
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

	/// <summary>
	/// The host's ranking "nick|lapTime:nick|lapTime...": each car takes its place.
	/// </summary>
	public virtual void updateSpdRank(string log)
	{
		string[] entries = log.Split(':');
		for(int rank = 0; rank < entries.Length; rank++) {
			CarGameLogic carLogic = WSmartGameMain.NetCar(this, entries[rank].Split('|')[0]);
			if(carLogic != null)
				carLogic.SetSpeedRank(rank);
		}
	}

	public virtual void disconnectedPlayer(string nick)
	{
		CarGameLogic carLogic = WSmartGameMain.NetCar(this, nick);
		if(carLogic != null) {
			carLogic.m_Connected = false;
			carLogic.Retire();
		}
	}
}
