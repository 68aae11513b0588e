/*
 * Moves a HUD list sideways by changing only its local x. A press records its start point, and
 * Update follows the pointer once the drag threshold is passed. On release or an arrow call, an
 * entry index is picked and Update glides the list there at m_Speed units per second. SetList must
 * run first, because it records the rest position m_OrgX that every index is measured from.
 */
using UnityEngine;

/// <summary>
/// A horizontal HUD list that the finger drags and the arrow buttons step, one entry
/// (m_ItemWidth units) at a time, showing m_VisibleNum entries. m_IsScroll is set once a press
/// has moved far enough to be a drag; m_IsAnim while the list glides to an entry.
/// </summary>
[System.Serializable]
public class TouchScroll : MonoBehaviour
{
	public GameObject m_List;
	public GameObject m_LeftArrow;
	public GameObject m_RightArrow;
	public float m_ItemWidth = 100;
	public int m_VisibleNum = 4;
	public float m_DragStart = 10;
	public float m_Speed = 1000;
	public int m_CurIndex = 0;
	public bool m_IsAnim = false;
	public bool m_IsScroll = false;

	private bool m_IsPressed = false;
	private float m_PressX;
	private float m_PressListX;
	private float m_OrgX;
	private float m_TargetX;

	public virtual void SetList(GameObject list)
	{
		m_List = list;
		m_OrgX = list.transform.localPosition.x;
		m_CurIndex = 0;
		m_IsAnim = false;
		CheckArrowVisible();
	}

	public virtual int GetMaxIndex()
	{
		// Last index that still fills the view: 10 children with 4 visible give 6, and fewer
		// children than visible give 0.
		return Mathf.Max(0, m_List.transform.childCount - m_VisibleNum);
	}

	public virtual void Update()
	{
		if (m_IsPressed)
		{
			if (!Input.GetMouseButton(0))
			{
				m_IsPressed = false;
			}
			else
			{
				float dx = Input.mousePosition.x - m_PressX;
				// Once set, m_IsScroll stays on until release, even if the pointer comes back
				// within m_DragStart.
				if (Mathf.Abs(dx) > m_DragStart)
					m_IsScroll = true;
				if (m_IsScroll)
					SetListX(m_PressListX + dx);
			}
		}
		if (m_IsAnim)
		{
			float x = m_List.transform.localPosition.x;
			float step = m_Speed * Time.deltaTime;
			// Snaps to the target when it is within one frame's step, so the glide never
			// overshoots; the arrows update only then.
			if (Mathf.Abs(m_TargetX - x) <= step)
			{
				SetListX(m_TargetX);
				m_IsAnim = false;
				CheckArrowVisible();
			}
			else
				SetListX(x + Mathf.Sign(m_TargetX - x) * step);
		}
	}

	public virtual void OnInputBegin()
	{
		m_IsPressed = true;
		m_IsScroll = false;
		m_PressX = Input.mousePosition.x;
		m_PressListX = m_List.transform.localPosition.x;
	}

	public virtual void OnInputEnded()
	{
		m_IsPressed = false;
		m_IsScroll = false;
		// A list moved left by d shows entry d/m_ItemWidth, rounded: m_OrgX 0, x -260 and width
		// 100 give 2.6, so 3, then clamped by MoveTo.
		MoveTo(Mathf.RoundToInt((m_OrgX - m_List.transform.localPosition.x) / m_ItemWidth));
	}

	public virtual void Move2Left()
	{
		MoveTo(m_CurIndex - 1);
	}

	public virtual void Move2Right()
	{
		MoveTo(m_CurIndex + 1);
	}

	public virtual void MoveTo(int index)
	{
		m_CurIndex = Mathf.Clamp(index, 0, GetMaxIndex());
		// Index 2 with width 100 puts the list 200 units left of m_OrgX.
		m_TargetX = m_OrgX - m_CurIndex * m_ItemWidth;
		m_IsAnim = true;
	}

	public virtual void CheckArrowVisible()
	{
		if (m_LeftArrow != null)
			m_LeftArrow.SetActiveRecursively(m_CurIndex > 0);
		if (m_RightArrow != null)
			m_RightArrow.SetActiveRecursively(m_CurIndex < GetMaxIndex());
	}

	public virtual void HideArrows()
	{
		if (m_LeftArrow != null)
			m_LeftArrow.SetActiveRecursively(false);
		if (m_RightArrow != null)
			m_RightArrow.SetActiveRecursively(false);
	}

	private void SetListX(float x)
	{
		Vector3 p = m_List.transform.localPosition;
		p.x = x;
		m_List.transform.localPosition = p;
	}
}
