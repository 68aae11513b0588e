/*
 * Switches the linked collider object to layer 0 while the fountain sprays and to layer 13
 * afterward, called by animation events.
 */
using UnityEngine;

[System.Serializable]
public class Fountain : MonoBehaviour {
    public GameObject m_FountainColliderObject;
    public Fountain()
    {
    }
    public void StartFountainEvt()
    {
        m_FountainColliderObject.layer = 0;
    }
    public void EndFountainEvt()
    {
        m_FountainColliderObject.layer = 13;
    }
}
