/*
 * Stretches this object's x scale to 1000 times the screen aspect ratio at start, e.g. 1777.8 on
 * 16:9.
 */
using UnityEngine;

[System.Serializable]
public class ResultBG : MonoBehaviour
{
	public virtual void Start () {
		float width = Screen.width;
		float height = Screen.height;
		float aspect = width/height;
        float clearscale = 1000 * aspect;
        Vector3 localscale = this.transform.localScale;
        localscale.x = clearscale;
        this.transform.localScale = localscale;
	}

	public virtual void Main () {
	}
}
