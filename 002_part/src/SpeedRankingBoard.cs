/*
 * Manages a fixed board of MAX_SIZE SpeedRank rows: Start computes one screen slot per rank, and
 * every later refresh moves each row to the slot for its m_Ranking. Cars are placed into rows with
 * AddUser or addSpdRankUser. UpdateRanking reorders m_Rank from a ranked list so that m_Rank[r] is
 * the row holding rank r. When the order changes, or forceUpdate is set, the WiFi server or online
 * host broadcasts a "user|lapTime" list joined by ':'. The lookup methods return 0 when nothing
 * matches, which is the same value as first place.
 */
using System;
using System.Collections;

using Boo.Lang.Runtime;

[Serializable]
public class SpeedRankingBoard : UnityEngine.MonoBehaviour
{
	[NonSerialized, UnityEngine.HideInInspector]
	public static int MAX_SIZE = 4;
	public UnityEngine.GameObject[] m_RankOther = new UnityEngine.GameObject[MAX_SIZE];
	public UnityEngine.GameObject[] m_RankMe = new UnityEngine.GameObject[MAX_SIZE];
	private UnityEngine.Vector3[] m_RankPos = new UnityEngine.Vector3[MAX_SIZE];
	public UnityEngine.GameObject[] m_RankText = new UnityEngine.GameObject[MAX_SIZE];
	public SpeedRank[] m_Rank = new SpeedRank[MAX_SIZE];
	public SpeedRank[] m_TmpRank = new SpeedRank[MAX_SIZE];
	public NetworkLevelLoad m_NetworkLevelLoad;
	public NetworkLevelLoad_Online m_NetworkLevelLoad_Online;
	public KRacerClient m_KRacerClient;
	public bool forceUpdate;
	/// <summary>
	/// Stacks slots downward. Each gap is half the previous background's height plus 2 plus half
	/// the current one, and the first slot has a lead of 12. With heights of 20, this gives 12 + 10
	/// = 22, so posy is -22, then -44, -66 and so on. The (int) cast truncates fractions.
	/// </summary>
	public virtual void Start()
	{
		int posx;
		int posy;
		float ypos;
		int i;
		float ysize;
		posx = 0;
		posy = 0;
		ypos = 12;
		for (i = 0; i < MAX_SIZE; i++)
		{
			ysize = 0;
			if (m_Rank[i].isLocal)
			{
				m_Rank[i].setBackGround(m_RankMe[i]);
				m_Rank[i].setRanking(i);
				ysize = m_RankMe[i].transform.localScale.y * 0.5f;
				ypos = ypos + ysize;
			}
			else
			{
				m_Rank[i].setBackGround(m_RankOther[i]);
				ysize = m_RankOther[i].transform.localScale.y * 0.5f;
				ypos = ypos + ysize;
			}
			posy = (int)(posy - ypos);
			m_RankPos[i] = new UnityEngine.Vector3(posx, posy, 0);
			m_Rank[i].setNameText(m_RankText[i]);
			m_Rank[i].setPosition(m_RankPos[i]);
			m_Rank[i].initLocalPositions();
			ypos = ysize + 2;
		}
		printAllUsers();
		if (SMUtil.isWIFIGame())
		{
			if (UnityEngine.Network.isServer)
			{
				UnityEngine.GameObject con;
				// m_NetworkLevelLoad is looked up only on the WiFi server, so clients never
				// broadcast rankings.
				con = UnityEngine.GameObject.Find("NetConnection/WifiNetwork");
				if (con != null)
					m_NetworkLevelLoad = (NetworkLevelLoad)con.GetComponent(typeof(NetworkLevelLoad));
			}
		}
		else if (SMUtil.isONLINEGame())
		{
			UnityEngine.GameObject conn;
			conn = UnityEngine.GameObject.Find("NetConnection/OnlineNetwork");
			if (conn != null)
			{
				m_NetworkLevelLoad_Online = (NetworkLevelLoad_Online)conn.GetComponent(typeof(NetworkLevelLoad_Online));
				m_KRacerClient = conn.GetComponent(typeof(KRacerClient)) as KRacerClient;
			}
		}
	}

	/// <summary>
	/// Fills the first row that has no car and gives it the rank equal to its index. Returns false
	/// when all MAX_SIZE rows already hold cars.
	/// </summary>
	public virtual bool AddUser(UnityEngine.GameObject user, bool isLocal)
	{
		int i;
		for (i = 0; i < MAX_SIZE; i++)
		{
			if (m_Rank[i].m_Car == null)
			{
				break;
			}
		}
		if (i != MAX_SIZE)
		{
			m_Rank[i].isLocal = isLocal;
			m_Rank[i].setCar(user);
			m_Rank[i].setRanking(i);
			printAllUsers();
			return true;
		}
		return false;
	}

	public virtual void resetUserColor()
	{
		for (int i = 0; i < MAX_SIZE; i++)
		{
			m_Rank[i].setUserColor();
		}
		printAllUsers();
	}

