using UnityEngine;

/// <summary>One stage button of a StageGroup: the stage it stands for, which the group sends to its main.</summary>
public class StageSelectBtn : MonoBehaviour
{
    public string m_StageName;
}
