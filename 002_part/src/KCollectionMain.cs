/*
 * Builds a car gallery screen. On Start it reads the user name from the shared data object,
 * fetches that user's car list from the database component, and lights up the buttons whose car
 * IDs the user owns. Clicking a car stores its ID as GalleryId and loads KLounge, while Back loads
 * KLounge without storing anything.
 */
using UnityEngine;
using System.Collections;

public class KCollectionMain : MonoBehaviour {

	public ButtonCar[] m_CarBtns;
	public int[] m_CarID;
	public SharedData m_SharedData;
	public kRacingDB m_Database;	
	public string m_UserID;
	
	private ArrayList m_Carinfo_tbl = null;
	
	public virtual void Start () {
		LoadDB();
		InitCarBtns(m_Carinfo_tbl);
	}	
	
	public virtual void LoadDB()	{
		GameObject sharedData = GameObject.Find("/SharedData");
		m_SharedData = (SharedData)sharedData.GetComponent(typeof(SharedData));
		m_Database = (kRacingDB)sharedData.GetComponent(typeof(kRacingDB));
		m_UserID = (string)m_SharedData.getData("Name");			
		m_Carinfo_tbl = m_Database.GetCarInfo(m_UserID);
	}	

	public virtual void InitCarBtns(ArrayList carinfo_tbl) {
		int carCount = carinfo_tbl.Count;
		
		for (int i = 0; i < carCount; i++) {
			Hashtable oneCarInfo = (Hashtable)carinfo_tbl[i];
			int myCarID = (int)oneCarInfo["carid"];
			bool isMyCar = false;
			int index = -1;
			
			for (int j = 0; j < m_CarBtns.Length; j++) {
				// Button IDs are copied from m_CarID by position, and every button is reset to off
				// only while handling the first car. With an empty car list the buttons keep their
				// inspector state, and m_CarID needs at least as many entries as m_CarBtns.
				if (i == 0) {
					m_CarBtns[j].m_CarID = m_CarID[j];
					m_CarBtns[j].SetOnButton(false);
				}
				
				if (myCarID == m_CarBtns[j].m_CarID) {
					isMyCar = true;
					index = j;	
				}
			}
			
			// When several buttons share the same ID, only the last one is lit.
			if(index > -1) {
				m_CarBtns[index].SetOnButton(isMyCar);
				m_CarBtns[index].SetOffImage(!isMyCar);
			}
		}
	}
	
	public virtual void OnCarBtnClick(int carID) {
		m_SharedData.setData("GalleryId", carID);
		Application.LoadLevel("KLounge");						
	}

	public virtual void OnBackBtnClick() { 
    	Application.LoadLevel("KLounge");
	}
	
	/**
	 Key 입력 처리 
	 **/	
	public virtual void Update() 
	{
		if (Input.GetKeyUp(KeyCode.Escape)) 
		{
			SMDebug.Log("Back : KeyCode.Escape");
		    GameObject obj = SMUtil.escapeKey();
		
			if ( null == obj ) {
			    obj = SMUtil.findObjByName("OK", false); 
			    if( null != obj ) { obj.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); }
			    
			    if( null == obj )  {
				     SMDebug.Log("No button to process!"); 
			     }     
			}   
		}
	}	
}
