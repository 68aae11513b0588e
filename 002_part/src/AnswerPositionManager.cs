/*
 * Chooses where answer boxes are placed. Each m_Pattern entry is a comma-separated list of indices
 * into m_AnswerPostions. GetPositions uses the index set by SetPatternIndex, or a random pattern
 * while it is -1, and returns the world positions of the listed points. GetShieldPositions reads
 * the m_ShieldPattern entry at the same index, so it must follow GetPositions, and it returns null
 * when that entry is empty.
 */
using UnityEngine;
using System;

[Serializable]
public class AnswerPositionManager : MonoBehaviour
{
	public GameObject[] m_AnswerPostions;
	public string[] m_Pattern;
	public string[] m_ShieldPattern	;
	public string[] m_CurPattern;
	public string[] m_CurShieldPattern;
	
	private int		m_PatternIdx	; 
	private int		m_CurPatternIdx	; 
	
	public AnswerPositionManager()
	{
		// An index of -1 means no fixed pattern, so GetPositions picks one at random.
		m_PatternIdx = -1;
		m_CurPatternIdx = -1;		
	}
	
	public virtual string[] GetPattern()
	{
		return m_CurPattern;
	}
	
	/// <summary>
	/// This returns a local position, while GetPositions and GetShieldPositions return world
	/// positions.
	/// </summary>
	public virtual Vector3 GetPosition( int idx )
	{
		return m_AnswerPostions[idx].transform.localPosition;
	}
	
	public virtual int GetPositionNum()
	{
		return m_AnswerPostions.Length;
	}
	
	public virtual string[] GetShieldPattern()
	{
		return m_CurShieldPattern;
	}
	
	public virtual void SetPatternIndex( int idx )
	{
		m_PatternIdx = idx; 
	}
	
	public virtual int[] GetEachPatternSize()
	{
		int[] elementSize = new int[m_Pattern.Length];
		int length = m_Pattern.Length;
		// Counts the points in each pattern; for example "0,3,5" gives 3.
		for( int i = 0; i < length ; i++ ) elementSize[i] = m_Pattern[i].Split(","[0]).Length;
		return elementSize;		
	}
	
	public virtual Vector3[] GetPositions()
	{
		int randPattern = 0;
		if( -1 == m_PatternIdx )
		{
			// With int arguments Random.Range excludes the upper bound, so the result lies between
			// 0 and Length-1.
			randPattern = UnityEngine.Random.Range( 0, m_Pattern.Length );
			m_CurPatternIdx = randPattern;
		}
		else
		{
			randPattern = m_PatternIdx;
			m_CurPatternIdx = randPattern;			
		}
		
		m_CurPattern = m_Pattern[randPattern].Split(","[0]);
		Vector3[] position = new Vector3[m_CurPattern.Length];
		for(int i = 0 ; i < m_CurPattern.Length ; i++ )
		{
			position[i] = m_AnswerPostions[UnityScript.Lang.UnityBuiltins.parseInt(m_CurPattern[i])].transform.position;
		}
		
		return position;	
	}
	
	public virtual Vector3[] GetShieldPositions()
	{
		if( (m_ShieldPattern[m_CurPatternIdx] == null) ||(m_ShieldPattern[m_CurPatternIdx].Length == 0) )
		{
			return null;
		}
		else
		{
			m_CurShieldPattern = ( m_ShieldPattern[m_CurPatternIdx].Split(","[0]) );
			Vector3[] position = new Vector3[ m_CurShieldPattern.Length ];
			for( int i = 0 ; i < m_CurShieldPattern.Length ; i++ )
			{
				position[i] = m_AnswerPostions[UnityScript.Lang.UnityBuiltins.parseInt( m_CurShieldPattern[i] )].transform.position;
			}
			
			return position;	
		}
		
	}
	
}