	/// <summary>
	/// Places the car at an explicit row, so idx must be in 0..MAX_SIZE-1. Any car already in that
	/// row is replaced.
	/// </summary>
	public virtual void addSpdRankUser(UnityEngine.GameObject user, bool isLocal, int idx)
	{
		m_Rank[idx].isLocal = isLocal;
		m_Rank[idx].setCar(user);
		m_Rank[idx].setRanking(idx);
		printAllUsers();
	}

	/// <summary>
	/// Shows only the background that matches each row's local flag, then moves the row to the slot
	/// for its rank. Every m_Ranking must therefore be a valid index into m_RankPos.
	/// </summary>
	public virtual void printAllUsers()
	{
		for (int i = 0; i < MAX_SIZE; i++)
		{
			if (m_Rank[i].isLocal)
			{
				m_RankOther[i].active = false;
				m_Rank[i].setBackGround(m_RankMe[i]);
			}
			else
			{
				m_RankMe[i].active = false;
				m_Rank[i].setBackGround(m_RankOther[i]);
			}
			m_Rank[i].setPosition(m_RankPos[m_Rank[i].m_Ranking]);
			m_Rank[i].initLocalPositions();
		}
	}

	public virtual int GetLocalUserRank()
	{
		int i;
		for (i = 0; i < MAX_SIZE; i++)
		{
			if (m_Rank[i].isLocal)
				return m_Rank[i].m_Ranking;
		}
		return 0;
	}

	/// <summary>
	/// Matches on CarControl.loadedCarIndex, so every car in a row needs a CarControl component.
	/// </summary>
	public virtual int GetRankByLoadeCarIndex(int index)
	{
		int i;
		CarControl car;
		for (i = 0; i < MAX_SIZE; i++)
		{
			if (m_Rank[i].m_Car)
			{
				car = m_Rank[i].m_Car.GetComponent("CarControl") as CarControl;
				if (car.loadedCarIndex == index)
					return m_Rank[i].m_Ranking;
			}
		}
		return 0;
	}

	/// <summary>
	/// ranking holds CompareRank entries ordered by place, and each car's row receives its list
	/// index as its new rank. For example, rows [A, B] with ranking [B, A] set isChange, give B
	/// rank 0 and A rank 1, and end with m_Rank = [B, A].
	/// </summary>
	public virtual void UpdateRanking(ArrayList ranking)
	{
		int i;
		for (i = 0; i < ranking.Count; i++)
		{
			m_TmpRank[i] = m_Rank[i];
		}
		bool isChange = false;
		int j;
		for (i = 0; i < ranking.Count; i++)
		{
			if (m_TmpRank[i].m_Car != ((ranking[i] as CompareRank).car))
				isChange = true;
			for (j = 0; j < m_TmpRank.Length; j++)
			{
				if (m_TmpRank[j].m_Car == ((ranking[i] as CompareRank).car))
				{
					m_TmpRank[j].setRanking(i);
					break;
				}
			}
		}
		for (i = 0; i < ranking.Count; i++)
		{
			// The array is rebuilt from the snapshot in m_TmpRank, because writing into m_Rank
			// while reading from it would overwrite rows that are not yet placed.
			m_Rank[m_TmpRank[i].m_Ranking] = m_TmpRank[i];
		}
		printAllUsers();
		if (isChange || forceUpdate)
		{
			if (m_NetworkLevelLoad != null || (m_NetworkLevelLoad_Online != null && m_KRacerClient.isHost))
			{
				string log;
				log = string.Empty;
				for (i = 0; i < m_Rank.Length; i++)
				{
					if (m_Rank[i].carLogic != null)
					{
						if (log.Length > 0)
							log = RuntimeServices.op_Addition(log, ":");
						log = RuntimeServices.op_Addition(log, string.Format("{0}|{1}", m_Rank[i].carLogic.getUserInfo(), m_Rank[i].carLogic.lapTime));
					}
				}
				SMDebug.Log(RuntimeServices.op_Addition("UpdateRanking : ", log));
				if (m_NetworkLevelLoad != null)
					m_NetworkLevelLoad.wifi_broadcastMsg("wifi_updateRanking", log, string.Empty, false);
				if (m_NetworkLevelLoad_Online != null && m_KRacerClient.isHost)
					m_NetworkLevelLoad_Online.wifi_broadcastMsg("wifi_updateRanking", log, string.Empty, false);
				// forceUpdate is cleared only after a broadcast, so it stays pending on machines
				// that do not broadcast.
				forceUpdate = false;
			}
		}
	}

	/// <summary>
	/// Compares with Boo's runtime equality, so the caller can pass the car as any object.
	/// </summary>
	public virtual int GetRankByCarGO(object user)
	{
		int i;
		for (i = 0; i < MAX_SIZE; i++)
		{
			if (RuntimeServices.EqualityOperator(m_Rank[i].m_Car, user))
				return m_Rank[i].m_Ranking;
		}
		return 0;
	}

	public virtual void Main()
	{
	}
}
