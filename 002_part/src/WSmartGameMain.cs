using UnityEngine;
using System.Collections;

/// <summary>
/// Main of the networked quiz race (Wi-Fi or online room), on "/Main". The cars come from the
/// network under CarRoot; the race starts on every peer when the host's server says
/// CalldGameStartCounter. The host chooses the quiz level and each question (wifi_makeMunje), so
/// every peer shows the same question and boxes; only the host judges correct answers and its
/// coins reach everyone (CarGameLogic, NetworkLevelLoad(_Online)).
/// </summary>
public class WSmartGameMain : SmartGameMain
{
	public KRacerClient m_KRacerClient;

	private int m_MunjeNum = 0;
	private ArrayList m_MunjeBox = new ArrayList();		// the prepared level's questions, a list a category
	private float m_GameTimer = 0;
	private bool m_NetStarted = false;

	public override void Awake()
	{
		DropLoadedCars();
		base.Awake();
		m_KRacerClient = FindKRacerClient();
	}

	// The countdown waits for the server (CalldGameStartCounter).
	public override void Start()
	{
	}

	public override void Update()
	{
		if(!m_NetStarted)
			return;
		base.Update();
		if(m_IsStartInput && !gameOver)
			m_GameTimer += Time.deltaTime;
	}

	public virtual void CalldGameStartCounter()
	{
		m_NetStarted = true;
		if(SetupNetCars(this))
			base.Start();
	}

	public override void SetupCar(GameObject car)
	{
		base.SetupCar(car);
		CarGameLogic carLogic = (CarGameLogic)car.transform.FindChild("Car").GetComponent(typeof(CarGameLogic));
		carLogic.m_GameMode = 2;
		carLogic.wsmartGameMain = this;
	}

	public override bool SendInput(CarControl Car, bool reverseRequiresStop, bool brakeRelease)
	{
		brakeRelease = base.SendInput(Car, reverseRequiresStop, brakeRelease);
		NetSyncCar(m_KRacerClient, myCarLogic, Car);
		return brakeRelease;
	}

	// ---- the network steps of both network race mains (WSpeedGameMain uses them too) ----
	public static KRacerClient FindKRacerClient()
	{
		GameObject online = GameObject.Find("/NetConnection/OnlineNetwork");
		return online != null ? (KRacerClient)online.GetComponent(typeof(KRacerClient)) : null;
	}

	public static void NetSendToServer(KRacerClient client, string msg, string val1, string val2)
	{
		if(client != null)
			((NetworkLevelLoad_Online)client.GetComponent(typeof(NetworkLevelLoad_Online))).wifi_sendMsgToServer(msg, val1, val2);
		else
			((NetworkLevelLoad)GameObject.Find("/NetConnection/WifiNetwork").GetComponent(typeof(NetworkLevelLoad))).wifi_sendMsgToServer(msg, val1, val2);
	}

	/// <summary>
	/// Each physics step the player's inputs reach the other peers (Wi-Fi: rpc_wifi_synccar
	/// "idx:steer:motor:brake:handbrake:gear"); online also the time and where the car is
	/// (wifi_synccar "time:idx:inputs", "position,rotation,velocity,angularVelocity").
	/// </summary>
	public static void NetSyncCar(KRacerClient client, CarGameLogic carLogic, CarControl car)
	{
		string inputs = carLogic.getSpawnIdx() + ":" + car.steerInput + ":" + car.motorInput + ":" + car.brakeInput + ":" + car.handbrakeInput + ":" + car.gearInput;
		if(client == null) {
			GameObject.Find("/NetConnection/WifiNetwork").networkView.RPC("rpc_wifi_synccar", RPCMode.Others, inputs);
			return;
		}
		Vector3 p = car.transform.position, v = car.rigidbody.velocity, a = car.rigidbody.angularVelocity;
		Quaternion r = car.transform.rotation;
		string state = p.x + "," + p.y + "," + p.z + "," + r.x + "," + r.y + "," + r.z + "," + r.w + "," + v.x + "," + v.y + "," + v.z + "," + a.x + "," + a.y + "," + a.z;
		((NetworkLevelLoad_Online)client.GetComponent(typeof(NetworkLevelLoad_Online))).wifi_broadcastMsg("wifi_synccar", Time.time + ":" + inputs, state, true);
	}

	/// <summary>
	/// In a network race the cars come from the network only: the car the loading scene left under
	/// "LoadedCar" goes before the race makes its cars.
	/// </summary>
	public static void DropLoadedCars()
	{
		Transform loaded = GameObject.Find("LoadedCar").transform;
		while(loaded.childCount > 0)
			DestroyImmediate(loaded.GetChild(0).gameObject);
	}

	/// <summary>
	/// The cars the network spawned under CarRoot join the race. False for an observer, who has no
	/// car of its own and watches without the countdown.
	/// </summary>
	public static bool SetupNetCars(BaseGameMain main)
	{
		foreach(Transform car in main.CarRoot.transform)
			if(!main.Cars.Contains(car.FindChild("Car").gameObject))
				main.SetupCar(car.gameObject);
		return !Boo.Lang.Runtime.RuntimeServices.ToBool(main.sharedData.getData("ObserverMode"));
	}

