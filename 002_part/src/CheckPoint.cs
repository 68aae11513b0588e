using UnityEngine;

/// <summary>
/// Counts laps and wrong-way driving; m_Next lists the checkpoints allowed right after this one.
/// </summary>
public class CheckPoint : MonoBehaviour
{
	public bool startPoint = false;
	public GameObject[] m_Next;
	public bool m_Crossroads = false;
	
	public virtual void OnTriggerEnter (Collider other)
	{
        bool b_startpoint = true;
		if(!other.CompareTag("Player"))
			return;
	
		// 체크포인트를 받은게 CarGameLogic일 경우
		CarGameLogic gameLogic = (CarGameLogic)other.transform.parent.transform.parent.gameObject.GetComponent(typeof(CarGameLogic));
		if(null == gameLogic)
		{
			SMDebug.LogWarning("don't have CarGameLogic! : ");
		}
		else
		{
			CarControl carControl = (CarControl)other.transform.parent.transform.parent.gameObject.GetComponent(typeof(CarControl));
			// The last touched checkpoint becomes the position used to reset a flipped car.
			carControl.m_FlipCarPosition = gameObject.transform.position;
			
			GameObject passedCheckpoint = gameLogic.getPassedCheckPoint();
			
			// 지나온 체크포인트가 현재와 다르거나 없을 때, 만약 현재 체크포인트가 이전체크포인트와 같다면, 자동차가 후진했다는 증거
			if(passedCheckpoint == gameObject || passedCheckpoint == null)
			{
				gameLogic.setReverseDirCheckPoint(gameObject);
				return;
			}

			GameObject[] objects = ((CheckPoint)passedCheckpoint.GetComponent(typeof(CheckPoint))).m_Next;
			
			bool isPass = false;
			
			foreach(GameObject next in objects)
			{
				if(next == gameObject)
				{
					isPass = true;
					break;
				}
			}
			
			if(isPass)
			{
			    // b_startpoint is always true, so only the start point counts a lap and resets the
			    // checkpoint counter.
			    if (b_startpoint == startPoint) // NOTE: 한국팀의 요청으로 m_Crossroads 변수사용을 중단
				{
					gameLogic.increaseLapCount();
					gameLogic.checkpoint = 0;
				}
				else
					gameLogic.checkpoint++;
	
				// 체크포인트를 지나갔다는 정보를 업데이트
				gameLogic.setPassedCheckPoint(gameObject);
			}
			// 지나온 체크포인트의 다음 체크포인트가 아닐때는 후진!
			else
			{
				gameLogic.setReverseDirCheckPoint(gameObject);
			}
		}
	}
}
