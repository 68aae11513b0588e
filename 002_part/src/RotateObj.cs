/*
 * Spins the object each physics step about m_RotateVector, scaled by m_Speed, and applies the
 * rotation through its rigidbody.
 */
using System;
using UnityEngine;

[Serializable]
public class RotateObj : MonoBehaviour
{
  public float m_Speed;
  public Vector3 m_RotateVector;

  public RotateObj()
  {
    this.m_Speed = 200f;
  }

  public virtual void FixedUpdate()
  {
    this.transform.Rotate(this.m_RotateVector * (this.m_Speed * Time.deltaTime));
    // Passes the new rotation to the rigidbody so that physics follows the transform.
    this.rigidbody.MoveRotation(this.transform.rotation);
  }

  public virtual void Main()
  {
  }
}
