/*
 * Holds an object list and a car root reference; the component does nothing each frame.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class RotateDisk : MonoBehaviour
{
  public ArrayList m_ObjList;
  public GameObject m_CarRoot;

  public RotateDisk()
  {
    this.m_ObjList = new ArrayList();
  }

  public virtual void Update()
  {
  }

  public virtual void Main()
  {
  }
}
