/// <summary>
/// Start records the object's original local scale. SetScale then multiplies its x and y by a
/// factor and leaves z as it is. ResetScale restores the recorded scale.
/// </summary>
[System.Serializable]
public class ScaleUISize : UnityEngine.MonoBehaviour {
    public UnityEngine.Vector3 m_OrgLocalScale;
    public float m_Scale;
    public virtual void Start() => m_OrgLocalScale = this.transform.localScale;
    public virtual void SetScale(float scale) {
        m_Scale = scale;
        // For example, an original x of 2 with a scale of 0.5 gives 1, and y is worked out the
        // same way.
        float scaledX = m_OrgLocalScale.x * m_Scale;
        UnityEngine.Vector3 localScale = this.transform.localScale;
        localScale.x = scaledX;
        this.transform.localScale = localScale;
        float scaledY = m_OrgLocalScale.y * m_Scale;
        localScale = this.transform.localScale;
        localScale.y = scaledY;
        this.transform.localScale = localScale;
    }
    public virtual void ResetScale() => this.transform.localScale = m_OrgLocalScale;
}
