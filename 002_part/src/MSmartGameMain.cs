using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Main of a quiz mission ("MSmart"): the quiz race with a goal, m_MissionGoal of m_MissionType:
/// "coin" coins from answers, "steal" coins stolen, "hit" rear-end hits. mission_tbl holds no goal
/// (its clear_desc is only the text shown while loading), so the goal is set on the scene's script.
/// Reaching the goal ends the race; the mission (SharedData "MissionNo") is kept as passed or failed.
/// </summary>
public class MSmartGameMain : SmartGameMain
{
	public int m_MissionNo;
	public string m_MissionType = "coin";
	public int m_MissionGoal = 7;
	public int m_MissionCount;
	public bool m_MissionPassed;

	public override void Awake()
	{
		base.Awake();
		m_MissionNo = Convert.ToInt32(sharedData.getData("MissionNo"));
		// Only the player's own rear-end hits count (CarGameLogic calls HitUpdate for them).
		myCarLogic.m_MissionHit = m_MissionType.Equals("hit");
	}

	public virtual void HitUpdate(ContactPoint contact)
	{
		if(m_MissionType.Equals("hit"))
			MissionCount(1);
	}

	/// <summary>
	/// The player's coin change by a rear-end hit: +1 stolen, -1 lost.
	/// </summary>
	public virtual void SteelCoin(int num)
	{
		if(m_MissionType.Equals("steal") && num > 0)
			MissionCount(num);
	}

	public virtual void AnswerCoin(int count)
	{
		if(m_MissionType.Equals("coin"))
			MissionCount(count);
	}

	public virtual void MissionCount(int count)
	{
		m_MissionCount += count;
		if(m_MissionCount >= m_MissionGoal)
			CalldGameClear(true);
	}

	/// <summary>
	/// The race ends (goal reached or a car has seven coins): the mission passes when the goal is
	/// reached, or in a coin mission when the player's car cleared the race.
	/// </summary>
	public override void CalldGameClear(bool isMyCar)
	{
		if(gameOver)
			return;
		m_MissionPassed = m_MissionCount >= m_MissionGoal || (m_MissionType.Equals("coin") && isMyCar);
		kRacingDB db = (kRacingDB)sharedData.GetComponent(typeof(kRacingDB));
		if(m_MissionPassed)
			db.MissionPassed((string)sharedData.getData("Name"), m_MissionNo);
		else
			db.MissionFailed((string)sharedData.getData("Name"), m_MissionNo);
		base.CalldGameClear(m_MissionPassed);
	}
}
