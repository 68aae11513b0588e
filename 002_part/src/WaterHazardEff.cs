/*
 * Lays out a screen-sized overlay of effect objects and shows it for timed spans. Start scales the
 * first object to a 400-unit-high rectangle with the screen's aspect, scales the rest to half
 * that, places elements 1 to 4 on a two-by-two grid and hides everything. EffStart shows the
 * effects and starts a five-second timer that calls EffEnd.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class WaterHazardEff : MonoBehaviour {
	public GameObject[] effect;
	public SMTimer timer;
	public virtual void Start(){
		float fWidth = Screen.width;
		float fHeight = Screen.height;
		var fAspect = fWidth/fHeight;
		var fTexHeight = 400;
		var fTexWidth = fTexHeight*fAspect;
		var fHalfW = fTexWidth*0.5f;
		var fHalfH = fTexHeight*0.5f;
		var nLen = effect.Length;
		var fScale = effect[0].transform.localScale;
		fScale.x = fTexWidth;
		fScale.y = fTexHeight;
		effect[0].transform.localScale = fScale;
		for(var i =1; i<nLen; ++i){
			var fPartScale = effect[i].transform.localScale;
			fPartScale.x = fHalfW;
			fPartScale.y = fHalfH;
			effect[i].transform.localScale = fPartScale;
		}	
		effect[0].transform.localPosition = new Vector3(0,0,0);
		var nTex = 0;
		var fTexLY = -fHalfH;
		// Elements 1 to 4 are placed in pairs. On a 1600x900 screen the width is about 711, so x
		// runs -355 then 355 and y runs -200 then 200.
		for(var i =1; i<4; i+=2){
			nTex = (int)(-fHalfW);
			for(var j= 0; j<2; ++j){
				var fPos = effect[i+j].transform.localPosition;
				fPos.x = nTex;
				fPos.y = fTexLY;
				effect[i+j].transform.localPosition = fPos;
				nTex = (int)(nTex + fTexWidth);
			}
			fTexLY += fTexHeight;
		}
		SetEffectActive(false);
	}
	public virtual void  EffStart(){
		if( timer == null ) {
			SetEffectActive(true);
			timer = SMUtil.MakeTimer(gameObject, 5, "EffEnd", null);
		}else{
			timer.time += 5;
		}	
	}
	public virtual void  EffEnd(){
		SetEffectActive(false);
		UnityEngine.Object.Destroy(timer);
		timer = null;
	}
	public virtual void  SetEffectActive ( bool val  ){
		var nLen = effect.Length;
		for (var i = 0;i < nLen ;i++){
			effect[i].active = val;
		}
	}
}
