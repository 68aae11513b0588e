/*
 * Countdown that sends a message to its own GameObject when the time runs out and can then remove
 * itself.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;

[Serializable]
public class SMTimer : MonoBehaviour
{
  public float time;
  public string sendMsg;
  public object sendObj;
  public bool finish;
  public bool destroyOnFinish;

  public SMTimer()
  {
    // Starts finished, so it stays idle until Reset arms it.
    this.finish = true;
  }

  public virtual void FixedUpdate()
  {
    if (this.finish)
      return;
    this.time -= Time.fixedDeltaTime;
    // At or below zero it fires once, passing sendObj only when it is not null.
    if (this.time > 0.0)
      return;
    this.finish = true;
    if (this.sendObj != null)
      this.transform.transform.gameObject.SendMessage(this.sendMsg, this.sendObj);
    else
      this.transform.transform.gameObject.SendMessage(this.sendMsg);
    if (!this.destroyOnFinish)
      return;
    UnityEngine.Object.Destroy(this);
  }

  /// <summary>
  /// Arms the timer with a new time, message name and optional argument.
  /// </summary>
  public virtual void Reset(float leftTime, string msg, object obj)
  {
    this.time = leftTime;
    this.sendMsg = msg;
    this.sendObj = obj;
    this.finish = false;
  }

  public virtual void Main()
  {
  }
}
