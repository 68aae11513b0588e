/*
 * Drives the car paint panel: preset swatch buttons repaint the car body directly, and user swatch
 * buttons open a ColorPickup dialog for one numbered slot. Show must run before a selection,
 * because it caches the tune UI component that OnBtnSelected and OnPickupChange call. The picker
 * is given a 1-based slot number, and OnPickupChange reads it back. It then copies the resulting
 * body color into m_UserColVal and the matching swatch, and reports it to KLoungeMain. Body paint
 * is any material on the "CarBody"-tagged object whose name contains "Body".
 */
using System;
using UnityEngine;

[Serializable]
public class ColorBtns : MonoBehaviour
{
	public		GameObject[]	m_ColorBtn;
	public		Color[]			m_ColorVal;
	public		GameObject[]	m_UserColBtn;
	public		Color[]			m_UserColVal;
	public		Color[]			m_OrgColorVal;
	public		GameObject[]	m_BtnColorObjs;
	public		GameObject		m_ColorPickupDlg;
	public		GameObject		m_ColorChangeBtn;
	public		GameObject		m_ColorBaseBtn;
	public		GameObject		m_ColorResetBtn;
	public		Camera			m_UICamera;
	
	public		KLoungeMain		m_KLoungeMain;
	public		GameObject		m_OldSelectedBtn;
	public		AudioClip		m_ButtonClickSound;
	public		SharedData		m_SharedData;
	public		kRacingDB		m_Database;

	public		String			m_BtnName;

	public		KLounge_SubTuneUI m_KSUI;

	/// <summary>
	/// Stays null if Show has not run or "/HUD/TuneUI" does not exist.
	/// </summary>
	private		KLounge_SubTuneUI m_TuneUIComp;

	public virtual void Show() 
	{
		m_ColorPickupDlg.SetActiveRecursively(false);
		m_ColorResetBtn.SetActiveRecursively(false);
		m_ColorChangeBtn.SetActiveRecursively(true);
		m_ColorBaseBtn.SetActiveRecursively(true);
		
		if(GameObject.Find("/HUD/TuneUI") != null)
			m_TuneUIComp = GameObject.Find("/HUD/TuneUI").GetComponent(typeof(KLounge_SubTuneUI)) as KLounge_SubTuneUI;
		
	}

	public virtual void Hide()
	{
		this.gameObject.SetActiveRecursively(false);
		m_ColorPickupDlg.SetActiveRecursively(false);		
		m_ColorResetBtn.SetActiveRecursively(false);
		m_ColorChangeBtn.SetActiveRecursively(false);
		m_ColorBaseBtn.SetActiveRecursively(false);
		
	}

	/// <summary>
	/// Swaps the swatch panel for the picker: this panel and the base button go inactive, the
	/// dialog and reset button come up, and the change button stays active.
	/// </summary>
	public virtual void ShowPickupDlg()
	{
		// 320 화면 페인트에서 위에 스크롤 화살표 제거.
		m_KSUI.m_TouchScroll.HideArrows();
		
		this.gameObject.SetActiveRecursively(false);
		m_ColorBaseBtn.SetActiveRecursively(false);
		m_ColorPickupDlg.SetActiveRecursively(true);
		m_ColorResetBtn.SetActiveRecursively(true);
		m_ColorChangeBtn.SetActiveRecursively(true);
		
	}
	
