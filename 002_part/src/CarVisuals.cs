using UnityEngine;

/// <summary>
/// Display side of a car: the lounge turns off its wheel spin. The driving visuals are engine
/// work and stay plain.
/// </summary>
[System.Serializable]
public class CarVisuals : MonoBehaviour
{
	public bool m_EnableWheelRotate = true;
}
