/*
 * Lays out the race result screen. Start pins the OK button to the bottom-right of an
 * 800-unit-high view. SetRank fills one result bar per ranking entry, giving the local entry
 * m_ResultBarMe and the others successive m_ResultBarYou bars. The OK click is forwarded to the
 * object named "Main".
 */
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class GameResultGUI : MonoBehaviour
{
	public Camera m_GUICamera;
	public GameObject m_Title;
	public GameObject m_OKBtn;
	public GameObject m_OldSelectedBtn;
	public GameObject m_ResultBarMe;
	public GameObject[] m_ResultBarYou;
	public GameObject m_GameMain;
	public RankingBoard m_RankingBoard;
	public AudioClip m_ButtonClickSound;

	public virtual void  Start (){

		float screenW = Screen.width;
		float screenH = Screen.height;
		float ratio = screenW/screenH;
		
		// Half the view height; worldW scales it by aspect, so 1280x800 gives 400 and 640.
		float worldH = 800/2;
		float worldW = worldH * ratio;
		// Half the Background scale is the button's half-width, so the button's edge sits 20 units
		// in from the right edge.
		float pw = m_OKBtn.transform.FindChild("Background").localScale.x/2;
		float x = worldW - pw - 20;
		Vector3 okPos = m_OKBtn.transform.localPosition;
		okPos.x = x;
		m_OKBtn.transform.localPosition = okPos;
		float ph = m_OKBtn.transform.FindChild("Background").localScale.y/2;
		float y = -worldH + ph + 10;
		okPos = m_OKBtn.transform.localPosition;
		okPos.y = y;
		m_OKBtn.transform.localPosition = okPos;

		m_GameMain = GameObject.Find("Main");
	}

	public virtual void  OnOKBtnClick (){
		m_GameMain.SendMessage("GameSceneOver");
	}
	
	public virtual void  SetRank() {
		SharedData shared = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		object useWIFI = shared.getData("useWIFI");
		Rank[] rankTest = m_RankingBoard.rankTest;
		int youCounter = 0;
		float y_dis = 157;
		int curRank = 0;
		SharedData shared2 = (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		// In observer mode the first ranked entry is shown in the local bar.
		if(RuntimeServices.ToBool(shared2.getData("ObserverMode"))) rankTest[0].isLocal = true;
		for(int ii = 0; ii < rankTest.Length; ii ++)
		{
			GameObject bar = null;
			// Each non-local entry takes the next m_ResultBarYou slot, so the array needs one slot
			// per non-local entry.
			if(rankTest[ii].isLocal)
				bar = m_ResultBarMe;
			else
				bar = m_ResultBarYou[youCounter ++];
			int coin = rankTest[ii].getBeads();
			ResultBar resultBar = (ResultBar)bar.GetComponent(typeof(ResultBar));
			resultBar.SetName(rankTest[ii].rankTextComponent.text);
			resultBar.SetCoin(coin);
			if(rankTest[ii].carLogic != null)
				resultBar.SetCar(rankTest[ii].carLogic.m_CarType);
			else
				resultBar.SetCar(-1);
			if(RuntimeServices.ToBool(useWIFI))	
				resultBar.SetRank(curRank++);
			else
				resultBar.SetRank(curRank++);
			if(rankTest[ii].carLogic != null) {
				if(rankTest[ii].carLogic.m_SpeedGameRetire)
					resultBar.SetTime("Retire");
				else
				{
					float resultTime = rankTest[ii].carLogic.coinLapTime;
					int minute = (int)(resultTime/60);
					int second = (int)(resultTime%60);
					// Example: 83.456 s gives minute 1, second 23, hundredths 45, shown as
					// "01:23:45".
					int mSecond = (int)((resultTime - (minute * 60 + second)) * 100);
					resultBar.SetTime(string.Format("{0:00}:{1:00}:{2:00}", minute, second,mSecond));
				}
			}
			Vector3 img_pos = bar.transform.localPosition;
			img_pos.y = y_dis;
			bar.transform.localPosition = img_pos;
			// Bars stack downward from y=157 in 118-unit steps.
			y_dis -= 118;
		}
	}
}
