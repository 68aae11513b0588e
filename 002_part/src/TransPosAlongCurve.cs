/*
 * Moves this object's local position along a Bezier curve, from m_StartPos through the m_MiddlePos
 * control points to m_EndPos, over m_AnimationTime seconds. Playback starts in Start when
 * m_EventType is Active, or later through Play. Each frame, either Update or FixedUpdate (chosen
 * by m_UpdateType) turns elapsed time into a curve parameter and passes it to CalBezier. When a
 * pass ends, the finish message is sent and m_PlayType decides whether to stop, loop or reverse.
 */
using UnityEngine;

[System.Serializable]
public class TransPosAlongCurve : MonoBehaviour
{      
    public Vector3 m_StartPos;
    public Vector3 m_EndPos;
    private Vector3 m_OrgPos;
    /// <summary>
    /// Inner control points of the curve. When null, CalBezier falls back to a straight line
    /// between start and end.
    /// </summary>
    public Vector3[] m_MiddlePos;
	
    private float m_StartTime;
    private float m_DeltaTime;
    /// <summary>
    /// Seconds for one pass; elapsed time is divided by it. Zero makes the ratio infinite or NaN,
    /// which IsEndEvent treats as finished on the first frame.
    /// </summary>
    public float m_AnimationTime = 1;
	
	/// <summary>
	/// Gates both update paths. Start sets it when m_EventType is Active, Play sets it, and the
	/// Once play type clears it.
	/// </summary>
	private bool m_IsPlaying = false;
	
	
	
    public _EventType m_EventType = _EventType.Active;
    public _PlayDirection m_PlayDirection = _PlayDirection.Forward;
    public _PlayType m_PlayType = _PlayType.Once;
    /// <summary>
    /// Only the matching callback does any work; the other returns at once.
    /// </summary>
    public _UpdateType m_UpdateType = _UpdateType.Update;
	public _EndEvent m_EndEvent = _EndEvent.DoNothing;
    public _DebugType m_DebugType = _DebugType.DoNothing;
    public GameObject m_EventReceiver;
    public string m_CallWhenFinished;
 

	public void Start ()
	{
        m_OrgPos = transform.localPosition;
        
        if (m_EventType == _EventType.Active)
        {
            m_StartTime = Time.time;
            m_IsPlaying = true;
        }
	}

	public void Update () 
	{	
        if (m_UpdateType == _UpdateType.Update && m_IsPlaying)
        {
            // Forward uses the ratio as t. Backward uses 1 - ratio, so the same duration runs from
            // end to start. On the frame that passes the duration, t goes above 1 or below 0, and
            // CalBezier clamps it, so the object lands exactly on the final point.
            m_DeltaTime = Time.time - m_StartTime;

            if (m_PlayDirection == _PlayDirection.Forward)
                transform.localPosition = CalBezier(m_StartPos, m_MiddlePos, m_EndPos, m_DeltaTime / m_AnimationTime);
            else
                transform.localPosition = CalBezier(m_StartPos, m_MiddlePos, m_EndPos, 1 - m_DeltaTime / m_AnimationTime);

            if (IsEndEvent())
            {
                // The finish message goes out before the play type restarts or stops the motion.
                // With no receiver set, it is sent to this object; DontRequireReceiver means no
                // error if nobody handles it.
                switch (m_EndEvent)
                {
                        case _EndEvent.SendMessage:
                            if (m_EventReceiver == null)
                                SendMessage(m_CallWhenFinished, gameObject, SendMessageOptions.DontRequireReceiver);
                            else
                                m_EventReceiver.SendMessage(m_CallWhenFinished, gameObject, SendMessageOptions.DontRequireReceiver);                      
                            break;
                }
                // Once stops. Loop restarts the timer in the same direction. PingPong flips the
                // direction and restarts the timer, so the next pass retraces the curve.
                switch (m_PlayType)
                {
                    case _PlayType.Once:
                        m_IsPlaying = false;
                        break;
                    case _PlayType.Loop:
                        m_StartTime = Time.time;
                        break;
                    case _PlayType.PingPong:
                        if (m_PlayDirection == _PlayDirection.Forward)
                            m_PlayDirection = _PlayDirection.Backward;
                        else
                            m_PlayDirection = _PlayDirection.Forward;
                        m_StartTime = Time.time;
                        break;
                }
            }
            
        }

	}

