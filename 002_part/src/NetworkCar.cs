using UnityEngine;

/// <summary>
/// On the "Car" of NetworkSpawn's car prefab, beside its NetworkView: the spawned car takes its
/// spawn index and whose it is, and joins "/CarRoot" under the player's nickname, the name the race
/// mains find a player's car by. Wi-Fi: the owner sends it to every peer (rpc_setSpawnCar).
/// </summary>
public class NetworkCar : MonoBehaviour
{
	[RPC]
	public virtual void rpc_setSpawnCar(int spawnIdx, string nick)
	{
		SetSpawnCar(spawnIdx, nick, networkView.isMine);
	}

	public virtual void SetSpawnCar(int spawnIdx, string nick, bool mine)
	{
		CarGameLogic carLogic = (CarGameLogic)GetComponent(typeof(CarGameLogic));
		carLogic.setSpawnIdx(spawnIdx);
		carLogic.m_Type = mine ? CarGameLogic.userType_MyCar : CarGameLogic.userType_OthersCar;
		transform.parent.name = nick;
		transform.parent.parent = GameObject.Find("/CarRoot").transform;
	}
}
