/*
 * Runs a touch-driven stage and level selection screen, then passes the choice to a
 * scene-persistent SharedData object and loads a play scene. Awake finds or creates that object
 * before any input is handled. Update sends each touch that has just begun to onInputBegin, which
 * checks stage buttons first, then level buttons, then the start button, so one touch triggers at
 * most one action. Choosing a stage clears the level and hides start, and choosing a level shows
 * start again. Pressing start stores both indices and picks the scene from the stored
 * "selectedMode" value.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class SelectMain : MonoBehaviour
{

	/// ///////// for Stage and Level choose
	public GUITexture[] stageBtn;
	public int selectedStage;
	
	public GUITexture[] levelBtn;
	public int selectedLevel;
	
	public GUITexture startBtn;
	
	
	
	public GameObject sharedData;
	
	public virtual void  Awake (){
		
		// The leading slash limits the search to root objects. A missing object is built from the
		// Resources prefab and renamed so later lookups find it.
		sharedData = GameObject.Find("/SharedData");
		if(sharedData == null){
			sharedData = Instantiate(Resources.Load("SharedData")) as GameObject; 
			sharedData.name = "SharedData";
			DontDestroyOnLoad(sharedData);
		}
	}
	
	public virtual void  Update (){

		var fingerCount = Input.touchCount;
		for (var i = 0; i < fingerCount; i++) {
			var touch = Input.GetTouch(i);
			switch (touch.phase) {
			case TouchPhase.Began:
				onInputBegin( touch.position );
				break;
			}
		}
	}
	
	public virtual void  onInputBegin ( Vector2 inputPos  ){
		
		var find = false;
		
		for( var i=0; i<stageBtn.Length; i++ ) {
			if( stageBtn[i].HitTest( inputPos ) ) {
				selectedStage = i;
				// -1 means no level is picked yet, so start stays hidden until a level is tapped.
				selectedLevel = -1;
				find = true;
				startBtn.enabled = false;
				
				// Level Y option move to Stage Select Poistion
				var stagePos = stageBtn[i].transform.position;
				for( var j=0; j<levelBtn.Length; j++ ) {
					var tempPos = levelBtn[j].transform.position;
					// Only y is copied, so the level buttons line up with the tapped stage's row.
					tempPos.y = stagePos.y;
					levelBtn[j].transform.position = tempPos;
				}
				break;
			}
		}
		
		if( !find ) {
			for( var i=0; i<levelBtn.Length; i++ ) {
				if( levelBtn[i].HitTest( inputPos ) ) {
					selectedLevel = i;
					startBtn.enabled = true;
					find = true;
					break;
				}
			}
		}
		
		// Start reacts only when this touch hit no stage or level button and a level has been
		// chosen.
		if( !find && startBtn.enabled && startBtn.HitTest( inputPos ) ) {
			SharedData sharedDataScript = (SharedData)sharedData.GetComponent(typeof(SharedData));
			sharedDataScript.setData("selectedStage", selectedStage );
			sharedDataScript.setData("selectedLevel", selectedLevel );
			
			// 미션모드
			if( RuntimeServices.EqualityOperator(sharedDataScript.getData("selectedMode"), 0) ) { 
				Application.LoadLevel("test");
			}
			// 스피드 모드
			else if( RuntimeServices.EqualityOperator(sharedDataScript.getData("selectedMode"), 1) ) { 
				Application.LoadLevel("SpeedMode");
			}
		}
		
	}
}
