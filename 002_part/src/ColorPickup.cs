/*
 * Lets the player set the car body color with three slider bars read as hue, saturation and value.
 * Initialize must be called first. It stores the starting color, taken from shared data key
 * "UserColor" plus the slot number or else from the body material, and places the bars via
 * ConvertRGB2HSV. Update feeds the first touch into a begin/move/end sequence: a raycast picks a
 * bar, the touch drags it, and on release the three bar values are converted back to RGB and
 * painted onto every body material. ConvertOrgColor restores the stored starting color the same
 * way.
 */
using System;
using UnityEngine;

[Serializable]
public class ColorPickup : MonoBehaviour
{
	public		GameObject m_HUE;
	public		GameObject m_Saturation;
	public		GameObject m_Brightness;
	
	public		Camera			m_UICamera;
	public		GameObject		m_OldSelectedBtn;
	public		Vector2			m_OldMousePos;
	public		Color			m_OrgColor;
	/// <summary>
	/// 1-based slot number from ColorBtns; it also forms the shared data key.
	/// </summary>
	public		int				m_BtnNum;
	public		AudioClip		m_ButtonClickSound;
	public		KLoungeMain		m_KLoungeMain;
	public		SharedData		m_SharedData;

	// Use this for initialization
	public virtual void Initialize (int btnNum)
	{
		m_BtnNum = btnNum;
		GameObject sharedDataObj = GameObject.Find("/SharedData");
		m_SharedData = (SharedData)sharedDataObj.GetComponent(typeof(SharedData));
		if( !(m_SharedData.getData("UserColor" + m_BtnNum) == null) )
		{
			m_OrgColor = (Color)m_SharedData.getData("UserColor" + m_BtnNum);
			ConvertRGB2HSV(m_OrgColor);
		}
		else
		{
			GameObject carBody = GameObject.FindWithTag("CarBody");
			for(int j=0 ; j < carBody.renderer.materials.Length ; j++)
			{
				if(carBody.renderer.materials[j].name.Contains("Body"))
				{
					m_OrgColor = carBody.renderer.materials[j].color;
					ConvertRGB2HSV(m_OrgColor);
					break;
				}
			}
		}
	}
	
	public virtual void Update()
	{
		// Only the first touch is followed; Stationary, Canceled and any other phases are ignored.
		int count = Input.touchCount;
		if(count > 0)
		{
			Touch touch = Input.GetTouch(0);
			switch(touch.phase) 
			{
			case TouchPhase.Began :
				onInputBegin(touch.position);
				break;
			case TouchPhase.Moved :
				onInputMoved(touch.position);
				break;
			case TouchPhase.Ended :
				onInputEnded(touch.position);
				break;
			default : break;
			}
		}
	}
	
	public virtual void onInputBegin(Vector2 inputPos)
	{
		// A new drag starts only when no bar is held; onInputEnded clears m_OldSelectedBtn again.
		if(!m_OldSelectedBtn)
		{
			RaycastHit hit = new RaycastHit();
			Ray ray = m_UICamera.ScreenPointToRay(inputPos);
			int iMask = 1 << 16;		// Only check layer #16 (UI)
		    if(Physics.Raycast(ray, out hit, Mathf.Infinity, iMask))
		    {
		    	// Only a hit on one of the three bars starts a drag, and that bar jumps to the
		    	// touch's world x at once.
		    	if(hit.collider.gameObject == m_HUE || hit.collider.gameObject == m_Saturation || hit.collider.gameObject == m_Brightness)
		    	{
		    		// object of Menu is seleted...
					m_OldSelectedBtn = hit.collider.gameObject;
					m_OldMousePos = inputPos;
					((ColorPickupBar)m_OldSelectedBtn.GetComponent(typeof(ColorPickupBar))).SetColorPos(m_UICamera.ScreenToWorldPoint(inputPos).x);
		    	}
		    }
		}
	}

	public virtual void onInputMoved(Vector2 inputPos)
	{
		if(m_OldSelectedBtn == m_HUE || m_OldSelectedBtn == m_Saturation || m_OldSelectedBtn == m_Brightness)
		{
			// Skips updates while the touch x is unchanged; ScreenToWorldPoint turns the screen
			// position into the world x the bar expects.
			if(Mathf.Abs(m_OldMousePos.x - inputPos.x) > 0.00001f) 
			{
				m_OldMousePos = inputPos;
				((ColorPickupBar)m_OldSelectedBtn.GetComponent(typeof(ColorPickupBar))).SetColorPos(m_UICamera.ScreenToWorldPoint(inputPos).x);
			}
		}
	}

