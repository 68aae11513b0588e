/*
 * Serializable record that Unity can show and save in the Inspector, holding a car object, an int,
 * a float and a flag.
 */
using UnityEngine;

[System.Serializable]
public class CompareRank {
	public GameObject car;
	public int first;
	public float second;
	public bool clear;
}
