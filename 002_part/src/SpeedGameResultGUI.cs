/*
 * Shows a race result screen. Cars are queued in finishing order through AddRank, then SetRank
 * fills up to four bars: the player's car goes on its own bar and every other car takes the next
 * bar in order. Start pins the OK button to the bottom-right corner and finds the "Main" object,
 * which gets GameSceneOver when OK is clicked.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SpeedResultRank
{
	public GameObject car;
}

[System.Serializable]
public class SpeedGameResultGUI : MonoBehaviour {
	
	
	public Camera						m_GUICamera;
		
	public GameObject m_Title;
	public GameObject m_OKBtn;
	public GameObject m_OldSelectedBtn;
	
	public GameObject				m_ResultBarMe;
	public GameObject[]				m_ResultBarYou;
	
	public GameObject				m_GameMain;
	
	public ArrayList				m_SpeedResultRank = new ArrayList();

	public AudioClip	m_ButtonClickSound;
	// Use this for initialization
	void Start () {
		float realWidth = Screen.width;
		float realHeight = Screen.height;
		float ratio = realWidth / realHeight;
		
		int cameraSize = 400;
		float cameraWidth = cameraSize * ratio;
		
		// The camera's half-height is taken as 400 units, so the half-width scales with the aspect
		// ratio. For example, 16:9 gives about 711, and the button sits 20 units in from that
		// edge.
		float x = cameraWidth - (m_OKBtn.transform.FindChild("Background").localScale.x*0.5f) - 20;
		Vector3 tPos = m_OKBtn.transform.localPosition;
		tPos.x = x;
		m_OKBtn.transform.localPosition = tPos;
		
		float y = -cameraSize + (m_OKBtn.transform.FindChild("Background").localScale.y*0.5f) + 10;
		tPos = m_OKBtn.transform.localPosition;
		tPos.y = y;
		m_OKBtn.transform.localPosition = tPos;
		
		
		
		
		m_GameMain = GameObject.Find("Main");
	}
	
	
	void OnOKBtnClick(GameObject btn)
	{
		if(btn == m_OKBtn)
		{
			m_GameMain.SendMessage("GameSceneOver");
			
		}
	}
	
	public void SetRank()
	{
		int resultIndex = 0;
		float barY = 157;
		
		bool isNetwork = SMUtil.isNetworkGame();
		
		for(int i=0 ;i<4 ; ++i)
		{
			// Each of the four slots with no recorded car hides one unused opponent bar.
			if(i >= m_SpeedResultRank.Count)
			{
				if(resultIndex < m_ResultBarYou.Length)
				{
					m_ResultBarYou[resultIndex++].SetActiveRecursively(false);

				}
				continue;
			}
			
			GameObject resultObj = null;

			object myCar = null;

			
			
			// Whether the network or the local game component supplies the player's car is chosen
			// on every call.
			if(isNetwork)
			{
				myCar = ((WSpeedGameMain)m_GameMain.GetComponent(typeof(WSpeedGameMain))).myCar;
			}
			else
			{
				myCar = ((SpeedGameMain)m_GameMain.GetComponent(typeof(SpeedGameMain))).myCar;
			}

			if(Equals((m_SpeedResultRank[i] as SpeedResultRank).car, myCar))
			{
				resultObj = m_ResultBarMe;
			}
			else
			{
				resultObj = m_ResultBarYou[resultIndex++];
			}

			// Bars are only switched on while this screen itself is active.
			if(this.gameObject.active)
			{
				resultObj.SetActiveRecursively(true);
			}
			
			ResultBar resultBar = (ResultBar)resultObj.GetComponent(typeof(ResultBar));
			
			// 이름 세팅
			resultBar.SetName((m_SpeedResultRank[i] as SpeedResultRank).car.transform.parent.name);
			// 랭크 세팅
			resultBar.SetRank(i);
			
			CarGameLogic carLogic = (CarGameLogic)(m_SpeedResultRank[i] as SpeedResultRank).car.GetComponent(typeof(CarGameLogic));
			// 차종 세팅 
			resultBar.SetCar(carLogic.m_CarType);
			
			// 시간세팅
			if(carLogic.m_SpeedGameRetire)
				resultBar.SetTime("Retire");
			else
			{
				float totalTime = carLogic.totalLapTime;
				int minute = (int)(totalTime/60.0f);
				int second = (int)(totalTime%60.0f);
				// This is hundredths of a second, truncated: 75.42 s gives 01:15 and then about
				// 42.
				int millsec = (int)((totalTime - (minute*60+second))*100);
				
				resultBar.SetTime(string.Format("{0:00}:{1:00}:{2:00}",minute,second,millsec));
			}
			
			Vector3 barPos = resultObj.transform.localPosition;
			barPos.y = barY;
			resultObj.transform.localPosition = barPos;
			// Bars stack downward from 157 in steps of 118: 157, 39, -79, -197.
			barY -= 118;
		}
	}
	
	/// <summary>
	/// The order of calls sets the rank, because SetRank uses the list index.
	/// </summary>
	public void AddRank(GameObject car)
	{
		SpeedResultRank tSpeedResultRank = new SpeedResultRank();
		tSpeedResultRank.car = car;
		m_SpeedResultRank.Add(tSpeedResultRank);
	}
	
	void Main () {
	
	}
}
