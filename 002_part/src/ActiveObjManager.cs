/*
 * ActiveObj switches four inspector-filled GameObject groups on or off in a fixed order and skips
 * null entries. If an object is listed in two groups, the later group decides its final state.
 */
using UnityEngine;

public class ActiveObjManager : MonoBehaviour{

  public GameObject[] activeObj;
  public GameObject[] inactiveObj;
  public GameObject[] enableObj;
  public GameObject[] disableObj;

  public virtual void Start(){}

  public virtual void ActiveObj(){
	int i = 0;

 	for(i=0; i<activeObj.Length; i++) { 
	  if (activeObj[i] != null) NGUITools.SetActive(activeObj[i], true);
	}	

	for(i=0; i<inactiveObj.Length; i++) { 
	  if (inactiveObj[i] != null) {
		// The object is turned off through NGUITools first, and then only the object itself is
		// turned back on.
		NGUITools.SetActive(inactiveObj[i], false); 
		inactiveObj[i].active = true;
	  }
	}	

 	for(i=0; i<enableObj.Length; i++) { 
  	  if(enableObj[i] != null) enableObj[i].active = true;
	}
	
	for(i=0; i<disableObj.Length; i++) { 
  	  if(disableObj[i] != null) disableObj[i].active = false;
	}
	

  }


}
