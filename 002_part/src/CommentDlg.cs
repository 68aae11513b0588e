/*
 * A dialog offering a comment bonus. OK asks the SMwww component to request it, naming
 * showCommentResultCB as the callback, and Cancel or Escape hides the dialog. On result "1" it
 * opens the store, then credits 3000 kpoint locally and on the KPoint label. Start must run before
 * a result arrives, because it fetches the SharedData used there.
 */
using System;
using System.Collections;
using UnityEngine;


[Serializable]
public class CommentDlg : MonoBehaviour
{
	private GameObject m_CommentOKBtn;
	private GameObject m_CommentCancelBtn;
	
	private SharedData m_SharedData;
	private SMwww smwww ;
	
	private GameObject m_CommentResultDlg;

	public virtual void Awake()
	{
		// GameObject.Find returns only active objects, so the hierarchy is activated briefly to
		// locate the two buttons, and the dialog then starts hidden.
		gameObject.SetActiveRecursively(true);
		
		m_CommentOKBtn	= GameObject.Find("CommentOK");
		m_CommentCancelBtn = GameObject.Find("CommentCancel");
		
		gameObject.SetActiveRecursively(false);
		
		if(null==smwww)
			smwww = (SMwww)gameObject.AddComponent(typeof(SMwww));
		
	}
	
	// Use this for initialization
	public virtual void Start ()
	{
		GameObject sharedDataObj = GameObject.Find("/SharedData");
		m_SharedData = (SharedData)sharedDataObj.GetComponent(typeof(SharedData));
	}
	
	public virtual Boolean isShow()
	{
		return gameObject.active;
	}
	
	public virtual void show()
	{
		gameObject.SetActiveRecursively(true);
	}
	
	public virtual void hide()
	{
		// Does nothing once the object has been destroyed, since Unity objects then test as false.
		if(gameObject)
			gameObject.SetActiveRecursively(false);
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			hide();
		}
	}
	
	public virtual void returnFromStore()
	{
		
		if(null==m_CommentResultDlg)
			m_CommentResultDlg = SMUtil.MakeDlg("CommentResultDlg");

		if(null==m_CommentResultDlg)
			SMDebug.LogError("CommentResultDlg Not EXIST!");			
		else
			m_CommentResultDlg.SetActiveRecursively(true);
			
			
		// Reads kpoint from UserInfo, adds 3000, and writes the total to the local database under
		// the player name.
		Hashtable userinfo = (Hashtable)(m_SharedData.getData("UserInfo") ) ;
		int kpoint = Convert.ToInt32(userinfo["kpoint"]);
		kpoint += 3000 ;

		String id = (String)(m_SharedData.getData("Name") ) ;
		kRacingDB kracingDB = (kRacingDB)m_SharedData.GetComponent(typeof(kRacingDB));
		kracingDB.UpdateKPoint(id, kpoint); // update local db
		

		// Set Kpoint Text...
		GameObject obj = GameObject.Find("KPoint");
		if(null!=obj)
		{
			UILabel kpointUILabel = (UILabel)obj.GetComponent(typeof(UILabel));
			if(null!=kpointUILabel)
			{
				kpointUILabel.text = kpoint.ToString();
				SMDebug.Log("KPoint is updated:"+ kpoint.ToString());
			}
			else
				SMDebug.LogWarning("KPoint/UILabel does not exist!");
		}
		else
			SMDebug.LogWarning("KPoint does not exist!");
		
		hide();		
	}
	
	public virtual void showCommentResultCB(String result)
	{
		// Keeps the text before the first ':' and then before the first ';', so "1;abc:x" becomes
		// "1".
		String strResult =  result.Split(':')[0];
		strResult = strResult.Split(';')[0];
		SMDebug.Log("showCommentResultCB() : " + strResult);
		if(strResult.Equals("1")) // successfully paied!
		{
			smwww.gotoStore();
			returnFromStore();
		}
		else if(strResult.Equals("0")) // Already Paied!
		{
			SMDebug.Log("comment bonus is already paied!");
			hide();
		}
		else
		{
			SMDebug.LogError("Not defined error in showCommentResultCB()!");
			hide();
		}
	}
	
	public virtual void OnBtnClick(GameObject btn)
	{
		if(btn == m_CommentOKBtn)
		{
			if(smwww)
				smwww.setCommentBonus(this.gameObject, "showCommentResultCB");
			else
				SMDebug.LogError("SMWWW is NULL! in comment Dialog");
		}
		else if(btn == m_CommentCancelBtn)
		{
			hide();				
		}
	}	

	public virtual void Main () 
	{
	}
}
