using UnityEngine;
using System;

[Serializable]
public class AnimateTex : MonoBehaviour 
{
	public int uvAnimationTileX;
	public int uvAnimationTileY;
	public float framesPerSecond;
	
	public AnimateTex()
	{
		uvAnimationTileX = 2;
		uvAnimationTileY = 1;
		framesPerSecond = 10.0f;
	}
	
	public virtual void Update ()
	{
		if(framesPerSecond >= 0)
		{
			// Calculate index
			int index  = (int)(Time.time * framesPerSecond);
			// Repeat when exhausting all frames
			index = index % (uvAnimationTileX * uvAnimationTileY);
			
			// Size of every tile
			Vector2 size = new Vector2 (1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
			
			// split into horizontal and vertical index
			int uIndex = index % uvAnimationTileX;
			int vIndex = index / uvAnimationTileX;
			
			// build offset
			Vector2 offset = new Vector2 (uIndex * size.x, 1.0f -  size.y - vIndex * size.y);
			
			// renderer.material gives this object its own material instance.
			renderer.material.SetTextureOffset ("_MainTex", offset);
			renderer.material.SetTextureScale ("_MainTex", size);
		}
	}
}
