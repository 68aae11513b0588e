/// <summary>
/// Pulses the object's uniform local scale between 1 minus and 1 plus maxDeltaScale, following a
/// sine of time with period pi seconds.
/// </summary>
[System.Serializable]
public class ScaleEffect : UnityEngine.MonoBehaviour {
    public float maxDeltaScale;
    public ScaleEffect() => maxDeltaScale = 0.1f;
    public virtual void Update() {
        float delta = maxDeltaScale * UnityEngine.Mathf.Sin(2 * UnityEngine.Time.time);
        this.gameObject.transform.localScale = new UnityEngine.Vector3(1f + delta, 1f + delta, 1f + delta);
    }
}
