/// <summary>
/// On start, scales x and y by screen height divided by 800 when the screen is taller than 800
/// pixels, setting z to 1.
/// </summary>
[System.Serializable]
public class ScaleWithScreen : UnityEngine.MonoBehaviour {
    public virtual void Start() {
        float factor = UnityScript.Lang.UnityBuiltins.parseFloat(UnityEngine.Screen.height) / 800f;
        if (!(factor <= 1f)) this.transform.localScale = new UnityEngine.Vector3(factor, factor, 1f);
    }
}
