/*
 * Drives a looping fire sprite: Awake finds the child quad, the Animation and its playing state,
 * and Update keeps that state's speed at animSpeed while stepping the child's texture offset each
 * time normalized time passes another animROC interval. ChangeState maps one 0-to-1 intensity to
 * speed, step interval and an interpolated width and depth scale.
 */
using UnityEngine;

[System.Serializable]
public class FireAnimationManager : MonoBehaviour {

	public float animSpeed = 0.5f;
	public float animROC = 0.33f;
	
	public float curWidth = 1;
	public float curHeight = 1;

	private GameObject fire;
	private Animation fireAnim;
	private AnimationState curAnimState;

	private float texChangeTime = 0;

	/// <summary>
	/// Each row holds an X scale, a Y intensity threshold and a Z scale; rows must stay sorted by
	/// threshold for the pair search in ChangeState.
	/// </summary>
	private Vector3[] ScaleStep = 
		new Vector3[]{
						new Vector3(80, 0, 10),
		                new Vector3(200, 0.25f, 80),
		                new Vector3(220, 0.50f, 130),
		                new Vector3(225, 0.75f, 145),
		                new Vector3(230, 1.00f, 160)
						};
	private int ScaleStepIdx = 0;

	#region EventHandler

	// Use this for initialization
	public void Awake () {
		fire = transform.FindChild("ui_bg_Fire 1").gameObject;
		if(fire == null)
			SMDebug.Log("Cannot Get (ui_bg_Fire 1)");
			
		fireAnim = (Animation)GetComponent(typeof(Animation));
		if(fireAnim == null)
			SMDebug.Log("Cannot Get (AnimationState)");
		
		if(fireAnim != null)
			curAnimState = GetCurAnimState(fireAnim);
		if(curAnimState != null)
			curAnimState.normalizedSpeed = animSpeed;
		
		texChangeTime = animROC;
	}
	
	// Update is called once per frame
	public void Update () {
		
		if( fireAnim && curAnimState != null )
		{
		curAnimState.normalizedSpeed = animSpeed;
		
		// texChangeTime accumulates rather than resetting, so with animROC 0.33 the texture steps
		// at normalized times 0.33, 0.66, 0.99 and onward as normalized time keeps growing.
		if(curAnimState.normalizedTime > texChangeTime)
		{
			ChangeTex(fire);
			texChangeTime += animROC;
		}
		}
	}

	/// <summary>
	/// Returns the first state the Animation reports as playing, or null when none is playing or
	/// anim is missing.
	/// </summary>
	public AnimationState GetCurAnimState(Animation anim)
	{
		if(anim)
		{
			foreach(AnimationState state in anim)
			{
				if(anim.IsPlaying(state.name))
					return state;
			}
		}
		else
			return null;
			
		return null;
	}

	public void ChangeTex(GameObject obj)
	{
		Vector2 texOffset = obj.renderer.material.GetTextureOffset("_MainTex");

		// Offsets cycle 0, 0.33, 0.66, then 0.99 exceeds 0.90 and wraps to 0, so three frames of
		// the texture show in turn.
		texOffset.x += 0.33f;
		if(texOffset.x > 0.90f)
			texOffset.x = 0;

		if(obj != null)
			obj.renderer.material.SetTextureOffset("_MainTex", texOffset);
		else
			SMDebug.Log("obj is null");
	}

	public void ChangeState(float val)
	{
		// Intensity 0 gives speed 0.5 and interval 0.33, intensity 1 gives speed 1.5 and interval
		// 0.05, so a stronger fire animates and flickers faster.
		animSpeed = Mathf.Lerp(0.5f, 1.5f, val);
		animROC = Mathf.Lerp(0.33f, 0.05f, val);
		
		for(int i=0;i<ScaleStep.Length-1;++i)
		{
			// A val below 0, or at 1 and above, matches no pair and leaves the scale unchanged.
			if(ScaleStep[i].y <= val && val< ScaleStep[i+1].y)
			{
				// t is how far val lies from the lower threshold to the upper one. For example,
				// val 0.6 uses the pair 220..225 with t 0.4, giving x 222.
				float t = (val - ScaleStep[i].y) / (ScaleStep[i+1].y - ScaleStep[i].y);
				float valX = Mathf.Lerp(ScaleStep[i].x, ScaleStep[i+1].x, t);
			
				transform.localScale = new Vector3(valX,
													transform.localScale.y,
													transform.localScale.z);
													
				float valZ = Mathf.Lerp(ScaleStep[i].z, ScaleStep[i+1].z, t);
			
				transform.localScale = new Vector3(transform.localScale.x,
													transform.localScale.y,
													valZ);
			}
		}
	}

	#endregion
}
