/*
 * Plays the animation of each listed fountain once, so the whole group sprays together when
 * StartAnimation is sent.
 */
using UnityEngine;

[System.Serializable]
public class FountainGroup : MonoBehaviour {
    public GameObject[] m_FountainGroup;
    public FountainGroup()
    {
    }
    public void StartAnimation()
    {
        for (int i = 0; i < m_FountainGroup.Length; ++i)
        {
            m_FountainGroup[i].animation.Play();
            m_FountainGroup[i].animation.wrapMode = WrapMode.Once;
        }
    }
}
