/*
 * Trigger volume that makes any entering "Player" collider's car spin by adding a Rotater to it.
 * The car root is two parents above the collider. The device vibrates when the root's parent is
 * named after the local nickname in SharedData. Leaving the zone clears the car's spin flag.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;

[Serializable]
public class RotaterZone : MonoBehaviour
{
  public float rotateForce;
  public float rotaterTime;

  public RotaterZone()
  {
    this.rotateForce = 1f;
    this.rotaterTime = 0.5f;
  }

  public virtual void OnTriggerEnter(Collider other)
  {
    if (!(other.tag == "Player"))
      return;
    Transform carRoot = other.transform.parent.transform.parent;
    SharedData sharedData = (SharedData) GameObject.Find("/SharedData").GetComponent(typeof (SharedData));
    if (RuntimeServices.EqualityOperator(sharedData.getData("NickName"), carRoot.parent.name))
      SMUtil.VibrateDevice();
    CarControl carControl = (CarControl) carRoot.gameObject.GetComponent(typeof (CarControl));
    // The flag stops a second Rotater from being added while one is already spinning the car.
    if (carControl.RotaterAniStarted)
      return;
    Rotater rotater = carRoot.gameObject.AddComponent("Rotater") as Rotater;
    // Set straight after AddComponent, before the Rotater's Start reads rotaterTime for its
    // self-destroy delay.
    rotater.rotaterTime = this.rotaterTime;
    rotater.rotateForce = this.rotateForce;
    carControl.RotaterAniStarted = true;
  }

  public virtual void OnTriggerExit(Collider other)
  {
    if (!(other.tag == "Player"))
      return;
    Transform carRoot = other.transform.parent.transform.parent;
    CarControl carControl = (CarControl) carRoot.gameObject.GetComponent(typeof (CarControl));
    // Clearing the flag makes an active Rotater stop and remove itself on its next physics step.
    carControl.RotaterAniStarted = false;
  }

  public virtual void Main()
  {
  }
}
