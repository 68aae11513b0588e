/*
 * Sends the three slider values to the tuning UI scaled to hue 0-360, saturation 0-100 and
 * brightness 0-100, and passes press and drag events on to the thumb object.
 */
using UnityEngine;
using System;
[Serializable]
public class SliderHSB : MonoBehaviour 
{
	
	public KLounge_TunningUI m_KLounge_TunningUI;
	public GameObject m_Tumb;
	public UISlider m_Slider_H;
	public UISlider m_Slider_S;
	public UISlider m_Slider_B;
	
	public virtual void Start()
	{
		
	}
	
	public virtual void OnSliderChange()
	{
		m_KLounge_TunningUI.OnHSBSliderDrag(m_Slider_H.sliderValue * 360, m_Slider_S.sliderValue * 100, m_Slider_B.sliderValue * 100);
	}
	
	public virtual void OnPress(bool pressed)
	{
		m_Tumb.SendMessage("OnPress", pressed);
	}
	
	public virtual void OnDrag(Vector2 delta)
	{
		m_Tumb.SendMessage("OnDrag", delta);
	}
}
