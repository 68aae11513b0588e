using UnityEngine;

/// <summary>
/// Debug read-out of a car's driving values, on the race main; Target is the player's car.
/// </summary>
public class CarTelemetry : MonoBehaviour
{
	public CarControl Target;
}
