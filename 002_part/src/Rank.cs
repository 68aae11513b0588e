/*
 * A ranking-board row that shows one player's name and bead count over a background object. The
 * board first hands it a background through setBackGround and its two labels through setRankText,
 * then binds a player through setUser. setPosition refreshes the texts each time the row is
 * placed. initLocalPositions lays out the children from posX, which setBackGround derives, so it
 * must run after setBackGround. A connected row whose user info matches the own car name gets
 * gold, larger labels; other connected rows get white, and disconnected ones red.
 */
using UnityEngine;


[System.Serializable] public class Rank : MonoBehaviour
{
	public GameObject			m_BackGround				= null;
	
	public GameObject			rankText					= null;
	public UILabel				rankTextComponent			= null;
	
	public GameObject 			m_CoinText					= null;
	public UILabel				m_CoinTextComponent			= null;
	
	/// <summary>
	/// Marker object that RankingBoard toggles on for the row whose user matches in CurrectAnswer.
	/// </summary>
	public GameObject			m_Currect					= null;
	
	/// <summary>
	/// Slot index on the board; RankingBoard reads it to pick this row's entry in its position
	/// table.
	/// </summary>
	public int					ranking						= 0;
	
	public FlyStraightAnimator	flyStraightAnim				= null;
	
	public new GameObject		myUser						= null;
	public bool					isLocal						= false;
	
	public float 				posX						= 0f;
	
	public CarGameLogic			carLogic					= null;
	
	
	
	/// <summary>
	/// Example: posX 50 puts the background at x -50, the name label at -60 and the coin label at
	/// -8, all in this row's local space.
	/// </summary>
	public void initLocalPositions()
	{
		if (rankText) rankText.transform.localPosition	= new Vector3(-(posX + 10), 3, 0);
		m_BackGround.transform.localPosition			= new Vector3(-posX, 0, 0);
		m_CoinText.transform.localPosition				= new Vector3(-8, 0, 0);
	}
	
	
	/// <summary>
	/// Both objects must be non-null and carry a UILabel, because the components are read without
	/// checks. At the end both are reparented under this row.
	/// </summary>
	public void setRankText(GameObject name, GameObject coin)
	{
		rankText									= name;
		rankTextComponent							= rankText.GetComponent(typeof(UILabel)) as UILabel;
		
		m_CoinText									= coin;
		m_CoinTextComponent							= m_CoinText.GetComponent(typeof(UILabel)) as UILabel;
		
		// The scale and colour rules here match those in setUserColor.
		if (carLogic)
		{
			rankTextComponent.text = carLogic.getUserInfo();
			
			if (carLogic.m_Connected)
			{
				if (carLogic.getUserInfo() == carLogic.m_MyCarName)
				{
					Vector3 localScaleX		= name.transform.localScale;
					localScaleX.x			= 26;
					name.transform.localScale		= localScaleX;
					
					Vector3 localScaleY		= name.transform.localScale;
					localScaleY.y			= 26;
					name.transform.localScale		= localScaleY;
					
					rankTextComponent.color				= new Color(1, 0.83f, 0);
					m_CoinTextComponent.color			= new Color(1, 0.83f, 0);
				}
				else 
				{
					Vector3 localScaleX		= name.transform.localScale;
					localScaleX.x			= 22;
					name.transform.localScale		= localScaleX;
					
					Vector3 localScaleY		= name.transform.localScale;
					localScaleY.y			= 22;
					name.transform.localScale		= localScaleY;
					
					rankTextComponent.color				= Color.white;
					m_CoinTextComponent.color			= Color.white;
				}
				
			}
			else 
			{
				Vector3 localScaleX		= name.transform.localScale;
				localScaleX.x			= 22;
				name.transform.localScale		= localScaleX;
				
				Vector3 localScaleY		= name.transform.localScale;
				localScaleY.y			= 22;
				name.transform.localScale		= localScaleY;
				
				rankTextComponent.color				= Color.red;
				m_CoinTextComponent.color			= Color.red;
			}
		}
		else
			rankTextComponent.text = string.Empty;
		
		
		if (carLogic)
		{
			if (m_CoinTextComponent == null)
			{
				SMDebug.Log("Null!!!");
			}
			m_CoinTextComponent.text = string.Format("{0}", carLogic.Beads);
		}
		else
			m_CoinTextComponent.text = "0";
		
		rankText.transform.parent		= transform;
		m_CoinText.transform.parent		= transform;
	}
	
	
	/// <summary>
	/// Activates only the background object itself, then stores half its x scale as posX for
	/// initLocalPositions. Example: x scale 100 gives posX 50.
	/// </summary>
	public void setBackGround(GameObject background)
	{
		m_BackGround								= background;
		m_BackGround.active							= true;
		
		posX										= m_BackGround.transform.localScale.x * 0.5f;
		
		m_BackGround.transform.parent				= transform;
	}
	
	
	public void setName(string name)
	{
		rankTextComponent.text						= name;
	}
	
	public void setRanking(int rank)
	{
		ranking										= rank;
	}
	
	/// <summary>
	/// Does nothing when no player is bound. Unlike setRankText, every label access here is
	/// null-checked, so it is safe to call before the labels are assigned.
	/// </summary>
	public void setUserColor()
	{
		if (carLogic)
		{
			if (carLogic.m_Connected)
			{
				if (carLogic.getUserInfo() == carLogic.m_MyCarName)
				{
					if (rankText)
					{
						Vector3 localScaleX			= rankText.transform.localScale;
						localScaleX.x				= 26;
						rankText.transform.localScale	= localScaleX;	
					}
					
					if (rankText)
					{
						Vector3 localScaleY			= rankText.transform.localScale;
						localScaleY.y				= 26;
						rankText.transform.localScale	= localScaleY;
					}
					
					if (rankTextComponent)
						rankTextComponent.color		= new Color(1, 0.83f,0);
					
					if (m_CoinTextComponent)
						m_CoinTextComponent.color	= new Color(1, 0.83f,0);
				}
				else 
				{
					if (rankText)
					{
						Vector3 localScaleX			= rankText.transform.localScale;
						localScaleX.x				= 22;
						rankText.transform.localScale	= localScaleX;	
					}
					
					if (rankText)
					{
						Vector3 localScaleY			= rankText.transform.localScale;
						localScaleY.y				= 22;
						rankText.transform.localScale	= localScaleY;
					}
					
					if (rankTextComponent)
						rankTextComponent.color		= Color.white;
					
					if (m_CoinTextComponent)
						m_CoinTextComponent.color	= Color.white;
				}
			}
			else
			{
				if (rankText)
				{
					Vector3 localScaleX				= rankText.transform.localScale;
					localScaleX.x					= 22;
					rankText.transform.localScale	= localScaleX;	
				}
				
				if (rankText)
				{
					Vector3 localScaleY				= rankText.transform.localScale;
					localScaleY.y					= 22;
					rankText.transform.localScale	= localScaleY;
				}
				
				if (rankTextComponent)
					rankTextComponent.color			= Color.red;
				
				if (m_CoinTextComponent)
					m_CoinTextComponent.color		= Color.red;
			}
		}
	}
	
	/// <summary>
	/// The user object is expected to carry a CarGameLogic; if it does not, carLogic stays null and
	/// the row behaves as empty.
	/// </summary>
	public void setUser(GameObject user)
	{
		myUser											= user;
		carLogic 										= myUser.GetComponent(typeof(CarGameLogic)) as CarGameLogic;
		
		setUserColor();
	}
	
	/// <summary>
	/// Returns -1 for an unbound row, which places it below any non-negative bead count when
	/// RankingBoard sorts.
	/// </summary>
	public int getBeads()
	{
		return (carLogic != null) ? carLogic.Beads : -1;
	}
	
	/// <summary>
	/// Needs flyStraightAnim assigned in the inspector.
	/// </summary>
	public void move(Vector3 src, Vector3 des, float time)
	{
		flyStraightAnim.Set(src, des, time);
	}
	
	/// <summary>
	/// Requires setRankText to have run, since the coin label is written without a null check.
	/// </summary>
	public void setPosition(Vector3 pos)
	{
		transform.localPosition						= pos;
		
		if (carLogic)
		{
			if (rankTextComponent)
				rankTextComponent.text				= carLogic.getUserInfo();
			
			m_CoinTextComponent.text				= string.Format("{0}", carLogic.Beads);
		}
		else
		{
			if (rankTextComponent)
				rankTextComponent.text				= string.Empty;
			
			m_CoinTextComponent.text				= string.Empty;
			m_BackGround.active						= false;
		}
	}
	
	public void setAlpha(float alpha)
	{
	}
	
	/// <summary>
	/// Paints every vertex of the object's mesh white with the given alpha. The object must have a
	/// MeshFilter.
	/// </summary>
	public void changeObjectAlpha(GameObject gameObject, float alpha)
	{
		MeshFilter mf = gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
        Mesh m = mf.mesh;
        
		Vector3 [] vertices = m.vertices;
        Color [] colors = new Color[vertices.Length];
		
        for (int i=0;i<vertices.Length;i++)
		{
			Color c	= colors[i];
			c.r		= 1;
			c.g		= 1;
			c.b		= 1;
			c.a		= alpha;
			colors[i] = c;
		}
        m.colors = colors;
	}
}
