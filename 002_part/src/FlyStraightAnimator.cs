/*
 * Moves the object in a straight line between two local positions over a set time; Set starts a
 * fresh flight, Reset redirects one in progress, and isFinish stops updates at the end.
 */
using UnityEngine;

[System.Serializable]
public class FlyStraightAnimator : MonoBehaviour {

	// 시작 위치
	public Vector3 StartPos;
	
	// 도착지점
	public Vector3 EndPos;
	
	// 시작시간
	public float StartTime;
	
	// 애니메이션 시간
	public float AnimTime;

	// Finish
	public bool isFinish = true;
	
	public void FixedUpdate ()
	{
		if(isFinish)
			return;
		
		StartTime += Time.deltaTime;
		
		if(StartTime >= AnimTime)
		{
			StartTime = AnimTime;
			isFinish = true;	// Finish
		}
		
		Vector3 NewPos = Vector3.Lerp(StartPos, EndPos, (StartTime/AnimTime));
		transform.localPosition = NewPos;
	}
	
	public void Set(Vector3 startPos, Vector3 endPos, float time)
	{
		StartPos = startPos;
		EndPos = endPos;
		AnimTime = time;	

		StartTime = 0;
		
		isFinish = false;
	}
	
	public void Reset(Vector3 endPos, float time)
	{
		StartPos = transform.localPosition;
		EndPos = endPos;
		
		// The unused time is kept and the new time added: with 2 s total, 0.5 s elapsed and time
		// 1, the new flight lasts 2.5 s.
		AnimTime = (AnimTime - StartTime) + time;
		
		StartTime = 0;
		
		SMDebug.Log("AnimTime : " + AnimTime);
		
		isFinish = false;
	}
}
