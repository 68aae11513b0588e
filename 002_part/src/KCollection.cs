/*
 * Shows a grid of car buttons for the current user and handles taps on them and on a back button.
 * Start reads the user name and database from the "/SharedData" object, queries that user's car
 * rows, sizes the camera and lays out the UI, then highlights the owned cars. A press raycasts
 * from the camera and records the hit object in m_OldSelectedBtn, enlarging it if it is the back
 * button or an owned car. The release acts on that same object and clears it: the back button
 * loads "KLounge", while an owned car first stores its model under "CarModel" and then loads
 * "KLounge".
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class KCollection : MonoBehaviour {
	public GameObject m_Button;
	public Camera m_Camera;
	public float[] m_OffsetX;
	public float[] m_On_OffsetY;
	public GameObject[] m_Cars;
	/// <summary>
	/// Holds the object pressed between onInputBegin and onInputEnded; while it is non-null,
	/// further presses are ignored.
	/// </summary>
	public GameObject m_OldSelectedBtn;
	public float halfHeight;
	public float halfWidth;
	public string query;
	/// <summary>
	/// Stays "testuser" unless SharedData holds a non-null "Name".
	/// </summary>
	private string userid = "testuser";
	private ArrayList m_MyCarInfoTbl;
	public kRacingDB m_Database;
	public GameObject m_Kcollection;
	public GameObject m_BackBtn;
	public SharedData m_SharedData;
	public string[] m_SpeedCarType;
	/// <summary>
	/// The order matters: the car table must be loaded before CarBtn reads it, and halfWidth and
	/// halfHeight must be set before uiPos reads them.
	/// </summary>
	public virtual void Start () {	
		GameObject sharedDataObj = GameObject.Find("/SharedData");
		m_SharedData = (SharedData) sharedDataObj.GetComponent(typeof(SharedData));
			m_Database = (kRacingDB) sharedDataObj.GetComponent(typeof(kRacingDB));
		if (m_SharedData.getData("Name") != null) userid = (string)m_SharedData.getData("Name");
		// Single quotes in the name are doubled so that the name stays inside the quoted SQL
		// literal.
		this.query = ((("SELECT * FROM main.carinfo_tbl WHERE userid = '" + userid.Replace("'", "''")) + "' "));
		m_MyCarInfoTbl = m_Database.excuteQuery(query, true);
		this.halfHeight = (Screen.height * 0.5f);
		this.halfWidth = (Screen.width * 0.5f);
		// An orthographic size equal to half the screen height in pixels makes one world unit
		// equal one pixel, so uiPos can place objects in pixel units.
		this.m_Camera.orthographicSize = (this.halfHeight);			
		this.uiPos();
		CarBtn();
	}
	public virtual void Update () {
		if (Input.GetMouseButtonDown(0))
			onInputBegin(Input.mousePosition);
		else if (Input.GetMouseButtonUp(0))
			onInputEnded(Input.mousePosition);
		// Escape acts as a release of the back button, so it takes the same path to "KLounge".
		if (Input.GetKey(KeyCode.Escape)) {
			SMDebug.Log("Back : KeyCode.Escape");
			m_OldSelectedBtn = m_Button;
			onInputEnded(Input.mousePosition);
		}
	}
	public virtual void onInputBegin (Vector2 inputPos) {
		if (m_OldSelectedBtn) return;
		RaycastHit hit = new RaycastHit(); 
		Ray ray = this.camera.ScreenPointToRay(inputPos);
		if (Physics.Raycast(ray, out hit)) {
			m_OldSelectedBtn = hit.collider.gameObject;
			// A hit on anything other than the back button or an owned car is still recorded, but
			// it is not enlarged.
			if (m_OldSelectedBtn == m_Button) {
				((Button) m_OldSelectedBtn.GetComponent(typeof(Button))).SetButtonScale(1.25f);
				m_Button.renderer.material.mainTextureOffset = new Vector2(0.84472656f, 0.7011719f);
			} else {
				Hashtable tmpRecord = null;
				for (var i = 0; i < m_MyCarInfoTbl.Count; i++) {
					tmpRecord = (Hashtable)m_MyCarInfoTbl[i];
					// Each row's "carid" is used as an index into m_Cars, and also into m_OffsetX,
					// m_On_OffsetY and m_SpeedCarType elsewhere, so every id must fit within all
					// four arrays.
					if (m_OldSelectedBtn == m_Cars[Convert.ToInt32(tmpRecord["carid"])])
						((Button) m_OldSelectedBtn.GetComponent(typeof(Button))).SetButtonScale(1.25f);
				}
			}
		}
	}
	public virtual void onInputEnded (Vector2 inputPos) {
		if (m_OldSelectedBtn) {
			if (m_OldSelectedBtn == m_Button) {
				m_Button.renderer.material.mainTextureOffset = new Vector2(0.84472656f, 0.8183594f);
				Application.LoadLevel("KLounge");
				((Button) m_OldSelectedBtn.GetComponent(typeof(Button))).SetButtonScale(1);
			} else {
				Hashtable tmpRecord = null;
				for (var i = 0; i < m_MyCarInfoTbl.Count; i++) {
					tmpRecord = (Hashtable)m_MyCarInfoTbl[i];
					if (m_OldSelectedBtn == m_Cars[Convert.ToInt32(tmpRecord["carid"])]) {
						// "CarModel" is set before the scene load so that the next scene can read
						// which car was chosen.
						m_SharedData.setData("CarModel",  m_SpeedCarType[Convert.ToInt32(tmpRecord["carid"])]);
						Application.LoadLevel("KLounge");
					}
				}										
				((Button) m_OldSelectedBtn.GetComponent(typeof(Button))).SetButtonScale(1);
			}
			m_OldSelectedBtn = null;
		}
	}
	/// <summary>
	/// Only cars with a row in the user's table have their texture offset changed; all other cars
	/// keep the offset set in the scene.
	/// </summary>
	public virtual void CarBtn () {
		Hashtable tmpRecord = null;
		for (var i = 0; i < m_MyCarInfoTbl.Count; i++) {
			tmpRecord = (Hashtable)m_MyCarInfoTbl[i];
			m_Cars[Convert.ToInt32(tmpRecord["carid"])].renderer.material.mainTextureOffset = new Vector2(m_OffsetX[Convert.ToInt32(tmpRecord["carid"])], m_On_OffsetY[Convert.ToInt32(tmpRecord["carid"])]);
		}
	}
	public virtual void uiPos () {
		// The header is anchored to the top-left corner. For example, on a 1280x720 screen x =
		// -640 + 150 = -490 and y = 360 - 66 = 294.
		this.SetLocalX(this.m_Kcollection, (-halfWidth + 34 + 116));
		this.SetLocalY(this.m_Kcollection, (halfHeight - 30 - 36));
		this.SetLocalX(this.m_BackBtn, (-halfWidth + 2 + 111));
		this.SetLocalY(this.m_BackBtn, (-halfHeight + 2 + 59));
		// The cars form two fixed rows of six at y = 108 and y = -108, with columns 198 units
		// apart from -495 to 495, and these positions do not depend on screen size.
		this.SetLocalX(this.m_Cars[2], (-495));
		this.SetLocalY(this.m_Cars[2], (108));
		this.SetLocalX(this.m_Cars[3], (-297));
		this.SetLocalY(this.m_Cars[3], (108));
		this.SetLocalX(this.m_Cars[6], (-99));
		this.SetLocalY(this.m_Cars[6], (108));
		this.SetLocalX(this.m_Cars[7], (99));
		this.SetLocalY(this.m_Cars[7], (108));
		this.SetLocalX(this.m_Cars[0], (297));
		this.SetLocalY(this.m_Cars[0], (108));
		this.SetLocalX(this.m_Cars[1], (495));
		this.SetLocalY(this.m_Cars[1], (108));
		this.SetLocalX(this.m_Cars[5], (-495));
		this.SetLocalY(this.m_Cars[5], (-108));
		this.SetLocalX(this.m_Cars[4], (-297));
		this.SetLocalY(this.m_Cars[4], (-108));
		this.SetLocalX(this.m_Cars[8], (-99));
		this.SetLocalY(this.m_Cars[8], (-108));
		this.SetLocalX(this.m_Cars[9], (99));
		this.SetLocalY(this.m_Cars[9], (-108));
		this.SetLocalX(this.m_Cars[10], (297));
		this.SetLocalY(this.m_Cars[10], (-108));
		this.SetLocalX(this.m_Cars[11], (495));
		this.SetLocalY(this.m_Cars[11], (-108));
	}
	/// <summary>
	/// Only the x value of the local position is replaced; y and z are kept.
	/// </summary>
	private void SetLocalX (GameObject target, float x) {
		Vector3 position = target.transform.localPosition;
		position.x = x;
		target.transform.localPosition = position;
	}
	private void SetLocalY (GameObject target, float y) {
		Vector3 position = target.transform.localPosition;
		position.y = y;
		target.transform.localPosition = position;
	}
}
