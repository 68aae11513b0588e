/*
 * Applies decal sets to the car body. Button index i maps to entry i of m_DecalStrings, which
 * ClearDecalStrings and AddDecalString fill, and m_CurDecal keeps the applied index, with -1
 * meaning none.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class DecalBtns : MonoBehaviour
{
	public		GameObject[]	m_DecalBtn;
	public		ArrayList		m_DecalStrings;
	public		KLoungeMain		m_KLoungeMain;
	public		Camera			m_UICamera;
	public		GameObject		m_OldSelectedBtn;
	public 		AudioClip		m_ButtonClickSound;
	public		GameObject 		m_DecalResetBtn;
	public		GameObject		m_DecalChangeBtn;
	
	public		int				m_CurDecal;

	public	DecalBtns()
	{
		m_DecalStrings = new ArrayList();
		m_CurDecal = -1;
	}
		
	public virtual void Show()
	{
		m_DecalResetBtn.SetActiveRecursively(true);
		m_DecalChangeBtn.SetActiveRecursively(true);
	}
	
	public virtual void Hide()
	{
		m_DecalResetBtn.SetActiveRecursively(false);
		m_DecalChangeBtn.SetActiveRecursively(false);
	}
	
	public virtual void OnBtnSelected(GameObject selectedBtn)
	{
		for(int i=0 ; i < m_DecalBtn.Length ; i++)
		{
			// A button with no matching string entry does nothing.
			if(  (m_DecalBtn[i] == selectedBtn )  && ( i <  m_DecalStrings.Count) )
			{
				DecalRenderer decalRen = (DecalRenderer)GameObject.FindWithTag("CarBody").GetComponent(typeof(DecalRenderer));
				// The same call ResetDecal makes before marking no decal applied.
				decalRen.setDecal(string.Empty, null);
				
				// Entry format: the text after the first '!' is a comma list of name:file pairs.
				// "x!a:b,c:d" loads "CarModel/decal/b" and "CarModel/decal/d" from Resources and
				// sets them under a and c.
				string[] vals = (( (String)m_DecalStrings[i]).Split('!')[1]).Split(',');
				for(int j=0 ; j < vals.Length ; j++)
				{
					string[] val = vals[j].Split(':');
					
					Texture decal = Resources.Load("CarModel/decal/"+val[1]) as Texture;						
					decalRen.setDecal(val[0],decal);
				}
				
				m_CurDecal = i;
				SMDebug.Log("m_CurDecal : " + m_CurDecal);
				break;
			}
		}
	}
	
	public virtual void ResetDecal()
	{
		DecalRenderer decalRen = (DecalRenderer)GameObject.FindWithTag("CarBody").GetComponent(typeof(DecalRenderer));
		decalRen.setDecal(string.Empty, null);
		
		m_CurDecal = -1;
	}
	
	public virtual void ClearDecalStrings()
	{
		m_DecalStrings.Clear();
	}
	
	public virtual void AddDecalString(string decalStr)
	{
		m_DecalStrings.Add( decalStr );
	}
	
	public virtual void Main () 
	{
	}
}