    public void FixedUpdate()
    {
        if (m_UpdateType == _UpdateType.FixedUpdate && m_IsPlaying)
        {
            // Same steps as Update. Inside FixedUpdate, Unity's Time.time reports the fixed-step
            // clock.
            m_DeltaTime = Time.time - m_StartTime;

            if (m_PlayDirection == _PlayDirection.Forward)
                transform.localPosition = CalBezier(m_StartPos, m_MiddlePos, m_EndPos, m_DeltaTime / m_AnimationTime);
            else
                transform.localPosition = CalBezier(m_StartPos, m_MiddlePos, m_EndPos, 1 - m_DeltaTime / m_AnimationTime);

            if (IsEndEvent())
            {
                switch (m_EndEvent)
                {
                    case _EndEvent.SendMessage:
                        if (m_EventReceiver == null)
                            SendMessage(m_CallWhenFinished, gameObject, SendMessageOptions.DontRequireReceiver);
                        else
                            m_EventReceiver.SendMessage(m_CallWhenFinished, gameObject, SendMessageOptions.DontRequireReceiver);
                        break;
                }
                switch (m_PlayType)
                {
                    case _PlayType.Once:
                        m_IsPlaying = false;
                        break;
                    case _PlayType.Loop:
                        m_StartTime = Time.time;
                        break;
                    case _PlayType.PingPong:
                        if (m_PlayDirection == _PlayDirection.Forward)
                            m_PlayDirection = _PlayDirection.Backward;
                        else
                            m_PlayDirection = _PlayDirection.Forward;
                        m_StartTime = Time.time;
                        break;
                }
            }

        }
    }

    /// <summary>
    /// Ignored while a pass is running, so a second call cannot restart or reverse motion that is
    /// already under way.
    /// </summary>
    public void Play(bool forward)   
    {
        if (!m_IsPlaying)
        {
            m_PlayDirection = forward ? _PlayDirection.Forward : _PlayDirection.Backward;
            m_StartTime = Time.time;
            m_IsPlaying = true;
        }
    }

    private bool IsEndEvent()
    {
        // The raw elapsed ratio is checked, not the curve parameter, so the end test is the same
        // in both directions. The !(0 <= x) form also catches NaN.
        if((m_DeltaTime/m_AnimationTime) > 1 || !(0 <= (m_DeltaTime/m_AnimationTime)) )
            return true;
        else
            return false;
    }

    private Vector3 CalBezier(Vector3 start, Vector3[] middle, Vector3 end , float t) 
    {
        // Written as !(t >= 0) so that NaN, like a negative value, yields the start point.
        if (!(t >= 0))
            return start;
        else if(t > 1)
            return end;
        if (middle == null)
            return Vector3.Lerp(start, end, t);
        // n is the curve degree, the control-point count minus one. An empty middle array gives n
        // = 1, which reduces to linear interpolation.
        int n = (middle.Length + 2) - 1;
        Vector3 ret = Vector3.zero;
        // Bernstein sum: point k gets weight C(n,k)(1-t)^(n-k)t^k. Example with one middle point
        // (n = 2) and t = 0.5: 0.25·start + 0.5·middle + 0.25·end.
        for (int k = 0; k < n + 1; k++)
        {
            if(k == 0)
                ret += Combination(n, k) * Mathf.Pow(1 - t, n - k) * Mathf.Pow(t, k) * start;
            if(0 < k && k < n)
                ret += Combination(n, k) * Mathf.Pow(1 - t, n - k) * Mathf.Pow(t, k) * middle[k-1];
            if(k == n)
                ret += Combination(n, k) * Mathf.Pow(1 - t, n - k) * Mathf.Pow(t, k) * end;		
        }
        return ret;
    }       

    /// <summary>
    /// Multiplies n down to 1. An n of zero or less returns 1.
    /// </summary>
    private int Factorial(int n)
    {
        int ret = 1;
        for (int i = n; i > 0; i--)
            ret = ret * i;
        return ret;
    } 

    private int  Combination(int n, int r)
    {
        if(r>n)
        {
            //計算n取r出現錯誤，r比n大
            return -1;
        }
        // Example: C(3,1) = 6 / (2·1) = 3.
        int ret = Factorial(n)/(Factorial(n-r)*Factorial(r));
        return ret;
    }    
}
