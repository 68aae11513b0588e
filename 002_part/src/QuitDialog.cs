/*
 * Confirms quitting a game. Awake turns the dialog on briefly so GameObject.Find can locate the
 * QuitOK and QuitCancel buttons, because Find skips inactive objects, then hides it again. Start
 * caches SharedData. On OK, OnBtnClick leaves the online room or disconnects the Wi-Fi session,
 * then tells Main to quitFromPopup. On cancel it hides and, outside network games, resumes every
 * BaseGameMain. Escape also hides it.
 */
using System;

[Serializable()]
public class QuitDialog : UnityEngine.MonoBehaviour
{
	private UnityEngine.GameObject m_QuitOKBtn;
	private UnityEngine.GameObject m_QuitCancelBtn;
	private UnityEngine.GameObject m_OldSelectedBtn;
	private SharedData m_SharedData;

	public virtual  void  Awake (){
		this.gameObject.SetActiveRecursively(true);
		m_QuitOKBtn = UnityEngine.GameObject.Find("QuitOK");
		m_QuitCancelBtn = UnityEngine.GameObject.Find("QuitCancel");

		this.gameObject.SetActiveRecursively(false);
	}

	public virtual  void  Start (){
		UnityEngine.GameObject share = UnityEngine.GameObject.Find("/SharedData");
		m_SharedData = (SharedData) share.GetComponent(typeof(SharedData));
	}

	public virtual  bool isShow (){
		return this.gameObject.active;
	}

	public virtual  void  show (){
		this.gameObject.SetActiveRecursively(true);
	}
		
	public virtual  void  hide (){
		if(this.gameObject)	this.gameObject.SetActiveRecursively(false);
	}
		
	public virtual  void  Update (){
		if(UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Escape))
			hide();
	}


	public virtual  void  OnBtnClick ( UnityEngine.GameObject btn  ){
		if(btn == m_QuitOKBtn) {
			UnityEngine.GameObject object_thisgame = UnityEngine.GameObject.Find("Main");
			if(object_thisgame == null) SMDebug.Log("Cannot Find (Main)");
			
			// The online path is checked first. The Wi-Fi path is tried only when no OnlineNetwork
			// object exists.
			if(UnityEngine.GameObject.Find("/NetConnection/OnlineNetwork")) {
				UnityEngine.GameObject object_networkHandle = UnityEngine.GameObject.Find("/NetConnection/OnlineNetwork").gameObject;
				NetworkLevelLoad_Online NLL_Online = (NetworkLevelLoad_Online) object_networkHandle.GetComponent(typeof(NetworkLevelLoad_Online));
				
				if(NLL_Online) {
					KRacerClient client = object_networkHandle.GetComponent(typeof(KRacerClient)) as KRacerClient;
					NLL_Online.wifi_sendMsgToServer( "wifi_removeClientPlayer", client.GUID, string.Empty );
					// Other players are told using the nickname from SharedData, coerced to a
					// string.
					NLL_Online.wifi_broadcastMsg( "wifi_disconnectedPlayer", (string) Boo.Lang.Runtime.RuntimeServices.Coerce(m_SharedData.getData("NickName"), typeof(string)), string.Empty, true );
					client.LeaveRoom();
					client.connectedPlayer.Clear();
					
					// Host state and the lounge host list are reset, and RedirectHostList is
					// flagged in SharedData.
					client.isHost = false;
					client.loungeHostList = string.Empty;
					
					m_SharedData.setData( "RedirectHostList", true );
				}
			}
			else if(UnityEngine.GameObject.Find("/NetConnection/WifiNetwork")) {
				// RPCs buffered for this player are removed before disconnecting.
				UnityEngine.Network.RemoveRPCs( UnityEngine.Network.player );
				UnityEngine.Network.Disconnect();
			}

			if(object_thisgame) {
				object_thisgame.SendMessage("quitFromPopup", UnityEngine.SendMessageOptions.DontRequireReceiver);
			}
			// The application itself quits only when a /Platforms/Facebook object exists.
			if(UnityEngine.GameObject.Find( "/Platforms/Facebook" )){
				SMDebug.Log( "Quit application!" );
				UnityEngine.Application.Quit();
			}
		}
		else if(btn == m_QuitCancelBtn) {
			hide();
			// In a network game, cancel only hides the dialog and no game object is resumed.
			if(!SMUtil.isNetworkGame()) {
				// Every BaseGameMain found gets resume and SetControlUI, both sent as optional
				// messages.
				BaseGameMain[] object_thisgame_list = UnityEngine.Object.FindObjectsOfType(typeof(BaseGameMain)) as BaseGameMain[];
				foreach( BaseGameMain gameMain in object_thisgame_list ) {
					UnityEngine.GameObject object_thisgame = gameMain.gameObject;
					if(object_thisgame) {
						object_thisgame.SendMessage("resume", UnityEngine.SendMessageOptions.DontRequireReceiver);
						object_thisgame.SendMessage("SetControlUI", UnityEngine.SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
	
	public virtual 	void	Main 	(	){}
}
