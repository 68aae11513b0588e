/*
 * Forwards clicks on a car button to KCollectionMain with this button's car ID, and lets callers
 * show or hide its on-button and off-image objects.
 */
using UnityEngine;

public class ButtonCar : MonoBehaviour
{
    public KCollectionMain m_KCollection = null;
    public GameObject m_onButton = null;
    public GameObject m_offImage = null;
    public int m_CarID = 0;

    public void Start()
    {
        // When no reference is assigned, looks up the component on the object named Camera, which
        // OnClick then calls.
        if (m_KCollection == null)
            m_KCollection = (KCollectionMain)GameObject.Find("Camera").GetComponent(typeof(KCollectionMain));
    }

    public void OnClick()
    {
        m_KCollection.OnCarBtnClick(m_CarID);
    }

    public void SetOnButton(bool active)
    {
        if (m_onButton != null)
        {
            NGUITools.SetActive(m_onButton, active);
        }
    } 

    public void SetOffImage(bool active)
    {
        if (m_offImage != null)
        {
            NGUITools.SetActive(m_offImage, active);
        }
    }
}
