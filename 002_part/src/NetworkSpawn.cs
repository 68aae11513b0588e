using UnityEngine;

/// <summary>
/// The network race scene's spawner, on "/NetworkSpawn". NetworkLevelLoad(_Online) hands it the
/// spawn of the players' cars and the start of the game; each step is reported to the host's
/// server (wifi_doneLoadStage, wifi_doneLoadCar, wifi_doneCamStartView). A car starts on the
/// stage's start position of its spawn index (LoadedStage/Position, as the loading scene reads them).
/// </summary>
public class NetworkSpawn : MonoBehaviour
{
	public GameObject m_CarPrefab;		// a root with a "Car" child holding its NetworkView and NetworkCar
	private KRacerClient m_KRacerClient;	// online only
	private int carGroup = 10;

	public virtual void Awake()
	{
		m_KRacerClient = WSmartGameMain.FindKRacerClient();
	}

	public virtual void Start()
	{
		WSmartGameMain.NetSendToServer(m_KRacerClient, "wifi_doneLoadStage", string.Empty, string.Empty);
	}

	// Wi-Fi: "spawnIdx:userID" of this player's car; every peer gets the car.
	public virtual void OnNetworkSpawnCar(string val)
	{
		int spawnIdx = int.Parse(val.Split(':')[0]);
		Transform start = StartPosition(spawnIdx);
		GameObject car = (GameObject)Network.Instantiate(m_CarPrefab, start.position, Quaternion.Euler(0, start.rotation.eulerAngles.y, 0), carGroup);
		SharedData sharedData = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		car.transform.FindChild("Car").networkView.RPC("rpc_setSpawnCar", RPCMode.AllBuffered, spawnIdx, (string)sharedData.getData("NickName"));
		WSmartGameMain.NetSendToServer(m_KRacerClient, "wifi_doneLoadCar", string.Empty, string.Empty);
	}

	// Online: "spawnIdx:userID" of any player's car, made on every peer; a player reports its own.
	public virtual void OnNetworkSpawnCar_Online(string val)
	{
		string[] items = val.Split(':');
		int spawnIdx = int.Parse(items[0]);
		string nick = items[1];
		for(int i = 0; i < m_KRacerClient.connectedPlayer.Count; i++)
			if(m_KRacerClient.getClientUserID(i) == items[1])
				nick = m_KRacerClient.GetPlayerName(m_KRacerClient.getClientGUID(i));
		Transform start = StartPosition(spawnIdx);
		GameObject car = (GameObject)Instantiate(m_CarPrefab, start.position, Quaternion.Euler(0, start.rotation.eulerAngles.y, 0));
		bool mine = items[1] == m_KRacerClient.getUserId();
		((NetworkCar)car.transform.FindChild("Car").GetComponent(typeof(NetworkCar))).SetSpawnCar(spawnIdx, nick, mine);
		if(mine)
			WSmartGameMain.NetSendToServer(m_KRacerClient, "wifi_doneLoadCar", string.Empty, string.Empty);
	}

	public virtual void OnNetworkStartGame(string playerCount)
	{
		WSmartGameMain.NetSendToServer(m_KRacerClient, "wifi_doneCamStartView", string.Empty, string.Empty);
	}

	public virtual void OnNetworkStartGame_Online(string playerCount)
	{
		OnNetworkStartGame(playerCount);
	}

	public virtual Transform StartPosition(int spawnIdx)
	{
		Transform positions = GameObject.Find("LoadedStage").transform.FindChild("Position");
		for(int i = 0, n = 0; i < positions.GetChildCount(); i++)
			if(positions.GetChild(i).name.Equals("Position_Start") && n++ == spawnIdx)
				return positions.GetChild(i);
		return null;
	}
}