	// A player's car: its root under CarRoot carries the player's nickname.
	public static CarGameLogic NetCar(BaseGameMain main, string nick)
	{
		Transform car = main.CarRoot.transform.FindChild(nick);
		return car != null ? (CarGameLogic)car.FindChild("Car").GetComponent(typeof(CarGameLogic)) : null;
	}

	// ---- questions ----
	/// <summary>
	/// The lowest level among the players this device knows (netPlayerIDs in its database), or the
	/// player's own level.
	/// </summary>
	public virtual int getLowestLevel()
	{
		kRacingDB db = (kRacingDB)sharedData.GetComponent(typeof(kRacingDB));
		string ids = (sharedData.getData("netPlayerIDs") as string) + ":" + (sharedData.getData("Name") as string);
		int lowest = int.MaxValue;
		foreach(string id in ids.Split(':')) {
			ArrayList rows = id.Length > 0 ? db.GetUserInfo(id) : new ArrayList();
			if(rows.Count > 0)
				lowest = Mathf.Min(lowest, System.Convert.ToInt32(((Hashtable)rows[0])["level"]));
		}
		return lowest == int.MaxValue ? 1 : lowest;
	}

	/// <summary>
	/// The questions start over with those of the level the host chose (question_tbl's level), a
	/// list a category in the table's order, the same on every peer.
	/// </summary>
	public virtual void prepareMunjeBox(int level)
	{
		m_MunjeNum = 0;
		m_MunjeBox = new ArrayList();
		Hashtable categories = new Hashtable();
		kRacingDB db = (kRacingDB)sharedData.GetComponent(typeof(kRacingDB));
		foreach(Hashtable munje in db.readQuestionTable(string.Empty)) {
			if((int)munje["level"] != level)
				continue;
			ArrayList category = (ArrayList)categories[munje["category"]];
			if(category == null) {
				category = new ArrayList();
				categories[munje["category"]] = category;
				m_MunjeBox.Add(category);
			}
			category.Add(munje);
		}
	}

	/// <summary>
	/// The host asks its server for the next question order: how many categories the prepared level
	/// has and how many questions each holds.
	/// </summary>
	public virtual void requestMunjeToServer()
	{
		string counts = string.Empty;
		foreach(ArrayList category in m_MunjeBox)
			counts += (counts.Length > 0 ? "," : string.Empty) + category.Count;
		NetSendToServer(m_KRacerClient, "wifi_makeMunje", m_MunjeBox.Count.ToString(), counts);
	}

	public virtual int getCategoryMunje(int categoryCount)
	{
		return Random.Range(0, categoryCount);
	}

	/// <summary>
	/// Every peer shows the same question and boxes: the boxes' draw is seeded by the host's
	/// munjeInfo and the question's number.
	/// </summary>
	public override void MakeMunje()
	{
		string munjeInfo = (sharedData.getData("munjeInfo") as string) + ":" + m_MunjeNum;
		int seed = 17;
		foreach(char c in munjeInfo)
			seed = seed * 31 + c;
		Random.seed = seed;
		base.MakeMunje();
		m_MunjeNum++;
	}

	/// <summary>
	/// munjeInfo "category:index:ids" orders the questions of the prepared level's index-th category
	/// (the count the ids were made from); the question's number picks one of them.
	/// </summary>
	public override Hashtable DrawMunje()
	{
		string[] info = (sharedData.getData("munjeInfo") as string).Split(':');
		string[] ids = info[2].Split(',');
		return ((ArrayList)m_MunjeBox[int.Parse(info[1])])[int.Parse(ids[m_MunjeNum % ids.Length])] as Hashtable;
	}

	/// <summary>
	/// A car took the coin: the host makes the next question and shows it on every peer.
	/// </summary>
	public override void clearMunje(GameObject car)
	{
		m_RankingBoard.CurrectAnswer(car);
		m_QuestionLabel.text = string.Empty;
		if(m_KRacerClient != null ? m_KRacerClient.isHost : Network.isServer)
			SMUtil.Callback(gameObject, m_NextMunjeDelay, "NextMunje");
	}

	public virtual void NextMunje()
	{
		if(gameOver)
			return;
		sharedData.removeData("munjeInfo");
		requestMunjeToServer();
		StartCoroutine(ShowMunje());
	}

	/// <summary>
	/// The question shows on every peer once the host's server has made its munjeInfo, whose
	/// broadcast so goes out before wifi_showMunje.
	/// </summary>
	public virtual IEnumerator ShowMunje()
	{
		while(sharedData.getData("munjeInfo") == null)
			yield return null;
		if(m_KRacerClient != null)
			((NetworkLevelLoad_Online)m_KRacerClient.GetComponent(typeof(NetworkLevelLoad_Online))).wifi_broadcastMsg("wifi_showMunje", string.Empty, string.Empty, true);
		else
			((NetworkLevelLoad)GameObject.Find("/NetConnection/WifiNetwork").GetComponent(typeof(NetworkLevelLoad))).wifi_broadcastMsg("wifi_showMunje", string.Empty, string.Empty, true);
	}

	public virtual float GetGameTimer()
	{
		return m_GameTimer;
	}

	public virtual void ResetGameTimer(float time)
	{
		m_GameTimer = time;
	}

	// ---- players ----
	public virtual void disconnectedPlayer(string nick)
	{
		CarGameLogic carLogic = NetCar(this, nick);
		if(carLogic != null)
			carLogic.m_Connected = false;
	}
}
