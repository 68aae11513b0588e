/*
 * Renders one row of a race ranking display: a background object and a UILabel that shows the
 * car's user info, both parented under this row's transform. The board supplies the parts in
 * order: setBackGround first, because it computes m_PosX, which initLocalPositions then uses to
 * lay out both pieces. setNameText and setUserColor share the same label styling: a larger, (1,
 * 0.83, 0)-colored label for the own car while connected, white for other connected cars, and red
 * when not connected. Assigning a car through setCar restyles the label right away.
 */
using System;


[Serializable]
public class SpeedRank : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject m_BackGround;
	public UnityEngine.GameObject m_RankText;
	public UILabel m_RankTextComponent;
	public int m_Ranking;
	public UnityEngine.GameObject m_Car;
	public bool isLocal;
	public float m_PosX;
	public CarGameLogic carLogic;
	public SpeedRank()
	{
	}

	/// <summary>
	/// Lays the row out leftward from its origin, using m_PosX from setBackGround. For example, a
	/// background with scale x of 100 gives m_PosX 50, so the background sits at x = -50 and the
	/// label at x = -60, y = 3.
	/// </summary>
	public  virtual void initLocalPositions()
	{
		if (m_RankText != null)
		{
			m_RankText.transform.localPosition = new UnityEngine.Vector3(-(m_PosX + 10), 3, 0);
		}
		if (m_BackGround != null)
		{
			m_BackGround.transform.localPosition = new UnityEngine.Vector3(-m_PosX, 0, 0);
		}
	}

	/// <summary>
	/// Takes ownership of the label object and reparents it under this row. Without a car the label
	/// is blanked; otherwise it gets the user info, scale and color described above.
	/// </summary>
	public  virtual void setNameText(UnityEngine.GameObject name)
	{
		m_RankText = name;
		m_RankTextComponent = (UILabel)m_RankText.GetComponent(typeof(UILabel));
		if (carLogic != null)
		{
			m_RankTextComponent.text = carLogic.getUserInfo();
			if (carLogic.m_Connected)
			{
				// The row counts as the player's own car only when its user info equals
				// m_MyCarName on the same logic component.
				if (carLogic.getUserInfo() == carLogic.m_MyCarName)
				{
					UnityEngine.Vector3 localScaleX;
					UnityEngine.Vector3 localScaleY;
					localScaleX = name.transform.localScale;
					localScaleX.x = 26.0f;
					name.transform.localScale = localScaleX;
					localScaleY = name.transform.localScale;
					localScaleY.y = 26.0f;
					name.transform.localScale = localScaleY;
					m_RankTextComponent.color = new UnityEngine.Color(1.0f, 0.83f, 0);
				}
				else
				{
					UnityEngine.Vector3 localScaleX;
					UnityEngine.Vector3 localScaleY;
					localScaleX = name.transform.localScale;
					localScaleX.x = 22.0f;
					name.transform.localScale = localScaleX;
					localScaleY = name.transform.localScale;
					localScaleY.y = 22.0f;
					name.transform.localScale = localScaleY;
					m_RankTextComponent.color = UnityEngine.Color.white;
				}
			}
			else
			{
				UnityEngine.Vector3 localScaleX;
				UnityEngine.Vector3 localScaleY;
				localScaleX = name.transform.localScale;
				localScaleX.x = 22.0f;
				name.transform.localScale = localScaleX;
				localScaleY = name.transform.localScale;
				localScaleY.y = 22.0f;
				name.transform.localScale = localScaleY;
				m_RankTextComponent.color = UnityEngine.Color.red;
			}
		}
		else
		{
			m_RankTextComponent.text = string.Empty;
		}
		m_RankText.transform.parent = this.transform;
	}

	/// <summary>
	/// Activates the background and stores half its x scale as m_PosX. This must run before
	/// initLocalPositions, or that method uses a stale offset.
	/// </summary>
	public  virtual void setBackGround(UnityEngine.GameObject background)
	{
		m_BackGround = background;
		m_BackGround.active = true;
		m_PosX = m_BackGround.transform.localScale.x * 0.5f;
		m_BackGround.transform.parent = this.transform;
	}

	public  virtual void setName(string name)
	{
		m_RankTextComponent.text = name;
	}

	/// <summary>
	/// Only stores the rank; the board moves the row to the matching slot when it next calls
	/// printAllUsers.
	/// </summary>
	public  virtual void setRanking(int rank)
	{
		m_Ranking = rank;
	}

	/// <summary>
	/// Reapplies the same styling as setNameText to the existing label, checking each object first.
	/// It does nothing while no car logic is attached.
	/// </summary>
	public  virtual void setUserColor()
	{
		if (carLogic)
		{
			if (carLogic.m_Connected)
			{
				if (carLogic.getUserInfo() == carLogic.m_MyCarName)
				{
					if (m_RankText)
					{
						UnityEngine.Vector3 localScaleX;
						localScaleX = m_RankText.transform.localScale;
						localScaleX.x = 26.0f;
						m_RankText.transform.localScale = localScaleX;
					}
					if (m_RankText)
					{
						UnityEngine.Vector3 localScaleY;
						localScaleY = m_RankText.transform.localScale;
						localScaleY.y = 26.0f;
						m_RankText.transform.localScale = localScaleY;
					}
					if (m_RankTextComponent)
						m_RankTextComponent.color = new UnityEngine.Color(1.0f, 0.83f, 0);
				}
				else
				{
					if (m_RankText)
					{
						UnityEngine.Vector3 localScaleX;
						localScaleX = m_RankText.transform.localScale;
						localScaleX.x = 22.0f;
						m_RankText.transform.localScale = localScaleX;
					}
					if (m_RankText)
					{
						UnityEngine.Vector3 localScaleY;
						localScaleY = m_RankText.transform.localScale;
						localScaleY.y = 22.0f;
						m_RankText.transform.localScale = localScaleY;
					}
					if (m_RankTextComponent)
						m_RankTextComponent.color = UnityEngine.Color.white;
				}
			}
			else
			{
				if (m_RankText)
				{
					UnityEngine.Vector3 localScaleX;
					localScaleX = m_RankText.transform.localScale;
					localScaleX.x = 22.0f;
					m_RankText.transform.localScale = localScaleX;
				}
				if (m_RankText)
				{
					UnityEngine.Vector3 localScaleY;
					localScaleY = m_RankText.transform.localScale;
					localScaleY.y = 22.0f;
					m_RankText.transform.localScale = localScaleY;
				}
				if (m_RankTextComponent)
					m_RankTextComponent.color = UnityEngine.Color.red;
			}
		}
	}

	/// <summary>
	/// The car object must carry a CarGameLogic component, which the label text and styling read
	/// from.
	/// </summary>
	public  virtual void setCar(UnityEngine.GameObject car)
	{
		m_Car = car;
		carLogic = (CarGameLogic)m_Car.GetComponent(typeof(CarGameLogic));
		setUserColor();
	}

	/// <summary>
	/// A row with a label but no car is shown empty: its text is cleared and its background hidden.
	/// In that branch m_BackGround must already be set.
	/// </summary>
	public  virtual void setPosition(UnityEngine.Vector3 pos)
	{
		this.transform.localPosition = pos;
		if (m_RankTextComponent != null)
		{
			if (carLogic != null)
			{
				m_RankTextComponent.text = carLogic.getUserInfo();
			}
			else
			{
				m_RankTextComponent.text = string.Empty;
				m_BackGround.active = false;
			}
		}
	}

	public  virtual void Main()
	{
	}
}
