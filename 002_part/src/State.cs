/// <summary>
/// Serializable record pairing a float timestamp with three Vector3 values and a Quaternion.
/// </summary>
[System.Serializable()]
public class State
{
    public float timestamp;
    public UnityEngine.Vector3 pos;
    public UnityEngine.Vector3 velocity;
    public UnityEngine.Quaternion rot;
    public UnityEngine.Vector3 angularVelocity;
}
