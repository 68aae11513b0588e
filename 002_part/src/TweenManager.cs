/*
 * Plays a list of timed tween entries from one timeline. Start sorts the entries by start time and
 * gets or adds a single UIButtonTween. Each frame, the next due entry has its settings copied into
 * that shared tween and is played, or, for curve entries, the TransPosAlongCurve on its target is
 * played instead. Entries can play forward or mirrored backward over m_TotalTweenTime. A separate
 * countdown deactivates targets that were flagged through DisableWhenFinished. When the total time
 * passes, the end message is sent and m_PlayType decides whether to stop, loop or ping-pong.
 */
using UnityEngine;
using AnimationOrTween;

[System.Serializable]
public class _TweenManager
{
    public bool isCurve;
    public GameObject tweenTarget;
    public float tweenStartTime;		//tween何時開始
    /// <summary>
    /// Seconds to wait after the disable flag is set. StartDisableTimer counts it down and never
    /// restores it, so after one use a later flag disables on the next tick.
    /// </summary>
    public float tweenDisableTime;
    public int tweenGroup;
    public Direction playDirection = Direction.Forward;
    public bool resetOnPlay = false;
    public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
    public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
    public bool includeChildren = false;
    public GameObject eventReceiver;
    public string callWhenFinished;

    /// <summary>
    /// Set by DisableWhenFinished and cleared once the target has been deactivated.
    /// </summary>
    private bool tweenDisable = false;     //tween完後，disable掉

    public virtual bool GetTweenDisable()
    {
        return tweenDisable;
    }
    public virtual void SetTweenDisable(bool disable)
    {
        tweenDisable = disable;
    }
}

[System.Serializable]
public class TweenManager : MonoBehaviour
{
    public _TweenManager[] m_TweenManager;

    private float m_StartTime;
    private float m_DeltaTime;
    /// <summary>
    /// Start time of the entry at m_CurTweenIndex, the next one due to fire.
    /// </summary>
    private float m_EventSpot;
    public float m_TotalTweenTime = 3;



    public _EventType m_EventType = _EventType.Active;
    public _PlayDirection m_PlayDirection = _PlayDirection.Forward;
    public _PlayType m_PlayType = _PlayType.Once;
    public _UpdateType m_UpdateType = _UpdateType.Update;
    public _EndEvent m_EndEvent = _EndEvent.DoNothing;
    public GameObject m_EventReceiver;
    public string m_CallWhenFinished;

    private bool m_IsPlaying = false;
    /// <summary>
    /// Forward playback counts up to Length, and backward counts down to -1; both values mean every
    /// entry has fired.
    /// </summary>
    private int m_CurTweenIndex;        //目前tween到第幾個event_timeset
    /// <summary>
    /// One shared component reused for every entry, so each play overwrites the previous entry's
    /// settings.
    /// </summary>
    private UIButtonTween m_ButtonTween;


    public void Start()
    {

        if (m_TweenManager != null)
        {
            //取得btnTween
            m_ButtonTween = (UIButtonTween)GetComponent(typeof(UIButtonTween));

            if (m_ButtonTween == null)
                m_ButtonTween = (UIButtonTween)gameObject.AddComponent(typeof(UIButtonTween));

            if (m_TweenManager.Length > 1)
            {
                //排序_TweenManager序列
                for (int i = 1; i < m_TweenManager.Length; i++)
                {
                    for (int j = 0; j < (m_TweenManager.Length - i); j++)
                    {
                        if (m_TweenManager[j].tweenStartTime > m_TweenManager[j + 1].tweenStartTime)
                        {
                            _TweenManager tmp = null;
                            tmp = m_TweenManager[j];
                            m_TweenManager[j] = m_TweenManager[j + 1];
                            m_TweenManager[j + 1] = tmp;
                        }
                    }

                }
            }
            // Forward begins at the earliest entry and backward at the latest.
            m_CurTweenIndex = m_PlayDirection == _PlayDirection.Forward ? 0 : m_TweenManager.Length - 1;
            m_EventSpot = m_TweenManager[m_CurTweenIndex].tweenStartTime;

            if (m_EventType == _EventType.Active)
            {
                m_StartTime = Time.time;
                m_IsPlaying = true;
            }
        }
    }

