using UnityEngine;

/// <summary>
/// Marks a car whose inputs come from outside the player (an AI driver beside it writes them into
/// CarControl). The race main adds it before CarExternalInputAI and removes both from result cars.
/// </summary>
public class CarExternalInput : MonoBehaviour
{
}
