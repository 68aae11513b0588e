/*
 * Unity component whose Start and Main methods both have empty bodies.
 */
using UnityEngine;

[System.Serializable]
public class SoundPack : MonoBehaviour {
	public void Start () {
	}
	
	public void Main () {
	}
}
