using System;
using System.Collections;
using System.Text;
using UnityEngine;
using RakNet;

/// <summary>
/// Client of the game's room server (address "room" of SMServer) on /NetConnection/OnlineNetwork.
/// It logs in with the player's id, creates, joins and leaves rooms, publishes the host's room
/// info and sends text to its room: BroadcastMsg reaches every member including this one, SendMsg
/// one member by user id. What a member receives goes to OnReceiveBroadcastMsg on this object
/// (NetworkLevelLoad_Online); the server's answers are raised here as OnConnectOK,
/// OnConnectFailed, OnLoungeConnectOK, OnCreateRoom, OnJoinRoom, OnJoinRoomFailed, OnJoinedPlayer,
/// OnChangeModerator (this client hosts now) and OnDisconnectionNotification.
/// connectedPlayer holds the room's entries "Name:CarId:GUID:ready:carInfo:NickName" as the room
/// scripts keep them.
/// </summary>
[Serializable]
public class KRacerClient : MonoBehaviour
{
	public bool isHost = false;
	public string GUID = System.Guid.NewGuid().ToString("N");
	public ArrayList connectedPlayer = new ArrayList();
	public string loungeHostList = string.Empty;			// rooms of the lounge, "roomId:hostInfo" joined by '/'
	public string stageInfo = string.Empty;

	private RakPeerInterface m_Peer = null;
	private SystemAddress m_ServerAddress = null;
	private string m_UserID = string.Empty;

	public virtual void Connect()
	{
		SharedData sharedData = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		m_UserID = (string)sharedData.getData("Name");

		m_Peer = RakPeerInterface.GetInstance();
		m_Peer.Startup(1, new SocketDescriptor(), 1);
		m_Peer.Connect(SMServer.Instance().getServerIP("room"), ushort.Parse(SMServer.Instance().getServerPORT("room")), string.Empty, 0);
	}

	public virtual void CreateRoom()
	{
		Send("create|");
	}

	public virtual void JoinRoom(string roomID)
	{
		Send("join|" + roomID);
	}

	public virtual void LeaveRoom()
	{
		Send("leave|");
	}

	public virtual void Disconnect()
	{
		if(m_Peer != null)
			RakPeerInterface.DestroyInstance(m_Peer);
		m_Peer = null;
	}

	public virtual void updateHostInfo(string info)
	{
		Send("hostinfo|" + info);
	}

	public virtual void BroadcastMsg(string msg)
	{
		Send("bcast|" + msg);
	}

	public virtual void SendMsg(string userID, string msg)
	{
		Send("send|" + userID + "|" + msg);
	}

	public virtual string getUserId()
	{
		return m_UserID;
	}

	public virtual string getClientUserID(int idx)
	{
		return getField(idx, 0);
	}

	public virtual string getClientGUID(int idx)
	{
		return getField(idx, 2);
	}

	public virtual string GetPlayerName(string guid)
	{
		for(int i = 0; i < connectedPlayer.Count; i++)
			if(getField(i, 2) == guid)
				return getField(i, 5);
		return string.Empty;
	}

	private string getField(int idx, int field)
	{
		if(idx < 0 || idx >= connectedPlayer.Count)
			return string.Empty;
		string[] data = ((string)connectedPlayer[idx]).Split(':');
		return field < data.Length ? data[field] : string.Empty;
	}

	private void Send(string text)
	{
		if(m_Peer == null || m_ServerAddress == null)
		{
			SMDebug.LogWarning("KRacerClient: not connected, dropped " + text);
			return;
		}
		byte[] body = Encoding.UTF8.GetBytes(text);
		byte[] data = new byte[body.Length + 1];
		data[0] = (byte)DefaultMessageIDTypes.ID_USER_PACKET_ENUM;
		Array.Copy(body, 0, data, 1, body.Length);
		m_Peer.Send(data, data.Length, PacketPriority.HIGH_PRIORITY, PacketReliability.RELIABLE_ORDERED, (char)0, m_ServerAddress, false);
	}

	public virtual void Update()
	{
		while(m_Peer != null)
		{
			Packet packet = m_Peer.Receive();
			if(packet == null)
				break;

			byte id = packet.data[0];
			if(id == (byte)DefaultMessageIDTypes.ID_CONNECTION_REQUEST_ACCEPTED)
			{
				m_ServerAddress = packet.systemAddress;
				Send("login|" + m_UserID);
			}
			else if(id == (byte)DefaultMessageIDTypes.ID_CONNECTION_ATTEMPT_FAILED)
			{
				Disconnect();
				gameObject.SendMessage("OnConnectFailed", SendMessageOptions.DontRequireReceiver);
			}
			else if(id == (byte)DefaultMessageIDTypes.ID_DISCONNECTION_NOTIFICATION || id == (byte)DefaultMessageIDTypes.ID_CONNECTION_LOST)
			{
				Disconnect();
				gameObject.SendMessage("OnDisconnectionNotification", SendMessageOptions.DontRequireReceiver);
			}
			else if(id == (byte)DefaultMessageIDTypes.ID_USER_PACKET_ENUM)
			{
				OnServerMsg(Encoding.UTF8.GetString(packet.data, 1, (int)packet.length - 1));
			}
		}
	}

	// "op|argument" from the room server.
	private void OnServerMsg(string text)
	{
		string[] msg = text.Split(new char[] {'|'}, 2);
		string arg = msg.Length > 1 ? msg[1] : string.Empty;

		if(msg[0] == "login")
			gameObject.SendMessage("OnConnectOK", SendMessageOptions.DontRequireReceiver);
		else if(msg[0] == "lounge")
		{
			loungeHostList = arg;
			gameObject.SendMessage("OnLoungeConnectOK", SendMessageOptions.DontRequireReceiver);
		}
		else if(msg[0] == "created")
		{
			isHost = true;
			gameObject.SendMessage("OnCreateRoom", SendMessageOptions.DontRequireReceiver);
		}
		else if(msg[0] == "joined")
		{
			isHost = false;
			gameObject.SendMessage("OnJoinRoom", SendMessageOptions.DontRequireReceiver);
		}
		else if(msg[0] == "joinfailed")
			gameObject.SendMessage("OnJoinRoomFailed", SendMessageOptions.DontRequireReceiver);
		else if(msg[0] == "playerjoined")
			gameObject.SendMessage("OnJoinedPlayer", SendMessageOptions.DontRequireReceiver);
		else if(msg[0] == "host")
		{
			isHost = true;
			gameObject.SendMessage("OnChangeModerator", SendMessageOptions.DontRequireReceiver);
		}
		else if(msg[0] == "msg")
			gameObject.SendMessage("OnReceiveBroadcastMsg", arg, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void OnDestroy()
	{
		Disconnect();
	}
}
