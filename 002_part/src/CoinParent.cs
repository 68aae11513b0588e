/*
 * Shows a coin count as a ring of coin clones around this object, which spins while the list holds
 * any coins. increaseCoin and decreaseCoin change the count, clamped at zero, and call showCoin to
 * lay the ring out again. The template is loaded once and kept inactive. The list only grows, and
 * surplus entries are deactivated.
 */
using UnityEngine;
using System.Collections;


public class CoinParent : MonoBehaviour
{
	public float RotPerSecond = 1f;
	public float Radius = 0.5f;
	public float YPos = 1.8f;

	private int MyCoinNum ;
	private ArrayList CoinList;
	
	private GameObject CoinOrigin;

public CoinParent() {
    CoinList = new ArrayList();
}
	
	public virtual void increaseCoin(int n)
	{
		MyCoinNum += n;
		showCoin(MyCoinNum);
	}
	
	public virtual void decreaseCoin(int n)
	{
		MyCoinNum -= n;
		if(MyCoinNum < 0)
			MyCoinNum = 0;
			
		showCoin(MyCoinNum);
	}
	
	public virtual void Awake ()
	{
	}
	
	public virtual void Start ()
	{
	}

	public virtual void Update ()
	{
		// The list never shrinks, so spinning continues even after every coin has been hidden.
		if(CoinList.Count != 0)
		{
			transform.Rotate(RotPerSecond*360f*Vector3.up* Time.deltaTime, Space.Self);
		}
	}
	
	public virtual void showCoin(int coinNum)
	{
	
		if(CoinOrigin == null)
		{
			// The inactive template makes inactive clones; showCoin activates only the ones it
			// needs.
			CoinOrigin = Instantiate(Resources.Load("Coin")) as GameObject;
			CoinOrigin.active = false;
		}

		int Counter;
		
		if( 0 == coinNum)
		{
			for( Counter = 0;Counter < CoinList.Count; Counter++)
			{
				(CoinList[Counter] as GameObject).active = false;
			}
			return;
		}

		// Only growth adds clones. Going from 5 to 3 gives −2, so none are added and entries 3 and
		// 4 are hidden below.
		int diffinList = coinNum - CoinList.Count;
		if( 0 != diffinList)
		{
			for( Counter = 0;Counter < diffinList; Counter++)
			{
				GameObject NewCoin = (GameObject)Instantiate(CoinOrigin);
				NewCoin.transform.parent = transform;
				
				CoinList.Add(NewCoin);
			}
		}
		
		//find CoinList index to inactive
		if( 1 == coinNum)
		{
			(CoinList[0] as GameObject).transform.parent = transform; 
			(CoinList[0] as GameObject).transform.localPosition = new Vector3(0,0,0);
			(CoinList[0] as GameObject).active = true;

			for( Counter = coinNum;Counter < CoinList.Count; Counter++)
			{
				(CoinList[Counter] as GameObject).active = false;
			}
			return;
		}
		
		//for circualr coin
		float diffrot = (360/(float)coinNum) * Mathf.Deg2Rad;
		
		// Spaces coins evenly: 4 coins gives 90° steps, and with Radius 0.5 they sit at (0.5,0,0),
		// (0,0,0.5), (−0.5,0,0) and (0,0,−0.5).
		for( Counter = 0;Counter < coinNum; Counter++)
		{
			(CoinList[Counter] as GameObject).transform.parent = transform; 
			(CoinList[Counter] as GameObject).transform.localPosition = 
				new Vector3(
							Radius* Mathf.Cos(Counter*diffrot),
							0,
							Radius* Mathf.Sin(Counter*diffrot)
							);
			(CoinList[Counter] as GameObject).active = true;
		}
		
		//find CoinList index to inactive
		for( Counter = coinNum;Counter < CoinList.Count; Counter++)
		{
			(CoinList[Counter] as GameObject).active = false;
		}
	}
}
