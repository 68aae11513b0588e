/*
 * Plays a list of animation clips one after another, with Sequence holding the settings for one
 * step. StartSequence plays the first entry. When an entry has both a receiver and a finish
 * callback name, Play attaches an AnimationMessage that sends NextSequence to this object once the
 * clip passes customTime. NextSequence advances the index and plays the next entry until
 * IsDoneSequence holds.
 */
using UnityEngine;
using System;

[Serializable]
public class Sequence {
	public Animation 	target;
	public string		clipName;
	public AnimationOrTween.Direction	playDirection = AnimationOrTween.Direction.Forward;
	public _EventTime	eventTime = _EventTime.EndTime;
	public float  		customTime;
	public GameObject	eventReceiver;
	public string		callWhenFinished;
}

[Serializable]
public class AnimationSequence : MonoBehaviour {

	public Sequence[] m_sequence;
	private int m_sequenceIndex;
	private ActiveAnimation.OnFinished onFinished;
	
	public virtual void  Start (){
		
	}
	
	public virtual void  Update (){
			
	}
	
	public virtual void  Play ( Sequence sequence , bool forward  )
	{
		if(sequence.target == null) sequence.target = (Animation)gameObject.GetComponentInChildren(typeof(Animation));
		
		if(sequence.target != null)
		{
			int direction = (int)sequence.playDirection;
			// Playing backwards negates the direction's integer value, so the chosen direction is
			// turned the other way.
			AnimationOrTween.Direction playDirection = forward ? sequence.playDirection : (AnimationOrTween.Direction)(direction * -1);
			
			ActiveAnimation ac = ActiveAnimation.Play( sequence.target, sequence.clipName, playDirection );
			if(ac == null) return;
			ac.onFinished = onFinished;
			if(sequence.eventReceiver != null && !string.IsNullOrEmpty(sequence.callWhenFinished))
			{
				// A message left by an earlier sequence on the same animation has already fired, so a
				// fresh one takes its place.
				AnimationMessage message = (AnimationMessage)ac.GetComponent(typeof(AnimationMessage));
				if(message != null) Component.Destroy(message);
				message = (AnimationMessage)ac.gameObject.AddComponent(typeof(AnimationMessage));
				if(sequence.target == null) message.m_Animation = (Animation)gameObject.GetComponentInChildren(typeof(Animation));
				else	message.m_Animation = sequence.target;
				// The attached message is always custom-time: NextSequence fires once the clip's
				// time within its loop passes customTime, whatever the entry's eventTime holds.
				message.m_EventTime = _EventTime.CustomTime;
				message.m_Time = sequence.customTime;
				message.m_Target = gameObject;
				message.m_Message = "NextSequence";
				
			}
		}
	}
	public virtual void  StartSequence (){
		if(!System.Object.Equals(m_sequence, null)){
			m_sequenceIndex = 0;
			Play(m_sequence[m_sequenceIndex], true);
		}
	}
	
	public virtual void  NextSequence (){
		m_sequenceIndex++;
		// Once the index passes the last entry, nothing more is played.
		if(!IsDoneSequence()) Play(m_sequence[m_sequenceIndex], true);
	}
	
	
	public virtual bool  IsDoneSequence (){
		return (m_sequence.Length <= m_sequenceIndex) ? true : false;
	}
	
	/// <summary>
	/// This removes the whole game object immediately, not just this component.
	/// </summary>
	public virtual void  Destroy (){
		Component.DestroyImmediate(gameObject);
	}
	
	
}
