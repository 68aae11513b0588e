using UnityEngine;

/// <summary>
/// The race camera (BaseGameMain.MainCamera): follows Target from the view chosen by switchCam.
/// Rendering is engine work; the camera keeps its target and view.
/// </summary>
public class CarCamera : MonoBehaviour
{
	public Transform Target;
	public int m_View;
}
