/*
 * On OK, either logs out to the Login scene or just closes its UI, and it persists across scene
 * loads. Start reads the player's Name from SharedData once. The quit branch uses that name to
 * turn off auto-login, destroys the objects carried between scenes, then loads Login.
 */
using System;
using Boo.Lang;
using System.Collections;

[Serializable()]
public class PopupUI : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject m_UI;
	public UILabel m_PopupLabel;
	public bool m_Quit;
	private string id;
	
	public virtual  void  Awake (){
		UnityEngine.Object.DontDestroyOnLoad(this);
	}
	
	public virtual  void  Start (){
		UnityEngine.GameObject share = UnityEngine.GameObject.Find("/SharedData");
		SharedData sharedData = (SharedData) share.GetComponent(typeof(SharedData));
		kRacingDB database = (kRacingDB) sharedData.GetComponent(typeof(kRacingDB));
		// Only a truthy Name value is kept. When none is stored, id stays null and the quit branch
		// skips SetNoAutoLogin.
		if(Boo.Lang.Runtime.RuntimeServices.ToBool(sharedData.getData("Name")))
			id = sharedData.getData("Name") as string;
	}
	
	public virtual  System.Collections.IEnumerator OnBtnOKClick (){
		if(m_Quit) {
				UnityEngine.GameObject share = UnityEngine.GameObject.Find("/SharedData");
				SharedData sharedData = (SharedData) share.GetComponent(typeof(SharedData));
				kRacingDB database = (kRacingDB) sharedData.GetComponent(typeof(kRacingDB));				
				if(!string.IsNullOrEmpty(id))
					database.SetNoAutoLogin(id);
				UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("SharedData"));
				UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("LoadedStage"));
				UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("RankedCar"));
				UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("TempCar"));
				UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("NetConnection"));
				UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("BackGroundSound"));
				UnityEngine.Application.LoadLevel("Login");
		}
		else {
				// Waits one frame before destroying the UI.
				yield return null;
				UnityEngine.Object.Destroy(m_UI);
		}
		// Both branches end by removing this component.
		UnityEngine.Object.Destroy(this);
	}

	public virtual 	void	Main 	(	){}
}
