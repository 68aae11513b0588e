using System;
using UnityEngine;

/// <summary>
/// Both handlers are empty, so this component has no effect.
/// </summary>
[Serializable]
public class ScrollView : MonoBehaviour
{

	// Use this for initialization
	public virtual void  Start () {
	
	}
	
	// Update is called once per frame
	public virtual void  Update () {
	
	}
}