    public void Update()
    {
        if (m_UpdateType == _UpdateType.Update && m_IsPlaying)
        {
            m_DeltaTime = Time.time - m_StartTime;
            if (m_TweenManager != null)
            {
                //正向
                if (m_PlayDirection == _PlayDirection.Forward)
                {
                    // At most one entry fires per frame, so entries sharing a start time fire on
                    // consecutive frames.
                    if (m_EventSpot <= m_DeltaTime && m_CurTweenIndex < m_TweenManager.Length)
                    {
                        SetTweenButton(m_ButtonTween, m_TweenManager[m_CurTweenIndex]);
                        if (m_TweenManager[m_CurTweenIndex].isCurve)
                            ((TransPosAlongCurve)m_ButtonTween.tweenTarget.GetComponent(typeof(TransPosAlongCurve))).Play(true);
                        else
                            m_ButtonTween.Play(true);

                        //換index
                        if (++m_CurTweenIndex < m_TweenManager.Length)
                            m_EventSpot = m_TweenManager[m_CurTweenIndex].tweenStartTime;
                    }
                }
                //向後
                else
                {
                    // Backward mirrors time: an entry at start time s fires once elapsed exceeds
                    // total - s. Example: with a total of 3, an entry at 2.5 fires after 0.5 s.
                    if (m_EventSpot > m_TotalTweenTime - m_DeltaTime && m_CurTweenIndex > -1)
                    {
                        SetTweenButton(m_ButtonTween, m_TweenManager[m_CurTweenIndex]);
                        if (m_TweenManager[m_CurTweenIndex].isCurve)
                            ((TransPosAlongCurve)m_ButtonTween.tweenTarget.GetComponent(typeof(TransPosAlongCurve))).Play(false);
                        else
                            m_ButtonTween.Play(false);

                        //換index
                        if (--m_CurTweenIndex > -1)
                            m_EventSpot = m_TweenManager[m_CurTweenIndex].tweenStartTime;

                    }

                }
                // Runs every frame while playing, after any firing, so the disable countdown ticks
                // in frame time.
                StartDisableTimer(Time.deltaTime);
            }
            // The end is judged only by total time, whether or not every entry has fired.
            if (IsEndEvent())
            {
                if (m_EndEvent == _EndEvent.SendMessage)
                {
                    SMDebug.Log("EndEvent");
                    if (m_EventReceiver == null)
                        SendMessage(m_CallWhenFinished, gameObject, SendMessageOptions.DontRequireReceiver);
                    else
                        m_EventReceiver.SendMessage(m_CallWhenFinished, gameObject, SendMessageOptions.DontRequireReceiver);
                }
                //設定PlayerType
                switch (m_PlayType)
                {
                    case _PlayType.Once:
                        m_IsPlaying = false;
                        break;
                    case _PlayType.Loop:
                        // Restarts from the first entry in the current direction with a fresh
                        // timer.
                        m_CurTweenIndex = m_PlayDirection == _PlayDirection.Forward ? 0 : m_TweenManager.Length - 1;
                        m_EventSpot = m_TweenManager[m_CurTweenIndex].tweenStartTime;
                        m_StartTime = Time.time;
                        break;
                    case _PlayType.PingPong:
                        // If every entry fired, the index sits one past the end (Length or -1).
                        // One step back lands on the last entry played, and m_EventSpot still
                        // holds that entry's time, so the reversed pass starts with it.
                        if (m_PlayDirection == _PlayDirection.Forward)
                        {
                            m_CurTweenIndex--;
                            m_PlayDirection = _PlayDirection.Backward;
                        }
                        else
                        {
                            m_CurTweenIndex++;
                            m_PlayDirection = _PlayDirection.Forward;
                        }
                        m_StartTime = Time.time;
                        break;
                }
            }
        }
    }

