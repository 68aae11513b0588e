using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// Wi-Fi rooms on the local network, beside NetworkLevelLoad on /NetConnection/WifiNetwork.
/// While this player hosts (Network.isServer), the room text that updateHostInfo sets
/// ("nick:mapTextId:roomSprite:state:playerCount") is advertised every second as
/// "gamePort/text" to the broadcast address; a guest's StartClient listens for adverts and keeps
/// one entry per room in m_HostList ("ip:gamePort" to the room text). Addresses come from the
/// server settings: lan.ip (broadcast address), lan.port (adverts) and wifi.port (game).
/// </summary>
[Serializable]
public class UDPConnection : MonoBehaviour
{
	public Hashtable m_HostList = new Hashtable();

	private UdpClient m_Server = null;
	private UdpClient m_Client = null;
	private string m_HostInfo = string.Empty;
	private float m_NextAdvertise = 0;

	public virtual void StartClient()
	{
		m_HostList.Clear();
		m_Client = new UdpClient(new IPEndPoint(IPAddress.Parse(SMServer.Instance().getServerIP("lan")), int.Parse(SMServer.Instance().getServerPORT("lan"))));
	}

	public virtual void updateHostInfo(string info)
	{
		m_HostInfo = info;
		m_NextAdvertise = 0;
	}

	public virtual void CloseServer()
	{
		if(m_Server != null)
			m_Server.Close();
		m_Server = null;
		Network.Disconnect();
	}

	public virtual void CloseClent()
	{
		if(m_Client != null)
			m_Client.Close();
		m_Client = null;
	}

	public virtual void Update()
	{
		if(Network.isServer && m_HostInfo != string.Empty && Time.time >= m_NextAdvertise)
		{
			if(m_Server == null)
				m_Server = new UdpClient();
			m_NextAdvertise = Time.time + 1;
			byte[] advert = Encoding.UTF8.GetBytes(SMServer.Instance().getServerPORT("wifi") + "/" + m_HostInfo);
			m_Server.Send(advert, advert.Length, SMServer.Instance().getServerIP("lan"), int.Parse(SMServer.Instance().getServerPORT("lan")));
		}

		while(m_Client != null && m_Client.Available > 0)
		{
			IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
			string[] advert = Encoding.UTF8.GetString(m_Client.Receive(ref from)).Split(new char[] {'/'}, 2);
			m_HostList[from.Address + ":" + advert[0]] = advert[1];
		}
	}

	public virtual void OnDestroy()
	{
		if(m_Server != null)
			m_Server.Close();
		CloseClent();
	}
}
