/*
 * Spins a car about its up axis for a short random time after a RotaterZone adds this component.
 * It removes itself when the spin ends or when the zone clears the car's RotaterAniStarted flag.
 */
using System;
using UnityEngine;

[Serializable]
public class Rotater : MonoBehaviour
{
  public float rotateAngle;
  public float rotaterTime;
  public float rotaterDelayTime;
  public float rotateForce;
  private float startTime;
  private float spinTime;
  private float time;
  private int count;
  private int maxCount;
  private Rigidbody myRigidbody;
  private CarControl myCar;

  public Rotater()
  {
    this.rotaterTime = 0.5f;
    this.rotaterDelayTime = 1f;
    this.rotateForce = 500f;
    this.maxCount = 2;
  }

  public virtual void Start()
  {
    // Caps the component's lifetime at rotaterTime + 0.5 s, whatever happens with spinTime.
    UnityEngine.Object.Destroy(this, this.rotaterTime + 0.5f);
    this.myCar = !(this.GetComponent(typeof (CarControl)) is CarControl) ? null : (CarControl) this.GetComponent(typeof (CarControl));
    this.myRigidbody = this.myCar.rigidbody;
    this.count = 0;
    this.rotateAngle = UnityEngine.Random.value;
    // Replaces the inspector value with a random angle between -133 and 133.
    this.rotateAngle = 133f * (this.rotateAngle * 2f - 1f);
    // The spin lasts a random 0 to 1 second.
    this.spinTime = UnityEngine.Random.value;
    this.startTime = Time.time;
    this.myCar.driftMode = false;
  }

  public virtual void FixedUpdate()
  {
    this.time += Time.deltaTime;
    if (this.myCar.RotaterAniStarted && this.time < this.spinTime)
    {
      this.myCar.WheelFL.setDriftSlip(0.05f, 0.0f, 0.0f);
      this.myCar.WheelFR.setDriftSlip(0.05f, 0.0f, 0.0f);
      this.myCar.WheelRL.setDriftSlip(0.05f, 0.0f, 0.0f);
      this.myCar.WheelRR.setDriftSlip(0.05f, 0.0f, 0.0f);
      Vector3 up = this.myRigidbody.transform.up;
      // e.g. angle 66.5, force 500 and a step of 0.02 give a velocity change of 665 about the
      // car's up axis each step.
      Vector3 torque = up * this.rotateAngle * this.rotateForce * Time.deltaTime;
      this.myRigidbody.AddTorque(torque, ForceMode.VelocityChange);
    }
    else
    {
      this.myCar.RotaterAniStarted = false;
      UnityEngine.Object.Destroy(this);
    }
  }

  public virtual void Main()
  {
  }
}
