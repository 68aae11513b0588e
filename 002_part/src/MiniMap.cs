using UnityEngine;
using System.Collections;

/// <summary>
/// The mini map camera: stays above the player's car and marks the other cars.
/// </summary>
public class MiniMap : MonoBehaviour
{
	public GameObject m_Target;
	public ArrayList m_OtherCars = new ArrayList();
	public float m_Height = 100;

	public virtual void AddOtherCar(GameObject car)
	{
		m_OtherCars.Add(car);
	}

	public virtual void LateUpdate()
	{
		if(m_Target != null)
			transform.position = m_Target.transform.position + Vector3.up * m_Height;
	}
}
