using UnityEngine;

/// <summary>
/// The car's engine sound. Audio playback is engine work and stays plain: the race main switches it
/// on and off through m_enable.
/// </summary>
public class CarSound : MonoBehaviour
{
	public bool m_enable;
}
