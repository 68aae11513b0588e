/*
 * Runs a gallery screen that shows five car billboards in fixed slots and cycles them left or
 * right on a horizontal drag of more than 50 pixels. Awake records each car's original transform,
 * and Start restores it, reads the selected car set from SharedData and assigns its textures.
 * Update advances a scroll animation a step per frame, then rotates the m_car array so that each
 * index again names the car in that slot. Input is read only while no animation runs. A tap on the
 * centre car, or the More button, opens the selected model's web page.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Gallery : MonoBehaviour {
	/// <summary>
	/// Slot-ordered car objects: index 2 is the centre slot, and Update's completion step rotates
	/// this array after every scroll. The hard-coded five-step loops require at least five entries.
	/// </summary>
	public GameObject[]	m_car;
	/// <summary>
	/// Filled by Awake from each car's local transform, so that every call to Start can put the
	/// cars back where they began.
	/// </summary>
	public Vector3[] m_CarOriginPos;
	public Quaternion[] m_CarOriginRot;
	public Vector3[] m_CarOriginScale;
	/// <summary>
	/// Indexed by m_CurCarID. Each entry supplies urlID, carName and at least five textures that
	/// Start spreads across the slots.
	/// </summary>
	public CarTexture[] m_carTexture;
	/// <summary>
	/// Read from SharedData's "GalleryId" in Start. The value 7 selects the fallback page in
	/// OnInputEnd and OnBtnClick.
	/// </summary>
	public int m_CurCarID;
	public string m_CurCarUrlID = "KDH";
	public UISprite m_CarLogo;
	public GameObject tempCar;

	public GameObject	m_closeBtn;
	public GameObject 	m_BtnBack;
	public GameObject 	m_BtnMore;

	/// <summary>
	/// Used both for the orthographic size set in Start and for the raycast that picks the pressed
	/// object in OnInputBegin.
	/// </summary>
	public Camera	m_Camera;
	public Camera	m_carCamera;
	
	/// <summary>
	/// Half of the screen size in pixels, recomputed on every Start.
	/// </summary>
	public float halfHeight, halfWidth;
	
	public GameObject 	gallery;
	
	//	Field
	private Vector2		m_prePos;
	private Vector2	m_curPos;
	
	//CarPos, Scale, Rot
	public float[]	m_carPosX;
	public float[]	m_carPosZ;
	public float[]	m_carScaleX;
	public float[]	m_carScaleY;

	//Circle
	public GameObject[]	m_yellowCircle;

	//Texture	
	public Texture2D m_yellowTexture;
	public Texture2D m_grayTexture;
	
	//Gray Texture
	float m_grayTilingX = 0.006835938f;
	float m_grayTilingY = 0.013671875f;
	float m_yellowTilingX = 0.006835938f;
	float m_yellowTilingY = 0.013671875f;
	
	float m_grayOffsetX = 0.96191406f;
	float m_grayOffsetY = 0.7089844f;
	float m_yellowOffsetX = 0.95410156f;
	float m_yellowOffsetY = 0.7089844f;

	//Custom Scroll	
	float m_car2ScaleXmoveUnit;
	/// <summary>
	/// m_isRotating34 drives the right-scroll animation in Update. The m_totalAng fields count the
	/// degrees turned so far in the current scroll.
	/// </summary>
	bool m_isRotating34 = false;
	float	m_totalAng34 = 0;
	float	m_totalAng4 = 0;
	float	m_totalAng2 = 0;
	float m_rotAng34 = 0;
	/// <summary>
	/// Declared as object, so the check in Update unboxes it. Update assigns false at the start of
	/// every right-scroll frame, before that check runs.
	/// </summary>
	object m_rotComplete34;
	bool m_rotComplete32 = true;
	bool m_isRotating32 = false;
	float	m_totalAng32 = 0;
	float m_rotAng32 = 0;
	/// <summary>
	/// Per-frame steps derived in Start from the slot gaps. The "car2" units cover the shorter
	/// moves into or out of the centre slot, and the plain units are smaller fractions used for the
	/// outer cars.
	/// </summary>
	float m_car2PosXmoveUnit;
	float m_carXmoveUnit;
	float m_car2PosZmoveUnit;
	float m_carZmoveUnit;
	/// <summary>
	/// Index of the highlighted circle, kept in the range 1 to 5. OnInputting reads it before
	/// stepping it down on a right scroll or up on a left scroll.
	/// </summary>
	int rotNum;
	bool isRightScroll = false;
	bool isLeftScroll = false;

	//Touch Scroll
	public float[]	m_carRotY;
	int sensitivity = 20;
	/// <summary>
	/// 1 after a right scroll and 2 after a left scroll. When the direction flips, OnInputting
	/// snaps every car back to its slot before it starts the new animation.
	/// </summary>
	int prevRotDirection = 0;
	/// <summary>
	/// False while a scroll animation runs, and set back to true when the scroll completes.
	/// OnInputEnd resets the slot transforms only when it is true.
	/// </summary>
	bool	m_mouseEndPossible = true;
	float tempAng = 0;
	Touch	touch;
	
	//Texture Offset
	float 	m_carTilingXmin = 0.1074219f;
	float 	m_carTilingXmax = 0.8007813f;
	float 	m_carTilingY = 0.9765625f;
	float 	m_carOffsetXmin = 0.8125f;
	float 	m_carOffsetXmax = 0.005859375f;
	float	m_carOffsetY = 0.01171875f;

	//Button Click Check
	public GameObject	m_OldSelectedBtn = null;
	bool isDrag = false;

	/**********************************************************************************************************
	* OnEnable
	* Desc :
	* 	래퍼런스 10.0x에서는 AddMenu 후에 Start()가 한번 더 호출된다.
	**********************************************************************************************************/
	public  virtual void OnEnable()
	{
		// Start runs again so that every re-enable resets state and transforms, not just the first
		// activation.
		Start();
	}
	
	/**********************************************************************************************************
	* Awake
	* Desc : 
	* 	Start() 호출되기 전에 호출되는 함수로 초기 위치 정보 저장
	**********************************************************************************************************/
	public  virtual void Awake()
	{
		// The arrays are sized from m_car here, so m_car must already be assigned in the inspector
		// before Awake.
		m_CarOriginPos = new Vector3[m_car.Length];
		m_CarOriginRot = new Quaternion[m_car.Length];
		m_CarOriginScale = new Vector3[m_car.Length];
		for(int i = 0; i < m_car.Length; ++i)
		{
			m_CarOriginPos[i] = m_car[i].transform.localPosition;
			m_CarOriginRot[i] = m_car[i].transform.localRotation;
			m_CarOriginScale[i] = m_car[i].transform.localScale;
		}
		// The stage map is deactivated if it exists. If it is missing, the gallery still loads.
		GameObject	map	= GameObject.Find("/LoadedStage/Map");
		if(map != null)
			map.SetActiveRecursively(false);
	}
	
	/**********************************************************************************************************
	* Start
	* Desc :
	* 	Initialize         
	**********************************************************************************************************/
	public  virtual void Start()
	{
		SMDebug.Log("HERE!");
		
		//Gray Texture
		m_grayTilingX = 0.006835938f;
		m_grayTilingY = 0.013671875f;
		m_yellowTilingX = 0.006835938f;
		m_yellowTilingY = 0.013671875f;

		m_grayOffsetX = 0.96191406f;
		m_grayOffsetY = 0.7089844f;
		m_yellowOffsetX = 0.95410156f;
		m_yellowOffsetY = 0.7089844f;
	
		//Custom Scroll	
		m_isRotating34 = false;
		m_totalAng34 = 0;
		m_totalAng4 = 0;
		m_totalAng2 = 0;
		m_rotAng34 = 0;
		m_rotComplete32 = true;
		m_isRotating32 = false;
		m_totalAng32 = 0;
		m_rotAng32 = 0;
		isRightScroll = false;
		isLeftScroll = false;

		//Touch Scroll	
		sensitivity = 20;
		prevRotDirection = 0;
		m_mouseEndPossible = true;
		tempAng = 0;

		//Texture Offset
	 	m_carTilingXmin = 0.1074219f;
		m_carTilingXmax = 0.8007813f;
		m_carTilingY = 0.9765625f;
		m_carOffsetXmin = 0.8125f;
		m_carOffsetXmax = 0.005859375f;
		m_carOffsetY = 0.01171875f;

		//Button Click Check
		m_OldSelectedBtn = null;
		isDrag = false;
		
		// Width and height are halved, so a 1280x720 screen gives 640 and 360.
		halfHeight = Screen.height * 0.5f;
		halfWidth = Screen.width * 0.5f;
		
		// Restoring the transforms captured in Awake must come before the slot arrays below are
		// sampled, or a re-enable would record positions left over from a scroll.
		for(int i = 0; i < m_car.Length; ++i)
		{
			m_car[i].transform.localPosition = m_CarOriginPos[i];
			m_car[i].transform.localRotation = m_CarOriginRot[i];
			m_car[i].transform.localScale = m_CarOriginScale[i];
		}

		// An orthographic size of half the screen height makes one world unit equal one screen
		// pixel vertically, so 360 for a 720-pixel screen.
		m_Camera.orthographicSize = halfHeight;
		rotNum = 1;
		
		// Each slot's world position, scale and yaw are recorded. These are the targets that the
		// scroll animation moves toward and snaps to.
		for(int i = 0; i<5; i++)
		{
			m_carPosX[i] = m_car[i].transform.position.x;
			m_carPosZ[i] = m_car[i].transform.position.z;
			m_carScaleX[i] = m_car[i].transform.localScale.x;
			m_carScaleY[i] = m_car[i].transform.localScale.y;
			m_carRotY[i] = m_car[i].transform.eulerAngles.y;
			SetCarTexture(m_car[i], false);
		}
		
		// Only the centre car gets the wide texture tiling. All five were first set to the narrow
		// tiling in the loop above.
		SetCarTexture(m_car[2], true);
		// If slot 1 is at x=100 and slot 2 at x=400, the centre move is 30 per frame (10 frames)
		// and the outer move is 10 per frame (30 frames). Z uses quarters and thirteenths of the
		// slot 1 to slot 2 depth gap in the same way.
		m_car2PosXmoveUnit = (m_carPosX[2] - m_carPosX[1])/10;
		m_carXmoveUnit = (m_carPosX[2] - m_carPosX[1])/30;
		m_car2ScaleXmoveUnit = (m_carScaleX[2] - m_carScaleX[1])/8;
		m_car2PosZmoveUnit = (m_carPosZ[1] - m_carPosZ[2])/4;
		m_carZmoveUnit = (m_carPosZ[1] - m_carPosZ[2])/13;
		
		// Without SharedData the car ID, logo and textures keep their inspector values.
		GameObject sd = GameObject.Find("/SharedData");
		if (sd != null)
		{
			SharedData sharedData = (SharedData) sd.GetComponent(typeof(SharedData));
			m_CurCarID = (int)sharedData.getData("GalleryId");
			m_CurCarUrlID = m_carTexture[m_CurCarID].urlID;
			m_CarLogo.spriteName = m_carTexture[m_CurCarID].carName;
			// Texture index is (slot + 3) % 5, so the centre slot shows texture[0] and the slots
			// to its right show texture[1] and texture[2].
			m_car[0].renderer.material.mainTexture = m_carTexture[m_CurCarID].texture[3];
			m_car[1].renderer.material.mainTexture = m_carTexture[m_CurCarID].texture[4];
			m_car[2].renderer.material.mainTexture = m_carTexture[m_CurCarID].texture[0];
			m_car[3].renderer.material.mainTexture = m_carTexture[m_CurCarID].texture[1];
			m_car[4].renderer.material.mainTexture = m_carTexture[m_CurCarID].texture[2];
		}
		else
			SMDebug.Log("Cannot Find (SharedData)");
	}       
	
	public  virtual void Update()
	{
		// Right scroll: each car moves one slot toward the higher index, and car 4 wraps around to
		// slot 0.
		if(m_isRotating34)
		{
			m_rotComplete34 = false;
			m_rotAng34 = 0.3f;   
			
			////Scroll by drag	
			if(m_totalAng34 < 10)
			{
				m_car[0].transform.Rotate(0, m_rotAng34, 0);
				m_car[2].transform.Rotate(0, m_rotAng34, 0);
				m_car[3].transform.Rotate(0, m_rotAng34, 0);
				m_car[4].transform.Rotate(0, m_rotAng34, 0);
				m_totalAng34 += m_rotAng34;
			}	        
			
			// The car entering the centre turns twice as fast, at 0.6 per frame, and reaches 10 in
			// 17 frames.
			if(m_totalAng2 < 10)
			{
				m_car[1].transform.Rotate(0, m_rotAng34 + 0.3f, 0);
				m_totalAng2 += m_rotAng34 + 0.3f;
			}
			
			// The centre-bound car widens only during the early part of the turn, with m_totalAng2
			// up to 7, which is 11 frames at 0.6. Widening stops once it reaches the centre scale,
			// which takes about 8 steps.
			if(m_totalAng2 <= 7)
				if(m_car[1].transform.localScale.x < m_carScaleX[2])
					m_car[1].transform.localScale += new Vector3(m_car2ScaleXmoveUnit, 0, 0);
			
			// Each axis moves by a fixed step and then clamps onto the target. The final step may
			// overshoot, and the clamp pulls it back onto the slot value exactly.
			if(m_car[1].transform.position.x < m_carPosX[2])
				m_car[1].transform.position += new Vector3(m_car2PosXmoveUnit, 0, 0);
			if(m_car[1].transform.position.x >= m_carPosX[2])
				m_car[1].transform.position = new Vector3(m_carPosX[2], m_car[1].transform.position.y, m_car[1].transform.position.z);
			
			if(m_car[0].transform.position.x < m_carPosX[1])
				m_car[0].transform.position += new Vector3(m_carXmoveUnit, 0, 0);
			if(m_car[0].transform.position.x >= m_carPosX[1])
				m_car[0].transform.position = new Vector3(m_carPosX[1], m_car[0].transform.position.y, m_car[0].transform.position.z);
			
			if(m_car[2].transform.position.x < m_carPosX[3])
				m_car[2].transform.position += new Vector3(m_car2PosXmoveUnit, 0, 0);
			if(m_car[2].transform.position.x >= m_carPosX[3])
				m_car[2].transform.position = new Vector3(m_carPosX[3], m_car[2].transform.position.y, m_car[2].transform.position.z);
			
			if(m_car[3].transform.position.x < m_carPosX[4])
				m_car[3].transform.position += new Vector3(m_carXmoveUnit, 0, 0);
			if(m_car[3].transform.position.x >= m_carPosX[4])
				m_car[3].transform.position = new Vector3(m_carPosX[4], m_car[3].transform.position.y, m_car[3].transform.position.z);
			
			// Car 4 is the only car moving toward lower x, so its comparisons are reversed.
			if(m_car[4].transform.position.x > m_carPosX[0])
				m_car[4].transform.position -= new Vector3(m_carXmoveUnit, 0, 0);
			if(m_car[4].transform.position.x <= m_carPosX[0])
				m_car[4].transform.position = new Vector3(m_carPosX[0], m_car[4].transform.position.y, m_car[4].transform.position.z);
			
			// Cars heading toward the centre decrease in z, and cars leaving it increase in z.
			// Each axis clamps at the target slot's depth.
			if(m_car[0].transform.position.z > m_carPosZ[1])
				m_car[0].transform.position -= new Vector3(0, 0, m_carZmoveUnit);
			if(m_car[0].transform.position.z <= m_carPosZ[1])
				m_car[0].transform.position = new Vector3(m_car[0].transform.position.x, m_car[0].transform.position.y, m_carPosZ[1]);
				
			if(m_car[1].transform.position.z > m_carPosZ[2])
				m_car[1].transform.position -= new Vector3(0, 0, m_car2PosZmoveUnit);
			if(m_car[1].transform.position.z <= m_carPosZ[2])
				m_car[1].transform.position = new Vector3(m_car[1].transform.position.x, m_car[1].transform.position.y, m_carPosZ[2]);
			
			if(m_car[2].transform.position.z < m_carPosZ[3])
				m_car[2].transform.position += new Vector3(0, 0, m_car2PosZmoveUnit);
			if(m_car[2].transform.position.z >= m_carPosZ[3])
				m_car[2].transform.position = new Vector3(m_car[2].transform.position.x, m_car[2].transform.position.y, m_carPosZ[3]);
			
			if(m_car[3].transform.position.z < m_carPosZ[4])
				m_car[3].transform.position += new Vector3(0, 0, m_carZmoveUnit);
			if(m_car[3].transform.position.z >= m_carPosZ[4])
				m_car[3].transform.position = new Vector3(m_car[3].transform.position.x, m_car[3].transform.position.y, m_carPosZ[4]);
			
			if(m_car[4].transform.position.z < m_carPosZ[0])
				m_car[4].transform.position += new Vector3(0, 0, m_carZmoveUnit);
			if(m_car[4].transform.position.z >= m_carPosZ[0])
				m_car[4].transform.position = new Vector3(m_car[4].transform.position.x, m_car[4].transform.position.y, m_carPosZ[0]);
			
			// The scroll counts as finished only when the angle total has reached 10 and every car
			// has reached its target x and z.
			if (
			m_totalAng34 >= 10 && 
			m_car[1].transform.position.x >= m_carPosX[2] && 
			m_car[0].transform.position.x >= m_carPosX[1] && 
			m_car[2].transform.position.x >= m_carPosX[3] && 
			m_car[3].transform.position.x >= m_carPosX[4] && 
			m_car[4].transform.position.x <= m_carPosX[0] && 
			m_car[1].transform.position.z <= m_carPosZ[2] && 
			m_car[0].transform.position.z <= m_carPosZ[1] && 
			m_car[2].transform.position.z >= m_carPosZ[3] && 
			m_car[3].transform.position.z >= m_carPosZ[4] && 
			m_car[4].transform.position.z >= m_carPosZ[0]
			)
			{	
				// If the centre car is still narrower than the centre scale, the scroll waits
				// another frame. Otherwise all positions and the scale are snapped exactly and
				// both angle totals are cleared.
				if(m_car[1].transform.localScale.x < m_carScaleX[2])
				{
					m_car[1].transform.localScale += new Vector3(m_car2ScaleXmoveUnit, 0, 0);
					m_rotComplete34 = false;
				}
				else
				{
					//CarPosX
					m_car[0].transform.position = new Vector3(m_carPosX[1], m_car[0].transform.position.y, m_car[0].transform.position.z);
					m_car[1].transform.position = new Vector3(m_carPosX[2], m_car[1].transform.position.y, m_car[1].transform.position.z);
					m_car[2].transform.position = new Vector3(m_carPosX[3], m_car[2].transform.position.y, m_car[2].transform.position.z);
					m_car[3].transform.position = new Vector3(m_carPosX[4], m_car[3].transform.position.y, m_car[3].transform.position.z);
					m_car[4].transform.position = new Vector3(m_carPosX[0], m_car[4].transform.position.y, m_car[4].transform.position.z);
								 
					//Middle Car ScaleX
					m_car[1].transform.localScale = new Vector3(m_carScaleX[2], m_car[1].transform.localScale.y, m_car[1].transform.localScale.z);
					
					//CarPosZ
					m_car[0].transform.position = new Vector3(m_car[0].transform.position.x, m_car[0].transform.position.y, m_carPosZ[1]);
					m_car[1].transform.position = new Vector3(m_car[1].transform.position.x, m_car[1].transform.position.y, m_carPosZ[2]);
					m_car[2].transform.position = new Vector3(m_car[2].transform.position.x, m_car[2].transform.position.y, m_carPosZ[3]);
					m_car[3].transform.position = new Vector3(m_car[3].transform.position.x, m_car[3].transform.position.y, m_carPosZ[4]);
					m_car[4].transform.position = new Vector3(m_car[4].transform.position.x, m_car[4].transform.position.y, m_carPosZ[0]);
					
					m_rotComplete34 = true;					
					m_totalAng34 = 0;
					m_totalAng2 = 0;
				}
				print("3,4 Rotate[" + rotNum + "] Complete");
			}	
			
			// When the scroll is finished, the array shifts to match the new layout: old index 0
			// becomes index 1, 1 becomes 2, 2 becomes 3, 3 becomes 4, and 4 becomes 0.
			if((bool)m_rotComplete34)
			{		
				tempCar = m_car[0];
				m_car[0] = m_car[4];
				m_car[4] = m_car[3];
				m_car[3] = m_car[2];
				m_car[2] = m_car[1];
				m_car[1] = tempCar;

				// The slot yaws are re-sampled from the cars' current angles after the scroll.
				// OnInputEnd's recovery and the next scroll's pre-rotation then start from these
				// values.
				for(int i=0;i<5;i++)
				{						
					m_carRotY[i] = m_car[i].transform.eulerAngles.y;
					m_car[i].transform.eulerAngles = new Vector3(m_car[i].transform.eulerAngles.x, m_carRotY[i], m_car[i].transform.eulerAngles.z);
				}
				
				// Clearing the rotating flag lets the input block at the bottom of Update accept
				// new presses again.
				m_mouseEndPossible = true;
				m_isRotating34 = false;
				isDrag = false;
			}
		}
		//Left scroll
		else if(m_isRotating32)
		{
			// Left scroll mirrors the right scroll: each car moves to the next lower slot, and car
			// 0 wraps around to slot 4.
			m_rotComplete32 = false;
			m_rotAng32 = -0.3f;
			
			//Scroll by drag
			if(m_totalAng32 > -10)
			{
				m_car[0].transform.Rotate(0, m_rotAng32, 0);
				m_car[1].transform.Rotate(0, m_rotAng32, 0);
				m_car[2].transform.Rotate(0, m_rotAng32, 0);
				m_car[4].transform.Rotate(0, m_rotAng32, 0);
				m_totalAng32 += m_rotAng32;
			}	
			
			// The centre-bound car turns at -0.9 per frame, so m_totalAng4 passes -10 after 12
			// frames.
			if(m_totalAng4 > -10)
			{
				m_car[3].transform.Rotate(0, m_rotAng32 - 0.6f, 0);
				m_totalAng4 += m_rotAng32 - 0.6f;
			}
			
			// While widening, this car's yaw is pinned to the centre slot's yaw. That holds while
			// m_totalAng4 is at least -7, which covers the first 7 frames.
			if(m_totalAng4 >= -7)
				if(m_car[3].transform.localScale.x < m_carScaleX[2])
				{
					m_car[3].transform.localScale += new Vector3(m_car2ScaleXmoveUnit, 0, 0);
					m_car[3].transform.eulerAngles = new Vector3(m_car[3].transform.eulerAngles.x, m_carRotY[2], m_car[3].transform.eulerAngles.z);
				}
			
			// Car 0 wraps to slot 4, so it is the only car here that moves toward higher x and z.
			if(m_car[0].transform.position.x < m_carPosX[4])
				m_car[0].transform.position += new Vector3(m_carXmoveUnit, 0, 0);
			if(m_car[0].transform.position.x >= m_carPosX[4])
				m_car[0].transform.position = new Vector3(m_carPosX[4], m_car[0].transform.position.y, m_car[0].transform.position.z);
			
			if(m_car[1].transform.position.x > m_carPosX[0])
				m_car[1].transform.position -= new Vector3(m_carXmoveUnit, 0, 0);
			if(m_car[1].transform.position.x <= m_carPosX[0])
				m_car[1].transform.position = new Vector3(m_carPosX[0], m_car[1].transform.position.y, m_car[1].transform.position.z);
			
			if(m_car[2].transform.position.x > m_carPosX[1])
				m_car[2].transform.position -= new Vector3(m_car2PosXmoveUnit, 0, 0);
			if(m_car[2].transform.position.x <= m_carPosX[1])
				m_car[2].transform.position = new Vector3(m_carPosX[1], m_car[2].transform.position.y, m_car[2].transform.position.z);
			
			if(m_car[3].transform.position.x > m_carPosX[2])
				m_car[3].transform.position -= new Vector3(m_car2PosXmoveUnit, 0, 0);
			if(m_car[3].transform.position.x <= m_carPosX[2])
				m_car[3].transform.position = new Vector3(m_carPosX[2], m_car[3].transform.position.y, m_car[3].transform.position.z);
			
			if(m_car[4].transform.position.x > m_carPosX[3])
				m_car[4].transform.position -= new Vector3(m_carXmoveUnit, 0, 0);
			if(m_car[4].transform.position.x <= m_carPosX[3])
				m_car[4].transform.position = new Vector3(m_carPosX[3], m_car[4].transform.position.y, m_car[4].transform.position.z);
			
			if(m_car[0].transform.position.z < m_carPosZ[4])
				m_car[0].transform.position += new Vector3(0, 0, m_carZmoveUnit);
			if(m_car[0].transform.position.z >= m_carPosZ[4])
				m_car[0].transform.position = new Vector3(m_car[0].transform.position.x, m_car[0].transform.position.y, m_carPosZ[4]);
			
			if(m_car[1].transform.position.z < m_carPosZ[0])
				m_car[1].transform.position += new Vector3(0, 0, m_carZmoveUnit);
			if(m_car[1].transform.position.z >= m_carPosZ[0])
				m_car[1].transform.position = new Vector3(m_car[1].transform.position.x, m_car[1].transform.position.y, m_carPosZ[0]);
				
			if(m_car[2].transform.position.z > m_carPosZ[1])
				m_car[2].transform.position -= new Vector3(0, 0, m_car2PosZmoveUnit);
			if(m_car[2].transform.position.z <= m_carPosZ[1])
				m_car[2].transform.position = new Vector3(m_car[2].transform.position.x, m_car[2].transform.position.y, m_carPosZ[1]);
			
			if(m_car[3].transform.position.z > m_carPosZ[2])
				m_car[3].transform.position -= new Vector3(0, 0, m_car2PosZmoveUnit);
			if(m_car[3].transform.position.z <= m_carPosZ[2])
				m_car[3].transform.position = new Vector3(m_car[3].transform.position.x, m_car[3].transform.position.y, m_carPosZ[2]);
			
			if(m_car[4].transform.position.z > m_carPosZ[3])
				m_car[4].transform.position -= new Vector3(0, 0, m_carZmoveUnit);
			if(m_car[4].transform.position.z <= m_carPosZ[3])
				m_car[4].transform.position = new Vector3(m_car[4].transform.position.x, m_car[4].transform.position.y, m_carPosZ[3]);
			
			// As in the right scroll, every target must be met and the angle total must reach -10
			// before the final widen-or-snap step runs.
			if(
				m_totalAng32 <= -10 && 
				m_car[3].transform.position.x <= m_carPosX[2] && 
				m_car[4].transform.position.x <= m_carPosX[3] && 
				m_car[0].transform.position.x >= m_carPosX[4] && 
				m_car[1].transform.position.x <= m_carPosX[0] && 
				m_car[2].transform.position.x <= m_carPosX[1] && 
				m_car[3].transform.position.z <= m_carPosZ[2] && 
				m_car[2].transform.position.z >= m_carPosZ[1] && 
				m_car[1].transform.position.z >= m_carPosZ[0] && 
				m_car[0].transform.position.z >= m_carPosZ[4] && 
				m_car[4].transform.position.z <= m_carPosZ[3]
				)
			{
				// The scroll waits until car 3 has reached the centre width. After that, every
				// transform is snapped exactly and the totals are cleared.
				if(m_car[3].transform.localScale.x < m_carScaleX[2])
				{
					m_car[3].transform.localScale += new Vector3(m_car2ScaleXmoveUnit, 0, 0);
					m_rotComplete32 = false;
				}
				else
				{
					//CarPosX
					m_car[0].transform.position = new Vector3(m_carPosX[4], m_car[0].transform.position.y, m_car[0].transform.position.z);
					m_car[1].transform.position = new Vector3(m_carPosX[0], m_car[1].transform.position.y, m_car[1].transform.position.z);
					m_car[2].transform.position = new Vector3(m_carPosX[1], m_car[2].transform.position.y, m_car[2].transform.position.z);
					m_car[3].transform.position = new Vector3(m_carPosX[2], m_car[3].transform.position.y, m_car[3].transform.position.z);
					m_car[4].transform.position = new Vector3(m_carPosX[3], m_car[4].transform.position.y, m_car[4].transform.position.z);
					
					//Middle Car ScaleX
					m_car[3].transform.localScale = new Vector3(m_carScaleX[2], m_car[3].transform.localScale.y, m_car[3].transform.localScale.z);
					
					//CarPosZ
					m_car[0].transform.position = new Vector3(m_car[0].transform.position.x, m_car[0].transform.position.y, m_carPosZ[4]);
					m_car[1].transform.position = new Vector3(m_car[1].transform.position.x, m_car[1].transform.position.y, m_carPosZ[0]);
					m_car[2].transform.position = new Vector3(m_car[2].transform.position.x, m_car[2].transform.position.y, m_carPosZ[1]);
					m_car[3].transform.position = new Vector3(m_car[3].transform.position.x, m_car[3].transform.position.y, m_carPosZ[2]);
					m_car[4].transform.position = new Vector3(m_car[4].transform.position.x, m_car[4].transform.position.y, m_carPosZ[3]);
					
					m_rotComplete32 = true;					
					m_totalAng32 = 0;
					m_totalAng4 = 0;
				}
				print("2,3 Rotate[" + rotNum + "] Complete");
			}
			   
			// The array shifts the other way: old index 1 becomes 0, 2 becomes 1, 3 becomes 2, 4
			// becomes 3, and 0 becomes 4.
			if(m_rotComplete32)
			{
				tempCar = m_car[4];
				m_car[4] = m_car[0];
				m_car[0] = m_car[1];
				m_car[1] = m_car[2];
				m_car[2] = m_car[3];
				m_car[3] = tempCar;
							
				for(int i=0;i<5;i++)
				{						
					m_carRotY[i] = m_car[i].transform.eulerAngles.y;
					m_car[i].transform.eulerAngles = new Vector3(m_car[i].transform.eulerAngles.x, m_carRotY[i], m_car[i].transform.eulerAngles.z);
				}

				m_mouseEndPossible = true;
				m_isRotating32 = false;
				isDrag = false;
			}
		}

		//Input
		if(!m_isRotating32 && !m_isRotating34)
		{
			// Press, hold and release are each read in their own frame. m_prePos is stored only on
			// press, so drag distance is measured from the press point.
			if( Input.GetMouseButtonDown(0) )
			{	
				OnInputBegin(Input.mousePosition);
				m_prePos = Input.mousePosition;
				
				SMDebug.Log("inputBegin" + Input.mousePosition);
			}
			else if( Input.GetMouseButton(0) )
			{
				OnInputting(Input.mousePosition, 1);
				SMDebug.Log("inputting" + Input.mousePosition);
			}
			else if( Input.GetMouseButtonUp(0) )
			{
				// Release runs as a coroutine because the tap feedback waits 0.1 seconds before it
				// opens the page.
				StartCoroutine(OnInputEnd());
			}
		}
		
		// KeyCode Input 이벤트 처리
		if(Input.GetKeyUp(KeyCode.Escape) )
		{
			SMDebug.Log("Back : KeyCode.Escape");
			// A non-null result means a popup handled the Escape key. Only when none did is an
			// "OK" button looked up and sent OnClick.
			GameObject obj = SMUtil.escapeKey();
			// obj가 null이라는 것은, escapeKey로 처리할 팝업이 현재 팝업이 존재하지 않다는 것이다. 따라서 일반 버튼 중 처리할 객체를 찾는다.
			if( null == obj )
			{
				obj = SMUtil.findObjByName("OK", false);
				if( null != obj )
					obj.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				
				if( null == obj )
					SMDebug.Log("No button to process!");
			}
		}		
	}      
	
	/// <summary>
	/// Records the first collider under the press point. An object that is already recorded is not
	/// replaced until OnInputEnd clears it.
	/// </summary>
	public  virtual void OnInputBegin(Vector2 inputPos)
	{ 
		if( !m_OldSelectedBtn )
		{
			RaycastHit hit = new RaycastHit();
			Ray ray = m_Camera.ScreenPointToRay(inputPos);
			if( Physics.Raycast( ray, out hit ) ) {
				m_OldSelectedBtn = hit.collider.gameObject;
			}
		}
	}
	
	/// <summary>
	/// Select picks the source of the x coordinate: the mouse for HOLD, or the first touch for
	/// HOLD_MULTI. Update always passes 1.
	/// </summary>
	public  virtual void OnInputting(Vector2 inputPos, int Select)
	{ 
		// if dragged, is not a button
		if( inputPos.x - m_prePos.x > 50 ) {
			isDrag = true;
			isRightScroll = true;
			isLeftScroll = false;
			m_OldSelectedBtn = null;
		}
		else if( inputPos.x - m_prePos.x < -50 ) {
			isDrag = true;
			isLeftScroll = true;
			isRightScroll = false;
			m_OldSelectedBtn = null;
		}
		
		//By drag
		if (isRightScroll)
		{
			// A reversed direction snaps each car to the slot matching its index, in case the
			// previous scroll left a partial move.
			if(prevRotDirection == 2)
			{
				for(int i=0;i<5;i++)
				{
					m_car[i].transform.position = new Vector3(m_carPosX[i], m_car[i].transform.position.y, m_car[i].transform.position.z);
					m_car[i].transform.position = new Vector3(m_car[i].transform.position.x, m_car[i].transform.position.y, m_carPosZ[i]);
				}
				tempAng = 0;
			}

			prevRotDirection = 1;
			switch(Select)
			{
				case (int)TouchInput.HOLD:
					m_curPos.x = Input.mousePosition.x;
				break;
				case (int)TouchInput.HOLD_MULTI:
					touch = Input.GetTouch(0);
					m_curPos.x = touch.position.x;
					break;
			}
			
			tempAng += (m_curPos.x - m_prePos.x)/40;	

			// The car leaving the centre shrinks at once to the slot-3 width. Car 4 jumps to slot
			// 0 at 10 degrees below that slot's yaw, so the animation's +10 turn lands it on the
			// slot yaw.
			m_car[2].transform.localScale = new Vector3(m_carScaleX[3], m_car[2].transform.localScale.y, m_car[2].transform.localScale.z);
			m_car[4].transform.eulerAngles = new Vector3(m_car[4].transform.eulerAngles.x, m_carRotY[0] - 10, m_car[4].transform.eulerAngles.z);		
			m_car[4].transform.position = new Vector3(m_carPosX[0], m_car[4].transform.position.y, m_car[4].transform.position.z);
			
			// Setting m_isRotating34 hands control to Update's animation and blocks further input
			// until the scroll completes.
			m_mouseEndPossible = false;
			m_isRotating34 = true;
			  
			// Before rotNum changes, the highlighted circle is (rotNum + 3) % 5, so rotNum 1
			// highlights circle 4 and then becomes 5.
			for(int i=0;i<m_car.Length;i++)
			{
				SetCarTexture(m_car[i], false);
				if(i == (rotNum+3)%m_car.Length)
					((UITexture)m_yellowCircle[i].GetComponent(typeof(UITexture))).mainTexture = m_yellowTexture;
				else
					((UITexture)m_yellowCircle[i].GetComponent(typeof(UITexture))).mainTexture = m_grayTexture;
			}
			
			SetCarTexture(m_car[1], true);

			// Steps down with wraparound, so 1 becomes 5.
			if(--rotNum < 1)
				rotNum = 5;
				
			// The flag is cleared after one use, so each drag past the threshold starts exactly
			// one scroll.
			isRightScroll = false;
		}
		else if (isLeftScroll)
		{	
			if(prevRotDirection == 1)
			{
				for(int i=0;i<5;i++)
				{
					m_car[i].transform.position = new Vector3(m_carPosX[i], m_car[i].transform.position.y, m_car[i].transform.position.z);
					m_car[i].transform.position = new Vector3(m_car[i].transform.position.x, m_car[i].transform.position.y, m_carPosZ[i]);
				}
				tempAng = 0;
			}

			prevRotDirection = 2;

			// Left scroll mirror: the centre car shrinks to the slot-1 width, and car 0 jumps to
			// slot 4 at 10 degrees above its yaw, ready for the -10 turn.
			m_car[2].transform.localScale = new Vector3(m_carScaleX[1], m_car[2].transform.localScale.y, m_car[2].transform.localScale.z);
			m_car[0].transform.eulerAngles = new Vector3(m_car[0].transform.eulerAngles.x, m_carRotY[4] + 10, m_car[0].transform.eulerAngles.z);
			m_car[0].transform.position = new Vector3(m_carPosX[4], m_car[0].transform.position.y, m_car[0].transform.position.z);
			
			m_mouseEndPossible = false;
			m_isRotating32 = true;
			  
			for(int i=0;i<m_car.Length;i++)
			{
				SetCarTexture(m_car[i], false);
				// The circle index is rotNum % 5, taken before the increment. For example, rotNum
				// 5 highlights circle 0 and then wraps to 1.
				if(i == (rotNum)%m_car.Length)
					((UITexture)m_yellowCircle[i].GetComponent(typeof(UITexture))).mainTexture = m_yellowTexture;
				else
					((UITexture)m_yellowCircle[i].GetComponent(typeof(UITexture))).mainTexture = m_grayTexture;
			}
			
			SetCarTexture(m_car[3], true);

			if(++rotNum > m_car.Length)
				rotNum = 1;
		}
		// Clearing this outside the branches also cancels a left-scroll flag set in a frame that
		// ran the right-scroll branch.
		isLeftScroll = false;
	}
	
	/// <summary>
	/// On release, a tap on the centre car enlarges it by 10% for 0.1 seconds, then opens its page
	/// and restores its recorded scale. The pressed object is cleared on every release.
	/// </summary>
	public  virtual IEnumerator OnInputEnd()
	{ 
		if( m_OldSelectedBtn )
		{
			// The centre car is always m_car[2], because Update's array shift keeps slot order.
			if( m_OldSelectedBtn == m_car[2] )
			{
				float xScale = m_carScaleX[2] * 1.1f;
				Vector3 tempScale = m_car[2].transform.localScale;
				tempScale.x = xScale;
				m_car[2].transform.localScale = tempScale;
				
				float yScale = m_carScaleY[2] * 1.1f;
				tempScale = m_car[2].transform.localScale;
				tempScale.y = yScale;
				m_car[2].transform.localScale = tempScale;

				yield return new WaitForSeconds(0.1f);
			}
				// Because of the yield above, this check runs 0.1 seconds later. A scroll that
				// cleared m_OldSelectedBtn in the meantime cancels the page open.
				if( m_OldSelectedBtn == m_car[2] && !isDrag )
				{
					// ID 7 opens the site's main page. Every other ID opens a detail page with
					// m_CurCarUrlID as the model parameter.
					if(m_CurCarID != 7)
						Application.OpenURL("http://m.carmaker.example/detail.do?model=" + m_CurCarUrlID + "&imgTypeCd=5");
					else
						Application.OpenURL("http://m.carmaker.example/");
					
					float xScale = m_carScaleX[2];
					Vector3 tempScale = m_car[2].transform.localScale;
					tempScale.x = xScale;
					m_car[2].transform.localScale = tempScale;
					
					float yScale = m_carScaleY[2];
					tempScale = m_car[2].transform.localScale;
					tempScale.y = yScale;
					m_car[2].transform.localScale = tempScale;
				}

		}
		// Clearing this here lets the next press record a new target in OnInputBegin.
		m_OldSelectedBtn = null;
		
		//Recover rotation
		if(m_mouseEndPossible)
		{
			// Skipped while a scroll runs. Otherwise every car is put back at its recorded slot
			// position and yaw.
			for(int i=0;i<5;i++)
			{
				m_car[i].transform.position = new Vector3(m_carPosX[i], m_car[i].transform.position.y, m_carPosZ[i]);
				m_car[i].transform.eulerAngles = new Vector3(m_car[i].transform.eulerAngles.x, m_carRotY[i], m_car[i].transform.eulerAngles.z);
			}
			
			tempAng = 0;
		}
	}
	
	/// <summary>
	/// Receives clicks from the UI buttons. Back deactivates the gallery object tree when one is
	/// assigned, or loads the "KLounge" scene when it is not.
	/// </summary>
	public virtual void OnBtnClick(GameObject obj) 
	{
		if(obj == m_BtnBack)
		{
			if(gallery == null)
			{
				Application.LoadLevel("KLounge");
			}
			else
				gallery.SetActiveRecursively(false);
		}
		else if(obj == m_BtnMore)
		{
			// Same page choice as a tap on the centre car, keyed on m_CurCarUrlID, which Start
			// sets.
			if(m_CurCarID != 7)
				Application.OpenURL("http://m.carmaker.example/detail.do?model=" + m_CurCarUrlID + "&imgTypeCd=5");
			else
				Application.OpenURL("http://m.carmaker.example/");			
		}
	}

	/// <summary>
	/// Selects one of two tiling and offset pairs for the material. true gives the centre-slot
	/// region and false gives the side-slot region.
	/// </summary>
	public virtual void SetCarTexture(GameObject obj, bool bigger)
	{
		if(bigger)
		{
			obj.renderer.material.SetTextureScale("_MainTex", new Vector2(m_carTilingXmax, m_carTilingY));
			obj.renderer.material.SetTextureOffset("_MainTex", new Vector2(m_carOffsetXmax, m_carOffsetY));
			
			// _AlphaTex gets the same scale and offset as _MainTex, so the alpha mask stays
			// aligned with the colour image.
			obj.renderer.material.SetTextureScale("_AlphaTex", new Vector2(m_carTilingXmax, m_carTilingY));
			obj.renderer.material.SetTextureOffset("_AlphaTex", new Vector2(m_carOffsetXmax, m_carOffsetY));
		}
		else
		{
			obj.renderer.material.SetTextureScale("_MainTex", new Vector2(m_carTilingXmin, m_carTilingY));
			obj.renderer.material.SetTextureOffset("_MainTex", new Vector2(m_carOffsetXmin, m_carOffsetY));
			
			obj.renderer.material.SetTextureScale("_AlphaTex", new Vector2(m_carTilingXmin, m_carTilingY));
			obj.renderer.material.SetTextureOffset("_AlphaTex", new Vector2(m_carOffsetXmin, m_carOffsetY));
		}		
	}
}
