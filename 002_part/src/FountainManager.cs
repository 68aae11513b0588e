/*
 * Runs fountain spray patterns: Start hooks two events onto the fountain clip, splits m_Pattern
 * into groups and steps, and begins each group at its first step. Each step starts the named
 * FountainGroup objects and schedules the next step after its delay through a coroutine, so every
 * group cycles on its own timer until the object is deactivated.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FountainManager : MonoBehaviour {
    public FountainGroup[] m_FountainGroups;
    /// <summary>
    /// Groups are separated by '/', steps by '|', and each step reads 'indices:seconds';
    /// '0,1,2,3:7' starts groups 0 to 3 and then waits 7 seconds.
    /// </summary>
    public string m_Pattern = @"0,1,2,3:7|0:7|1:7|2:7|3:7|0,1,2,3:7|1:7|2:7|3:7|0:7";
    public AnimationClip m_FountainAnim;
    
    [HideInInspector]public System.Collections.ArrayList m_PatternGroup = new System.Collections.ArrayList();
    public System.Collections.ArrayList m_PatternList = new System.Collections.ArrayList();

    public FountainManager()
    {
    }
    public void Start()
    {
        // The events call StartFountainEvt at 0.3 s and EndFountainEvt at 1.15 s on objects
        // playing this clip, which switches the collider layer of a Fountain during the spray.
        AnimationEvent fountainEvent = new AnimationEvent();
        fountainEvent.time = 0.3f;
        fountainEvent.functionName = "StartFountainEvt";        
        m_FountainAnim.AddEvent(fountainEvent);
        
        fountainEvent.time = 1.15f;
        fountainEvent.functionName = "EndFountainEvt";
        m_FountainAnim.AddEvent(fountainEvent);

        m_FountainAnim.wrapMode = WrapMode.Once;
        string[] groups = m_Pattern.Split('/');
        for (int n = 0; n < groups.Length; ++n)
        {
            System.Collections.ArrayList steps = new System.Collections.ArrayList();
            string[] stepTexts = groups[n].Split('|');
            for (int j = 0; j < stepTexts.Length; ++j)
                steps.Add(stepTexts[j]);
            
            m_PatternGroup.Add(steps);
        }
        for (int k = 0; k < m_PatternGroup.Count; k++)
        {
            ParsePattern(k, 0);
        }
    }
    public void ParsePattern(int groupIdx, int patternIdx)
    {
        string pattern = (m_PatternGroup[groupIdx] as System.Collections.ArrayList)[patternIdx] as string;
        string[] parts = pattern.Split(':');
        string[] groupIndices = parts[0].Split(',');
        for (int j = 0; j < groupIndices.Length; ++j)
        {
            m_FountainGroups[UnityScript.Lang.UnityBuiltins.parseInt(groupIndices[j])].SendMessage("StartAnimation");
        }
        string time = parts[1];
        // After the last step the index wraps to the first, so a pattern repeats without end.
        if (++patternIdx == (m_PatternGroup[groupIdx] as System.Collections.ArrayList).Count)
            patternIdx = 0;
        StartCoroutine(StartPattern(groupIdx, patternIdx, UnityScript.Lang.UnityBuiltins.parseFloat(time)));
    }

    public IEnumerator StartPattern(int groupIdx, int patternIdx, float time)
    {
        yield return new WaitForSeconds(time);
        ParsePattern(groupIdx, patternIdx);
    }

    public void StopFountain()
    {
        transform.gameObject.SetActiveRecursively(false);
    }
}