	public virtual void onInputEnded(Vector2 inputPos)
	{
		if(m_OldSelectedBtn)
		{
			if(m_OldSelectedBtn == m_HUE || m_OldSelectedBtn == m_Saturation || m_OldSelectedBtn == m_Brightness)
			{
				((ColorPickupBar)m_OldSelectedBtn.GetComponent(typeof(ColorPickupBar))).SetColorPos(m_UICamera.ScreenToWorldPoint(inputPos).x);
			}
			
			// The color is applied only on release, not while dragging, and uses all three bar
			// values.
			GameObject carBody = GameObject.FindWithTag("CarBody");
			for(int j=0 ; j < carBody.renderer.materials.Length ; j++)
			{
				if(carBody.renderer.materials[j].name.Contains("Body"))
						carBody.renderer.materials[j].color = ConvertHSV2RGB(((ColorPickupBar)m_HUE.GetComponent(typeof(ColorPickupBar))).m_ColorVal, ((ColorPickupBar)m_Saturation.GetComponent(typeof(ColorPickupBar))).m_ColorVal, ((ColorPickupBar)m_Brightness.GetComponent(typeof(ColorPickupBar))).m_ColorVal);
			}
						
			m_OldSelectedBtn = null;
		}
	}
	
	/// <summary>
	/// Resets the bars to m_OrgColor and repaints the body from the bars, so the painted color
	/// passes through the HSV round trip.
	/// </summary>
	public virtual void ConvertOrgColor()
	{
		ConvertRGB2HSV(m_OrgColor);
		
		GameObject carBody = GameObject.FindWithTag("CarBody");
		for(int j=0 ; j < carBody.renderer.materials.Length ; j++)
		{
			if(carBody.renderer.materials[j].name.Contains("Body"))
					carBody.renderer.materials[j].color = ConvertHSV2RGB(((ColorPickupBar)m_HUE.GetComponent(typeof(ColorPickupBar))).m_ColorVal, ((ColorPickupBar)m_Saturation.GetComponent(typeof(ColorPickupBar))).m_ColorVal, ((ColorPickupBar)m_Brightness.GetComponent(typeof(ColorPickupBar))).m_ColorVal);
		}
	}
	
	/// <summary>
	/// Chroma-based HSV to RGB with h, s and v in 0..1. For example, h=0.5, s=1, v=1 gives C=1, H=3
	/// and X=1*(1-|3%2-1|)=1, so the 3..4 branch gives (0,1,1), cyan, with m=0. h=1 gives H=6,
	/// which the last branch includes, yielding red.
	/// </summary>
	public virtual Color ConvertHSV2RGB(float h, float s, float v)
	{
		Color color = new Color();
		
		float C = v*s;
		float H = h*6;
		float X = C *(1-Mathf.Abs((H%2)-1));
		
		if(0<=H && H<1)
		{
			color.r = C;
			color.g = X;
			color.b = 0;
		}
		else if(1<=H && H<2)
		{
			color.r = X;
			color.g = C;
			color.b = 0;
		}
		else if(2<=H && H<3)
		{
			color.r = 0;
			color.g = C;
			color.b = X;
		}
		else if(3<=H && H<4)
		{
			color.r = 0;
			color.g = X;
			color.b = C;
		}
		else if(4<=H && H<5)
		{
			color.r = X;
			color.g = 0;
			color.b = C;
		}
		else if(5<=H && H<=6)
		{
			color.r = C;
			color.g = 0;
			color.b = X;
		}
		
		// m lifts every channel so the largest one, C+m, equals v.
		float m = v - C;
		color.r = color.r + m;
		color.g = color.g + m;
		color.b = color.b + m;
		
		return color;
	}
	
	public virtual void ConvertRGB2HSV(Color rgb)
	{
		float max = Mathf.Max(rgb.r, rgb.g, rgb.b);
		float min = Mathf.Min(rgb.r, rgb.g, rgb.b);
		float C = max - min;
		
		float HH = 0.0f;
		
		// A gray input (C==0) always takes the red branch, because max then equals every channel,
		// so the later branches never divide by zero.
		if(max == rgb.r)
		{	
			if( C > 0.0001f )
				HH = ((rgb.g - rgb.b) / C + 6) % 6;
			else
				HH = 0.0f;
		}
		else if(max == rgb.g)
			HH = (rgb.b - rgb.r)/C + 2;
		else if(max == rgb.b)
			HH = (rgb.r - rgb.g)/C + 4;
			
		// Example rgb (1, 0.5, 0): max 1 and C=1, so HH=((0.5-0)/1+6)%6=0.5, H≈0.083, S=1 and V=1,
		// and the bars move to these values.
		float H = HH/6;
		float V = max;
		
		float S = 0;
		
		if (C == 0)
			S = 0;
		else
			S = C/V;
		
		((ColorPickupBar)m_HUE.GetComponent(typeof(ColorPickupBar))).SetColorHVS(H);
		((ColorPickupBar)m_Saturation.GetComponent(typeof(ColorPickupBar))).SetColorHVS(S);
		((ColorPickupBar)m_Brightness.GetComponent(typeof(ColorPickupBar))).SetColorHVS(V);
	}

	public virtual void Main () {
	
	}
}
