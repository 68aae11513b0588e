/*
 * When input ends, sends the currently selected button's stage name to m_Main as SelectStage, then
 * clears the selection.
 */
using UnityEngine;
public class StageGroup : MonoBehaviour {
	
	public GameObject m_Main;
	
	
	public StageSelectBtn[] m_Stages;
	
	public StageSelectBtn m_OldSelectedBtn = null;
	
	public AudioClip m_ButtonClickSound;
	
	public void onInputEnd(Vector2 inputPos){
		if(m_OldSelectedBtn)
		{
			m_Main.SendMessage("SelectStage", m_OldSelectedBtn.m_StageName);
			m_OldSelectedBtn = null;
		}
	}
}
