using UnityEngine;
using System.Collections;

[System.Serializable]
public class FountainManager : MonoBehaviour {
    public FountainGroup[] m_FountainGroups;
    /// <summary>
    /// Groups are split by '/' and steps by '|'. Each step is comma-separated group indices, a
    /// colon, then the seconds until the next step.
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
        // Events at 0.3 s and 1.15 s call the Fountain start and end handlers on objects playing
        // this clip.
        AnimationEvent start = new AnimationEvent();
        start.time = 0.3f;
        start.functionName = "StartFountainEvt";        
        m_FountainAnim.AddEvent(start);
        
        start.time = 1.15f;
        start.functionName = "EndFountainEvt";
        m_FountainAnim.AddEvent(start);

        m_FountainAnim.wrapMode = WrapMode.Once;
        string[] mArr = m_Pattern.Split('/');
        for (int n = 0; n < mArr.Length; ++n)
        {
            System.Collections.ArrayList mPatternList = new System.Collections.ArrayList();
            string[] Arrfountain = mArr[n].Split('|');
            for (int j = 0; j < Arrfountain.Length; ++j)
                mPatternList.Add(Arrfountain[j]);
            
            m_PatternGroup.Add(mPatternList);
        }
        // Each pattern group runs its own loop of coroutines, independent of the others.
        for (int k = 0; k < m_PatternGroup.Count; k++)
        {
            ParsePattern(k, 0);
        }
    }
    public void ParsePattern(int groupIdx, int patternIdx)
    {
        string pattern = (m_PatternGroup[groupIdx] as System.Collections.ArrayList)[patternIdx] as string;
        string[] fountains = pattern.Split(':');
        string str = fountains[0];
        string[] ArrS = str.Split(',');
        for (int j = 0; j < ArrS.Length; ++j)
        {
            // Each index is used directly into m_FountainGroups, so it must be below that array's
            // length.
            m_FountainGroups[UnityScript.Lang.UnityBuiltins.parseInt(ArrS[j])].SendMessage("StartAnimation");
        }
        string time = fountains[1];
        // Wraps to the first step after the last one. The loop runs until StopFountain deactivates
        // the object.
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
