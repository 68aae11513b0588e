using System;

[Serializable()]
public class PauseDialog : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject resumeBtn;
	public UnityEngine.GameObject restartBtn;
	public UnityEngine.GameObject optionBtn;
	public UnityEngine.GameObject quitBtn;
	public UnityEngine.GameObject gameMain;
	public UnityEngine.Camera GUICamera;
	public UnityEngine.GameObject confirmDlg;
	public UnityEngine.GameObject m_OldSelectedBtn;
	public OptionDialog m_OptionDlg;
	public UnityEngine.AudioClip m_ButtonClickSound;

	public virtual  void  Awake (){
		gameMain = UnityEngine.GameObject.Find("Main");
		if(gameMain == null) SMDebug.Log("Cannot Find (Main)");
	}

	/// <summary>
	/// Each branch but the option one hides the pause menu after acting; the option panel opens over
	/// it. Restart and quit do not act directly: they open the shared confirm dialog and pass which
	/// action it should confirm through setMessage.
	/// </summary>
	public virtual  void  OnBtnClick ( UnityEngine.GameObject btn  ){
		if(btn == resumeBtn) {
			gameMain.SendMessage("resume");
			gameMain.SendMessage("SetControlUI");
			this.gameObject.SetActiveRecursively(false);
		}
		else if(btn == restartBtn) {
			confirmDlg.SetActiveRecursively(true);
			confirmDlg.SendMessage("setMessage", "restart");
			this.gameObject.SetActiveRecursively(false);
		}
		else if(btn == optionBtn) {
			m_OptionDlg.gameObject.SetActiveRecursively(true);
		}
		else if(btn == quitBtn) {
			confirmDlg.SetActiveRecursively(true);
			confirmDlg.SendMessage("setMessage", "quit");
			this.gameObject.SetActiveRecursively(false);
		}
	}

	public virtual 	void	Main 	(	){}
}