    public void FixedUpdate()
    {
        // Same steps as Update. Inside FixedUpdate, Unity reports Time.deltaTime as the fixed
        // step, so the disable countdown ticks in fixed steps.
        if (m_UpdateType == _UpdateType.FixedUpdate && m_IsPlaying)
        {
            m_DeltaTime = Time.time - m_StartTime;
            if (m_TweenManager != null)
            {
                //正向
                if (m_PlayDirection == _PlayDirection.Forward)
                {
                    if (m_EventSpot <= m_DeltaTime && m_CurTweenIndex < m_TweenManager.Length)
                    {
                        SetTweenButton(m_ButtonTween, m_TweenManager[m_CurTweenIndex]);
                        if (m_TweenManager[m_CurTweenIndex].isCurve)
                            ((TransPosAlongCurve)m_ButtonTween.tweenTarget.GetComponent(typeof(TransPosAlongCurve))).Play(true);
                        else
                            m_ButtonTween.Play(true);

                        //換index
                        if (++m_CurTweenIndex < m_TweenManager.Length)
                            m_EventSpot = m_TweenManager[m_CurTweenIndex].tweenStartTime;
                    }
                }
                //向後
                else
                {
                    if (m_EventSpot > m_TotalTweenTime - m_DeltaTime && m_CurTweenIndex > -1)
                    {
                        SetTweenButton(m_ButtonTween, m_TweenManager[m_CurTweenIndex]);
                        if (m_TweenManager[m_CurTweenIndex].isCurve)
                            ((TransPosAlongCurve)m_ButtonTween.tweenTarget.GetComponent(typeof(TransPosAlongCurve))).Play(false);
                        else
                            m_ButtonTween.Play(false);

                        //換index
                        if (--m_CurTweenIndex > -1)
                            m_EventSpot = m_TweenManager[m_CurTweenIndex].tweenStartTime;

                    }

                }
                StartDisableTimer(Time.deltaTime);
            }
            if (IsEndEvent())
            {
                if (m_EndEvent == _EndEvent.SendMessage)
                {
                    SMDebug.Log("EndEvent");
                    if (m_EventReceiver == null)
                        SendMessage(m_CallWhenFinished, gameObject, SendMessageOptions.DontRequireReceiver);
                    else
                        m_EventReceiver.SendMessage(m_CallWhenFinished, gameObject, SendMessageOptions.DontRequireReceiver);
                }
                //設定PlayerType
                switch (m_PlayType)
                {
                    case _PlayType.Once:
                        m_IsPlaying = false;
                        break;
                    case _PlayType.Loop:
                        m_CurTweenIndex = m_PlayDirection == _PlayDirection.Forward ? 0 : m_TweenManager.Length - 1;
                        m_EventSpot = m_TweenManager[m_CurTweenIndex].tweenStartTime;
                        m_StartTime = Time.time;
                        break;
                    case _PlayType.PingPong:
                        if (m_PlayDirection == _PlayDirection.Forward)
                        {
                            m_CurTweenIndex--;
                            m_PlayDirection = _PlayDirection.Backward;
                        }
                        else
                        {
                            m_CurTweenIndex++;
                            m_PlayDirection = _PlayDirection.Forward;
                        }
                        m_StartTime = Time.time;
                        break;
                }
            }
        }
    }

    public void SetTweenButton(UIButtonTween tb, _TweenManager tm)
    {
        //default target為自己，即target = null
        if (tm.tweenTarget == null)
            tb.tweenTarget = gameObject;
        else
            tb.tweenTarget = tm.tweenTarget;
        tb.tweenGroup = tm.tweenGroup;
        tb.playDirection = tm.playDirection;
        tb.resetOnPlay = tm.resetOnPlay;
        tb.ifDisabledOnPlay = tm.ifDisabledOnPlay;
        tb.disableWhenFinished = tm.disableWhenFinished;
        tb.includeChildren = tm.includeChildren;
        tb.eventReceiver = tm.eventReceiver;
        tb.callWhenFinished = tm.callWhenFinished;
    }

    /// <summary>
    /// Ignored while playing. Otherwise it resets the index and the next due time for the chosen
    /// direction before starting the timer.
    /// </summary>
    public void Play(bool forward)
    {
        if (!m_IsPlaying)
        {
            m_PlayDirection = forward ? _PlayDirection.Forward : _PlayDirection.Backward;
            m_CurTweenIndex = m_PlayDirection == _PlayDirection.Forward ? 0 : m_TweenManager.Length - 1;
            m_EventSpot = m_TweenManager[m_CurTweenIndex].tweenStartTime;
            m_StartTime = Time.time;
            m_IsPlaying = true;
        }
    }

    /// <summary>
    /// Flags every entry whose target is the given component's GameObject and whose condition is
    /// DisableAfterReverse. Other entries are left alone.
    /// </summary>
    public void DisableWhenFinished(Component comp)
    {
        if (m_TweenManager != null)
        {
            for (int i = 0; i < m_TweenManager.Length; i++)
                if (m_TweenManager[i].tweenTarget == comp.gameObject)
                    if (m_TweenManager[i].disableWhenFinished == DisableCondition.DisableAfterReverse)
                        m_TweenManager[i].SetTweenDisable(true);
        }
    }

    public void StartDisableTimer(float deltaTime)
    {
        //disableWhenFinished
        if (m_TweenManager != null)
        {
            // A flagged entry either loses deltaTime from its countdown or, once the countdown is
            // at or below zero, has its target deactivated on the next call. With includeChildren
            // set, NGUITools.SetActive is used; otherwise only the target's own active flag is
            // cleared.
            for (int i = 0; i < m_TweenManager.Length; i++)
                if (m_TweenManager[i].GetTweenDisable())
                    if (m_TweenManager[i].tweenDisableTime <= 0)
                    {
                        if (m_TweenManager[i].includeChildren)
                            NGUITools.SetActive(m_TweenManager[i].tweenTarget, false);
                        else
                            m_TweenManager[i].tweenTarget.active = false;
                        m_TweenManager[i].SetTweenDisable(false);
                    }
                    else
                        m_TweenManager[i].tweenDisableTime -= deltaTime;
        }
    }

    private bool IsEndEvent()
    {
        // True only once elapsed strictly exceeds the total, so a total of 3 ends on the first
        // frame after 3 s.
        if (m_TotalTweenTime < m_DeltaTime)
            return true;
        else
            return false;
    }


}
