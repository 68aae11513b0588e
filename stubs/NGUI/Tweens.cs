// Stand-in for the UI toolkit's (NGUI) tweening: the AnimationOrTween enums, UITweener and
// TweenPosition (moved over the engine's player loop), UIButtonTween and ActiveAnimation.
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
	public enum EnableCondition { DoNothing, EnableThenPlay, IgnoreDisabledState }
	public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 }
}

// Runs its factor from 0 to 1 (or back) over duration seconds while enabled; at the end it turns
// itself off, sends callWhenFinished (with itself) to eventReceiver and calls onFinished.
public abstract class UITweener : MonoBehaviour
{
	public delegate void OnFinished(UITweener tween);

	public float duration = 1f;
	public int tweenGroup;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;
	public float factor;
	public bool forward = true;

	/// <summary>
	/// Moves linearly and plays once. NGUI's UITweener also offers easing, looping and ping-pong
	/// through its method and style settings.
	/// </summary>
	public virtual void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		factor = Mathf.Clamp01(factor + (forward ? step : -step));
		Sample(factor);
		if (forward ? factor < 1f : factor > 0f) return;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		if (onFinished != null) onFinished(this);
	}

	protected abstract void Sample(float f);

	public void Play(bool forward) { this.forward = forward; enabled = true; }

	// Back to the start of the current direction.
	public void Reset() { factor = forward ? 0f : 1f; Sample(factor); }

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tw = (T)go.GetComponent(typeof(T));
		if (tw == null) tw = (T)go.AddComponent(typeof(T));
		tw.duration = duration;
		tw.factor = 0f;
		tw.forward = true;
		tw.enabled = true;
		return tw;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float f) { transform.localPosition = from * (1f - f) + to * f; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tp = Begin<TweenPosition>(go, duration);
		tp.from = go.transform.localPosition;
		tp.to = pos;
		return tp;
	}
}

// Plays the tweens of tweenGroup on tweenTarget (this object when unset).
public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward;
	public bool resetOnPlay;
	public AnimationOrTween.EnableCondition ifDisabledOnPlay = AnimationOrTween.EnableCondition.DoNothing;
	public AnimationOrTween.DisableCondition disableWhenFinished = AnimationOrTween.DisableCondition.DoNotDisable;
	public bool includeChildren;
	public GameObject eventReceiver;
	public string callWhenFinished;

	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		if (!go.active)
		{
			if (ifDisabledOnPlay != AnimationOrTween.EnableCondition.EnableThenPlay) return;
			NGUITools.SetActive(go, true);
		}
		if (playDirection == AnimationOrTween.Direction.Reverse) forward = !forward;
		foreach (Component c in go.GetComponentsInChildren(typeof(UITweener)))
		{
			UITweener tw = (UITweener)c;
			if (tw.tweenGroup != tweenGroup || (!includeChildren && tw.gameObject != go)) continue;
			bool dir = playDirection == AnimationOrTween.Direction.Toggle ? !tw.forward : forward;
			tw.eventReceiver = eventReceiver;
			tw.callWhenFinished = callWhenFinished;
			tw.onFinished = OnTweenFinished;
			if (resetOnPlay) { tw.forward = dir; tw.Reset(); }
			tw.Play(dir);
		}
	}

	void OnTweenFinished(UITweener tw)
	{
		int end = tw.forward ? 1 : -1;
		if ((int)disableWhenFinished == end) NGUITools.SetActive(tw.gameObject, false);
	}

	/// <summary>
	/// Only a click starts the tweens here. NGUI's UIButtonTween can instead be triggered by hover,
	/// press, selection and other events through its trigger setting.
	/// </summary>
	public virtual void OnClick() { if (enabled) Play(true); }
}

// Watches an animation clip played through Play and calls onFinished once it stops.
public class ActiveAnimation : MonoBehaviour
{
	public delegate void OnFinished(ActiveAnimation anim);

	public OnFinished onFinished;
	Animation mAnim;
	string mClip;

	/// <summary>
	/// playDirection is ignored here and the clip always plays forward, whereas NGUI's
	/// ActiveAnimation can play it backwards.
	/// </summary>
	public static ActiveAnimation Play(Animation anim, string clipName, AnimationOrTween.Direction playDirection)
	{
		if (anim == null) return null;
		ActiveAnimation aa = (ActiveAnimation)anim.GetComponent(typeof(ActiveAnimation));
		if (aa == null) aa = (ActiveAnimation)anim.gameObject.AddComponent(typeof(ActiveAnimation));
		aa.mAnim = anim;
		aa.mClip = clipName;
		aa.enabled = true;
		if (string.IsNullOrEmpty(clipName)) anim.Play(); else anim.Play(clipName);
		return aa;
	}

	public virtual void Update()
	{
		if (mAnim == null || (string.IsNullOrEmpty(mClip) ? mAnim.isPlaying : mAnim.IsPlaying(mClip))) return;
		enabled = false;
		if (onFinished != null) onFinished(this);
	}
}
