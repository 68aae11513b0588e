using System.Collections;
using UnityEngine;

/// <summary>
/// Addresses of the game's servers and the store id, read once from Resources/ServerSettings.txt
/// ("key=value" lines: www.*, room.*, wifi.port, lan.*, usawest.*, usaeast.* (.ip, .port), store).
/// </summary>
public class SMServer
{
	private static SMServer m_Instance;
	private Hashtable m_Settings = new Hashtable();

	public static SMServer Instance()
	{
		if (m_Instance == null)
			m_Instance = new SMServer();
		return m_Instance;
	}

	public SMServer()
	{
		TextAsset settings = (TextAsset)Resources.Load("ServerSettings", typeof(TextAsset));
		foreach (string line in settings.text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq > 0 && !line.StartsWith("#"))
				m_Settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
		}
	}

	public virtual string getServerIP(string kind)
	{
		return (string)m_Settings[kind + ".ip"];
	}

	public virtual string getServerPORT(string kind)
	{
		return (string)m_Settings[kind + ".port"];
	}

	public virtual string getStore()
	{
		return (string)m_Settings["store"];
	}

	public virtual string getUSAWestIP() { return getServerIP("usawest"); }
	public virtual string getUSAWestPORT() { return getServerPORT("usawest"); }
	public virtual string getUSAEastIP() { return getServerIP("usaeast"); }
	public virtual string getUSAEastPORT() { return getServerPORT("usaeast"); }
}
