/*
 * Scales a GUI object to the screen when it wakes, and lets the GUI hide and later restore its
 * whole child tree. Awake compares the screen with a 1280x800 reference, times m_AlignOffset. Hide
 * fills m_RememberObjects through AddAllChild, and Show replays that list, so Show relies on a
 * prior Hide.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class RememberObject
{
	public GameObject gameObject;
	public bool active;
	public RememberObject(GameObject obj,bool isActive)
	{
		gameObject = obj;
		active = isActive;
	}
};

////////////////////////////////////
// GameGUI class
// - Common class for GUI components
////////////////////////////////////
[System.Serializable]
public class GameGUI : MonoBehaviour
{
	public ArrayList m_RememberObjects = new ArrayList();
	public bool m_IsChangeScreenRatio = true;
	public UIRoot m_UIRoot;
	
	public enum AlignType 	{ width,height,both};
	public AlignType m_AlignType = AlignType.height;
	public float m_AlignOffset = 0.9f;

	public virtual void  Awake (){

		if(m_IsChangeScreenRatio)
		{
			float scaledWidthRatio = 0;
			float scaledHeightRatio = 0;
			
			if(m_AlignType == AlignType.height)
			{
				// Example: an 864-pixel-high screen gives 864/800*0.9 = 0.972 on both axes, so the
				// scale stays uniform.
				scaledWidthRatio = UnityBuiltins.parseFloat(Screen.height)/800 * m_AlignOffset;
				scaledHeightRatio = UnityBuiltins.parseFloat(Screen.height)/800 * m_AlignOffset;
			}
			else if(m_AlignType == AlignType.width)
			{
				scaledWidthRatio = UnityBuiltins.parseFloat(Screen.width)/1280 * m_AlignOffset;
				scaledHeightRatio = UnityBuiltins.parseFloat(Screen.width)/1280 * m_AlignOffset;
			}
			else if(m_AlignType == AlignType.both) 
			{
				scaledWidthRatio = UnityBuiltins.parseFloat(Screen.width)/1280 * m_AlignOffset;
				scaledHeightRatio = UnityBuiltins.parseFloat(Screen.height)/800 * m_AlignOffset;
			}
			
			if(m_UIRoot!=null )
			{
				// With a non-Flexible UIRoot, or with no UIRoot, the scale is applied only when
				// the width ratio exceeds 1, so smaller screens keep the authored size; Flexible
				// roots take the ratio either way.
				if(m_UIRoot.scalingStyle != UIRoot.Scaling.Flexible) 
				{
					if(scaledWidthRatio > 1) transform.localScale = new Vector3(scaledWidthRatio,scaledHeightRatio,1);
				}
				else transform.localScale = new Vector3(scaledWidthRatio,scaledHeightRatio,1);
			}
			else
			{
				if(scaledWidthRatio > 1) transform.localScale = new Vector3(scaledWidthRatio,scaledHeightRatio,1);
			}
		}
	}

	/// <summary>
	/// The list is cleared first, so each Hide must be followed by Show. A second Hide would record
	/// the already-inactive states. Children are hidden before their parents, so each state is read
	/// while the objects above it are still active.
	/// </summary>
	public virtual void  Hide (){
		m_RememberObjects.Clear();
		AddAllChild (transform);
		int size = m_RememberObjects.Count;
		for(int i = size - 1;i >= 0;i--)
		{
			(m_RememberObjects[i] as RememberObject).active = (m_RememberObjects[i] as RememberObject).gameObject.active;
			(m_RememberObjects[i] as RememberObject).gameObject.active = false;
		}
	}
	
	/// <summary>
	/// Depth-first pre-order: each child is added before its own children, which is why Hide's
	/// reverse loop reaches children first.
	/// </summary>
	public virtual void  AddAllChild ( Transform parent  ){
		int count = parent.GetChildCount();
		for(int i =0;i<count;i++)
		{
			Transform child = parent.GetChild(i);
			m_RememberObjects.Add (new RememberObject(child.gameObject ,child.gameObject.active ));
			if(child.GetChildCount() > 0) AddAllChild(child);
		}
	}
	
	public virtual void  Show (){
		int size = m_RememberObjects.Count;
		// Forward order reactivates parents before their children.
		for(int i = 0;i < size;i++)
		{
			(m_RememberObjects[i] as RememberObject).gameObject.active = (m_RememberObjects[i] as RememberObject).active;
		}
	}
	
}
