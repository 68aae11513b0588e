/*
 * Holds a fixed board of MAX_SIZE Rank rows, where rankTest is ordered by current standing and
 * rankPos stores the screen position for each slot. Awake works out those positions from the
 * background heights and wires each row to its labels. AddUser fills the first empty slot. Sort
 * moves a player up past rows with fewer beads and slides the displaced rows down. printAllUsers
 * snaps every row to rankPos by its ranking and runs again from a timer once the 0.2 s slide ends.
 */
using UnityEngine;

[System.Serializable] public class RankingBoard : MonoBehaviour
{
	[System.NonSerialized][HideInInspector] public static int MAX_SIZE	= 4;
	
	public GameObject[]					rankName;
	public GameObject[]					rankOther;
	public GameObject[]					rankMe;
	
	private Vector3[]					rankPos;
	
	private SMTimer						timer;
	
	public Rank[]						rankTest;
	public GameObject[]					m_Coin;
	
	
	/// <summary>
	/// Only sizes the arrays. Awake reads every rankTest element, so each must be assigned before
	/// it runs.
	/// </summary>
	public RankingBoard ()
	{
		rankName					= new GameObject[MAX_SIZE];
		rankOther					= new GameObject[MAX_SIZE];
		rankMe						= new GameObject[MAX_SIZE];
		
		rankPos						= new Vector3[MAX_SIZE];
		
		rankTest					= new Rank[MAX_SIZE];
		
		m_Coin						= new GameObject[MAX_SIZE];
	}
	
	
	/// <summary>
	/// Each row sits below the last by the previous half height plus 2 plus its own half height,
	/// and the first row starts 12 down. Example: backgrounds 20 high give y -22, then -44, then
	/// -66. The int cast drops fractions.
	/// </summary>
	public void Awake()
	{	
		int startRankPosX			= 0;
		int startRankPosY			= 0;
		
		float gap					= 12;
		
		for (int i=0; i<MAX_SIZE; i++)
		{
			float backSizeY			= 0;
			
			if (rankTest[i].isLocal)
			{
				rankTest[i].setBackGround(rankMe[i]);
				
				backSizeY			= rankMe[i].transform.localScale.y * 0.5f;
				gap					+= backSizeY;
			}
			else
			{
				rankTest[i].setBackGround(rankOther[i]);
				
				backSizeY			= rankOther[i].transform.localScale.y * 0.5f;
				gap					+= backSizeY;
			}
			
			startRankPosY			= (int) (startRankPosY - gap);
			rankPos[i]				= new Vector3(startRankPosX, startRankPosY, 0);
			
			rankTest[i].setRankText(rankName[i], m_Coin[i]);
			rankTest[i].setRanking(i);
			rankTest[i].setPosition(rankPos[i]);
			rankTest[i].initLocalPositions();
			
			gap						= backSizeY + 2;
		}
		
		printAllUsers();
	}
	
	/// <summary>
	/// Only rows whose user matches show the marker; every other row's marker is hidden.
	/// </summary>
	public void CurrectAnswer(GameObject user)
	{
		for (int i=0; i<MAX_SIZE; i++)
			if (rankTest[i].myUser == user)
				rankTest[i].m_Currect.active = true;
			else
				rankTest[i].m_Currect.active = false;
	}
	
	public void ClearCurrectAnswer()
	{
		for (int i=0; i<MAX_SIZE; i++)
			rankTest[i].m_Currect.active = false;
	}
	
	/// <summary>
	/// Takes the first slot with no user and gives it that slot as its ranking. Returns false when
	/// all MAX_SIZE slots are taken.
	/// </summary>
	public bool AddUser(GameObject user, bool isLocal)
	{
		int i = 0;
		for( ; i<MAX_SIZE; i++)
		{
			if (rankTest[i].myUser == null) break;
		}
		
		if (i != MAX_SIZE)
		{
			rankTest[i].isLocal		= isLocal;
			
			rankTest[i].setUser(user);
			rankTest[i].setRanking(i);
			
			return true;
		}
		else
			return false;
	}
	
	/// <summary>
	/// Leaves at most one local row: the matching row gets the flag and every other row is cleared.
	/// </summary>
	public void SetLocal(GameObject user, bool isLocal)
	{
		for (int i=0; i<MAX_SIZE; i++)
		{
			if (rankTest[i].myUser == user)
				rankTest[i].isLocal	= isLocal;
			else
				rankTest[i].isLocal	= false;
		}
		
		resetUserColor();
	}
	
	public void resetUserColor()
	{
		for (int i=0; i<MAX_SIZE; i++)
			rankTest[i].setUserColor();
		
		printAllUsers();
	}
	
	/// <summary>
	/// Both background variants are deactivated first so that only the one picked by isLocal is
	/// re-enabled. Marking the timer finished stops a pending delayed call from counting as still
	/// running.
	/// </summary>
	public void printAllUsers()
	{
		for (int i=0; i<MAX_SIZE; i++)
		{
			rankOther[i].SetActiveRecursively(false);
			rankMe[i].SetActiveRecursively(false);
			
			if (rankTest[i].isLocal)
				rankTest[i].setBackGround(rankMe[i]);
			else
				rankTest[i].setBackGround(rankOther[i]);
			
			rankTest[i].setPosition(rankPos[rankTest[i].ranking]);
			rankTest[i].initLocalPositions();
		}
		
		if (timer != null) timer.finish = true;
	}
	
	/// <summary>
	/// Call this after the player's beads change. It only moves a row upward.
	/// </summary>
	public void Sort(GameObject user)
	{
		int current				= 0;
		Rank currentRank		= null;
		
		for ( ; current<MAX_SIZE; current++)
		{
			if (rankTest[current].myUser == user)
				{ currentRank = rankTest[current]; break; }
		}
		
		if (current != MAX_SIZE)
		{	
			int myBeads				= rankTest[current].getBeads();
			
			int i					= current-1;
			// Scans upward and stops below the first row with more beads, or with equal beads and
			// a smaller coinLapTime. Example: beads 5,3,2 above a player with 4 stop at i=0 and
			// yield target slot 1.
			for ( ; i>-1; i--)
			{
				if (myBeads < rankTest[i].getBeads())
				{
					i++;
					break;
				}
				else if(myBeads == rankTest[i].getBeads())
				{
					if ( rankTest[current].carLogic.coinLapTime > rankTest[i].carLogic.coinLapTime )
					{
						i++;
						break;
					}
				}
			}
			
			printAllUsers();
			
			// If the player outranks everyone, i is -1 and the guard stops the shift at slot 0.
			if (current != i && current > 0)
			{
				int slot			= current;
				
				// Each displaced row slides one slot down over 0.2 s. The player's own row gets no
				// slide and reaches its slot when the timer calls printAllUsers.
				for ( ; slot>i; slot--)
				{
					if (slot-1 > -1)
					{
						rankTest[slot-1].move(rankPos[slot-1], rankPos[slot], 0.2f);
						rankTest[slot-1].setRanking(slot);
						
						rankTest[slot] = rankTest[slot-1];
					}
					else
						break;
				}
				
				if (timer == null)
					timer = SMUtil.MakeTimer(gameObject, 0.2f, "printAllUsers", null);
				else
					timer.Reset(0.2f, "printAllUsers", null);
				
				rankTest[slot] = currentRank;
				rankTest[slot].setRanking(slot);
			}
		}
	}
	
	public int GetLocalUserRank()
	{
		int i = 0;
		for(; i<RankingBoard.MAX_SIZE; i++)
		{
			if (rankTest[i].isLocal)
				return rankTest[i].ranking;
		}
		return 0;
	}
	
	/// <summary>
	/// Finds the car by a component looked up by the name "CarControl". Returns 0 when no row
	/// matches.
	/// </summary>
	public int GetRankByLoadeCarIndex(int index)
	{
		int i = 0;
		for(; i<RankingBoard.MAX_SIZE; i++)
		{
			if (rankTest[i].myUser)
			{
				var carControl = rankTest[i].myUser.GetComponent("CarControl") as CarControl;
				if (carControl.loadedCarIndex == index)
					return rankTest[i].ranking;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Matches with object.Equals and returns 0 when no row holds the user.
	/// </summary>
	public int GetRankByCarGO(object user)
	{
		int i = 0;
		for(; i<RankingBoard.MAX_SIZE; i++)
		{
			if (object.Equals(rankTest[i].myUser, user))
				return rankTest[i].ranking;
		}
		return 0;
	}
	
	/// <summary>
	/// Returns the first local row's beads: -1 if that row has no player, and 0 if no row is local.
	/// </summary>
	public int GetLocalUserCoin()
	{
		int i = 0;
		for(; i<RankingBoard.MAX_SIZE; i++)
		{
			if (rankTest[i].isLocal)
				return rankTest[i].getBeads();
		}
		return 0;
	}
}
