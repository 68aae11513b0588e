using UnityEngine;

/// <summary>
/// A point of a stage's AI path, an object named "NodePoint" under the stage's "AI" object; its
/// place among them is its node id.
/// </summary>
public class NodePoint : MonoBehaviour
{
}