	public virtual void OnBtnSelected(GameObject btn, Color color)
	{
		// User swatches are checked first; a match opens the picker for slot i+1, so the first
		// user button is slot 1.
		for(int i=0 ; i < m_UserColBtn.Length ; i++)
		{
			if(m_UserColBtn[i] == btn)
			{
				m_BtnName = ((ExText)m_UserColBtn[i].transform.parent.FindChild("txtDesc").gameObject.GetComponent(typeof(ExText)))._userStr;
				ShowPickupDlg();
				((ColorPickup)m_ColorPickupDlg.GetComponent(typeof(ColorPickup))).Initialize(i+1);
				m_TuneUIComp.setColorDepth(1);
				return;
			}
		}
		// A preset match paints every body material with the given color and records the preset's
		// description text in m_BtnName.
		for(int i=0 ; i < m_ColorBtn.Length ; i++)
		{	
			if(m_ColorBtn[i] == btn)
			{
				GameObject carBody = GameObject.FindWithTag("CarBody");
				for(int j=0 ; j < carBody.renderer.materials.Length ; j++)
				{
					if(carBody.renderer.materials[j].name.Contains("Body"))
							carBody.renderer.materials[j].color = color;
					m_BtnName = ((ExText)m_ColorBtn[i].transform.parent.FindChild("txtDesc").gameObject.GetComponent(typeof(ExText)))._userStr;
				}		
					
				break;
			}
		}
	}
	
	public virtual void OnPickupChange()
	{
		this.gameObject.SetActiveRecursively(true);
		m_ColorBaseBtn.SetActiveRecursively(true);
		m_ColorPickupDlg.SetActiveRecursively(false);
		m_ColorResetBtn.SetActiveRecursively(false);
		
		m_TuneUIComp.setColorDepth(0);
		
		// Back to zero-based: slot 1 becomes index 0.
		int curUserColBtn = ((ColorPickup)m_ColorPickupDlg.GetComponent(typeof(ColorPickup))).m_BtnNum - 1;
		GameObject carBody = GameObject.FindWithTag("CarBody");
		for(int j=0 ; j < carBody.renderer.materials.Length ; j++)
		{
			if(carBody.renderer.materials[j].name.Contains("Body"))
			{
				m_UserColVal[curUserColBtn] = carBody.renderer.materials[j].color;
				break;
			}
		}
				
		// Swatch objects for user slots start at index 4, so slot index 0 updates
		// m_BtnColorObjs[4]; KLoungeMain is given the 1-based slot again.
		m_BtnColorObjs[4 + curUserColBtn].renderer.material.SetColor("_Color", m_UserColVal[curUserColBtn] );
		SMDebug.Log("m_UserColVal[btnNum] : " + m_UserColVal[curUserColBtn]);
		m_KLoungeMain.UpdateUserColor(curUserColBtn + 1, m_BtnColorObjs[4 + curUserColBtn].renderer.material.color );
	}

	/// <summary>
	/// Returns the first body material's color, or new Color() with all channels zero if no
	/// material name contains "Body".
	/// </summary>
	public virtual Color GetCurCarColor()
	{
		Color curColor = new Color();
		GameObject carBody = GameObject.FindWithTag("CarBody");
		for(int j=0 ; j < carBody.renderer.materials.Length ; j++)
		{
			if(carBody.renderer.materials[j].name.Contains("Body"))
			{
				return carBody.renderer.materials[j].color;
			}
		}
		
		return curColor;
	}
	
	/// <summary>
	/// Expects at least three space-separated floats; "0.2 0.4 1" gives (0.2, 0.4, 1) with alpha
	/// forced to 1, applied to swatch idx.
	/// </summary>
	public virtual void SetColor(int idx, String colorStr)
	{
		Color color = new Color();
		
		string[] vals = colorStr.Split(' ');
	
		// type of compontents is float...
		color.a = 1;
		color.r = UnityScript.Lang.UnityBuiltins.parseFloat(vals[0]);
		color.g = UnityScript.Lang.UnityBuiltins.parseFloat(vals[1]);
		color.b = UnityScript.Lang.UnityBuiltins.parseFloat(vals[2]);
		
		m_BtnColorObjs[idx].renderer.material.SetColor("_Color",  color);
		
	}
	
	public virtual Color GetColor(int idx)
	{
		return m_BtnColorObjs[idx].renderer.material.color;
	}

	public virtual void Main () 
	{
	
	}
}
