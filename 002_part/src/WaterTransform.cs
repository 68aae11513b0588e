/*
 * Scrolls two textures in opposite directions over time. _MainTex moves by minus (texMoveX,
 * texMoveY) per second, and _SubTex moves by plus that amount at one-tenth scale.
 */
using System;
using UnityEngine;

[Serializable]
public class WaterTransform : MonoBehaviour {
	public float texMoveX;
	public float texMoveY;
	public WaterTransform () {
		texMoveX = -3.0f;
		texMoveY = -2.0f;
	}
	public virtual void Update(){
		var fTex = new Vector2(texMoveX,texMoveY);
		fTex *= Time.time;
		renderer.material.SetTextureOffset("_MainTex", -fTex);
		renderer.material.SetTextureOffset("_SubTex", fTex);
		renderer.material.SetTextureScale("_SubTex", new Vector2(.1f, .1f));
	}
}
