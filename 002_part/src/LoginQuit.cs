/*
 * Logs the request and quits the application when quitFromPopup is called.
 */
using UnityEngine;
public class LoginQuit : MonoBehaviour {

	public virtual void quitFromPopup() { 
		SMDebug.Log("Quit from popup!");
		Application.Quit(); 
    }

    public virtual void Main() {}
}
