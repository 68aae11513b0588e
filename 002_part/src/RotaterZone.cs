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
    // The trigger collider sits two levels below the car root. The root's parent name is compared
    // with the local nickname, so only the player's device vibrates.
    Transform transform1 = other.transform.parent.transform.parent;
    SharedData component = (SharedData) GameObject.Find("/SharedData").GetComponent(typeof (SharedData));
    if (RuntimeServices.EqualityOperator(component.getData("NickName"), (object) ((UnityEngine.Object) transform1.parent).name))
      SMUtil.VibrateDevice();
    CarControl component1 = (CarControl) ((Component) transform1).gameObject.GetComponent(typeof (CarControl));
    // Allows one Rotater per car at a time. The flag is cleared by Rotater or on exit.
    if (component1.RotaterAniStarted)
      return;
    Rotater local = ((Component) transform1).gameObject.AddComponent("Rotater") as Rotater;
    local.rotaterTime = this.rotaterTime;
    local.rotateForce = this.rotateForce;
    component1.RotaterAniStarted = true;
  }

  public virtual void OnTriggerExit(Collider other)
  {
    if (!(other.tag == "Player"))
      return;
    Transform transform = other.transform.parent.transform.parent;
    CarControl component = (CarControl) ((Component) transform).gameObject.GetComponent(typeof (CarControl));
    // Leaving the zone clears the flag, but any running Rotater keeps spinning until it ends.
    component.RotaterAniStarted = false;
  }

  public virtual void Main()
  {
  }
}
