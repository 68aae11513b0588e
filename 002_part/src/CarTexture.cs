/*
 * Serializable data holder grouping a carName and urlID with textures.
 */
using UnityEngine;

[System.Serializable]
public class CarTexture
{
	public string carName;

	public string urlID;

	public UnityEngine.Texture2D[] texture;
}
