/*
 * A trigger zone that sends EnterRaderArea on entry and ExitRaderArea on exit to the grandparent
 * of any Player-tagged collider.
 */
using System;

[Serializable()]
public class Rader : UnityEngine.MonoBehaviour
{
	public virtual  void  OnTriggerEnter ( UnityEngine.Collider other  ){
		if(other.tag == "Player") other.transform.parent.parent.SendMessage("EnterRaderArea");
	}

	public virtual  void  OnTriggerExit ( UnityEngine.Collider other  ){
		if(other.tag == "Player") other.transform.parent.parent.SendMessage("ExitRaderArea");
	}
	
	public virtual 	void	Main 	(	){}	
}
