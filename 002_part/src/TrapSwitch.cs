/*
 * Acts as a trigger switch. Each time a collider tagged "Player" enters, it flips m_isRed and
 * swaps the main texture on the switch body and both lights to the red or blue set that matches
 * the new state. The value set in the inspector is the starting state, and every entry toggles it,
 * so entering twice restores the original look.
 */
using UnityEngine;

[System.Serializable]
public class TrapSwitch : MonoBehaviour
{
    public bool m_isRed;
    public GameObject m_SwitchObject;
    public GameObject m_SwitchLight1;
    public GameObject m_SwitchLight2;

    public Texture m_RedSwitchTexture;
    public Texture m_RedSwitchLight1Texture;
    public Texture m_RedSwitchLight2Texture;

    public Texture m_BlueSwitchTexture;
    public Texture m_BlueSwitchLight1Texture;
    public Texture m_BlueSwitchLight2Texture;

    public SwitchObjGroup m_RedGroup;
    public SwitchObjGroup m_BlueGroup;

    public void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            // Tests the state before the flip: red goes to blue, and anything else goes to red.
            if (m_isRed)    //turn to blue
            {
                m_isRed = false;
                // Renderer.material gives this renderer its own material instance, so only this
                // switch's visuals change.
                m_SwitchObject.renderer.material.SetTexture("_MainTex", m_BlueSwitchTexture);
                m_SwitchLight1.renderer.material.SetTexture("_MainTex", m_BlueSwitchLight1Texture);
                m_SwitchLight2.renderer.material.SetTexture("_MainTex", m_BlueSwitchLight2Texture);
            }
            else            //turn to red
            {
                m_isRed = true;
                m_SwitchObject.renderer.material.SetTexture("_MainTex", m_RedSwitchTexture);
                m_SwitchLight1.renderer.material.SetTexture("_MainTex", m_RedSwitchLight1Texture);
                m_SwitchLight2.renderer.material.SetTexture("_MainTex", m_RedSwitchLight2Texture);
            }
        }
    }
}
