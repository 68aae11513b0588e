/*
 * Handles a player touching an answer box. A box marked correct by setCurrectAnswer or
 * SetCoinCount asks the box root to remove all boxes and credits the character root, two parents
 * above the collider, with m_CoinCount. A wrong box asks the game main to respawn that box and
 * mark the character, then tells the character it answered wrongly. setGameMain must be called
 * first, and setGameOver stops all further handling.
 */
using UnityEngine;
using System;
[Serializable]
public class AnswerBoxCollision2 : MonoBehaviour 
{
	private GameObject gameMain = null;
	WSmartGameMain wGameMain = null;
	private bool isCorrect = false;
	private int m_CoinCount;
	bool isGameOver = false;
	
	public virtual void OnTriggerEnter( Collider col ){
		if(!isGameOver)
		{
			if( col.gameObject.tag == "Player" )//important point
			{	
				GameObject charRoot = null;
				if( isCorrect == true )
				{
					// In Wi-Fi and online games, clients return here so that only the server or
					// host applies the correct answer.
					if( SMUtil.isWIFIGame() && Network.isServer == false ){
						return;
					}else if( SMUtil.isONLINEGame() && wGameMain.m_KRacerClient.isHost == false ){
						return;
					}
					transform.parent.parent.SendMessage("destroyAllAnswerBox", SendMessageOptions.DontRequireReceiver );
					charRoot = col.gameObject.transform.parent.parent.gameObject;
					charRoot.SendMessage("CorrectAnswer" , m_CoinCount);
					// Only local play also tells the game main to clear the question.
					if( SMUtil.isWIFIGame() == false && SMUtil.isONLINEGame() == false ) gameMain.SendMessage("clearMunje", charRoot );//wifi Not
				}else{
					charRoot = col.gameObject.transform.parent.parent.gameObject;
					gameMain.SendMessage("RespawnAnser", transform.parent.gameObject );
					gameMain.SendMessage("SetActiveXMark", charRoot.gameObject);
					charRoot.SendMessage("WrongAnswer");
				}
			}
		
		}
	}

	public virtual void destroyAllAnswerBox()
	{
		Destroy( transform.parent.gameObject );
		this.gameObject.active = false;
	}
	
	public virtual void setCurrectAnswer()
	{
		isCorrect = true;
	}
	
	public virtual void setGameMain( GameObject main )
	{
		gameMain = main;
					
		if( SMUtil.isONLINEGame() ) wGameMain = ((WSmartGameMain)gameMain.GetComponent(typeof(WSmartGameMain)));
	}
	
	public virtual void SetCoinCount( int count )
	{
		m_CoinCount = count;
		isCorrect = true;
	}
	public virtual void setGameOver()
	{
		isGameOver = true;
	}
}
