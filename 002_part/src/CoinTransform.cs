using System;
using UnityEngine;


/// <summary>
/// Spins a coin, optionally tilted and at a random speed, and scrolls its sub-texture.
/// </summary>
public class CoinTransform : MonoBehaviour
{
	public float RotPerSecond = 1f;
	public float Tilt = 0.2f;
	
	// in CoinItem 
	// make sure to keep min positive pair value for X and Y
	public int UseRandom = 1;
	public int UseTexMove = 1; // default use tex movement
	public float texMoveX = -3f;
	public float texMoveY = -2f;

	public virtual void Start ()
	{
		if(UseRandom != 0)
		{
			// Random factor 0..1 with steps of 0.001: Tilt 0.2 becomes 0..0.2 and adds that to the
			// speed.
			float randomFactor = UnityEngine.Random.Range(0f,1000f)/1000.0f;
			Tilt = Tilt * randomFactor;
			
			RotPerSecond += Tilt;
		}
	}
	
	public virtual void Update ()
	{
		if(UseRandom != 0)
		{
			//for random coin
			transform.Rotate(RotPerSecond*360f*new Vector3(0, Tilt, 1)* Time.deltaTime, Space.Self);
		}
		else
		{
			//for circualr coin
			transform.Rotate(RotPerSecond*360f*Vector3.forward* Time.deltaTime, Space.Self);
		}
			
		if(UseTexMove != 0)
		{
			// Offset grows with time, so the texture scrolls continuously.
			Vector2 v = new Vector2(texMoveX, texMoveY) * Time.time;
			renderer.material.SetTextureOffset("_SubTex", v );
		}
	}
}
